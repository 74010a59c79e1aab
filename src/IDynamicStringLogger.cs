using System;

namespace LANNOLIX.Localization
{
    /// <summary>
    /// The caller's logger for exceptions raised while a string is built.
    /// </summary>
    public interface IDynamicStringLogger
    {
        public void LogException(string message, Exception exception);
    }
}

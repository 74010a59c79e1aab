using System;
using System.Collections.Generic;

namespace LANNOLIX.Localization
{
    /// <summary>
    /// The values and parameters a status-effect description is built from.
    /// </summary>
    public interface IEffectContextData
    {
        public bool isPlayer1 { get; }
        public string stringVal { get; }
        public int intVal { get; }
        public string matchActionName { get; }
        public IList<Tuple<string, string>> effectParams { get; }
    }
}

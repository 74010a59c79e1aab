using System;
using System.Collections.Generic;
using System.Linq;

namespace LANNOLIX.Localization.Tests
{
    /// <summary>
    /// The caller's part: a dictionary-backed string table handed in as the static string provider.
    /// </summary>
    internal sealed class StringTable : Dictionary<string, string>, IStaticStringProvider
    {
        public bool TryGetString(string key, out string value) => TryGetValue(key, out value);
    }

    /// <summary>
    /// The caller's logger; keeps the last exception it was given.
    /// </summary>
    internal sealed class TestLogger : IDynamicStringLogger
    {
        public Exception Logged { get; private set; }

        public void LogException(string message, Exception exception) => Logged = exception;
    }

    internal static class LocParams
    {
        /// <summary>
        /// Turns "key=value;key=value" into the parameter list the game client hands in.
        /// </summary>
        public static List<Tuple<string, string>> Parse(string pairs) =>
            pairs.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .Select(parts => Tuple.Create(parts[0], parts[1]))
                .ToList();
    }
}

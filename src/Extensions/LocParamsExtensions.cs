/*
 * Lookup helpers for key/value tuple lists such as effectParams; each reads Item2 of the first
 * tuple whose Item1 equals the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANNOLIX.Localization.Extensions
{
    public static class LocParamsExtensions
    {
        public static string GetFirstOrEmptyString(
            this IList<Tuple<string, string>> locParams, string keyName) =>
            locParams.FirstOrDefault(x => x.Item1 == keyName)?.Item2 ?? string.Empty;

        public static int GetFirstIntValueOrDefault(
            this IList<Tuple<string, string>> locParams, string keyName, int defaultValue = default)
        {
            var value = locParams.FirstOrDefault(x => x.Item1 == keyName)?.Item2;

            // A missing key or text that int.TryParse rejects, such as "3x", yields defaultValue
            // (0 unless passed); "12" yields 12.
            return value is null || !int.TryParse(value, out var outputInt) ? defaultValue : outputInt;
        }
    }
}

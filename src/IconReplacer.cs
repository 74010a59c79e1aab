/*
 * Turns placeholder tokens in localized text into sprite tags. ReplaceIcons first turns
 * backslash-escaped quotes into plain quotes, then swaps braced single-letter energy codes for
 * tinted sprite tags, then swaps card property codes for their fixed tags.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LANNOLIX.Localization
{
    public class IconReplacer : IIconReplacer
    {
        private const string EnergySpriteTagFormat = "<sprite name=\"{0}\" tint=1>";
        private static readonly Dictionary<string, string> cardPropertyIconMappings = new Dictionary<string, string>
        {
            { "{EX}", "<sprite name=\"ex\" tint=1>" },
            { "{GX}", "<sprite name=\"gx0\">" },
            { "{V}", "<sprite name=\"v\">" },
            { "{VMAX}", "<sprite name=\"vMax\">" },
            { "{MEGA}", "<sprite name=\"mega\">" },
            { "{*}", "<sprite name=\"prism_star\">" }
        };

        private static readonly Dictionary<string, string> energySpriteNameMappings = new Dictionary<string, string>
        {
            { "C", "colorless" },
            { "R", "fire" },
            { "G", "grass" },
            { "W", "water" },
            { "F", "fighting" },
            { "Y", "fairy" },
            { "D", "darkness" },
            { "L", "lightning" },
            { "N", "dragon" },
            { "M", "metal" },
            { "P", "psychic" },
        };

        /// <summary>
        /// Each letter this pattern accepts must also be a key in energySpriteNameMappings, or the
        /// dictionary lookup in ReplaceEnergyIcons throws.
        /// </summary>
        readonly Regex energyMatcher = new Regex("{(?<energyType>G|R|W|L|P|F|D|M|Y|N|C)}");

        public string ReplaceIcons(string input)
        {
            // Null, empty or whitespace-only input is returned as it came in.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            var outputString = UnescapeQuotes(input);
            outputString = ReplaceEnergyIcons(outputString);
            outputString = ReplaceCardPropertyIcons(outputString);

            return outputString;
        }

        private string UnescapeQuotes(string input)
        {
            return input.Replace("\\\"", "\"");
        }

        private string ReplaceEnergyIcons(string input)
        {
            var outputString = input;
            var matches = energyMatcher.Matches(input);

            foreach (Match match in matches)
            {
                var energyType = match.Groups["energyType"].Value;
                var energySpriteName = energySpriteNameMappings[energyType];
                // For example, "R" maps to "fire", which gives a sprite tag named fire with
                // tint=1.
                var energySpriteTag = string.Format(EnergySpriteTagFormat, energySpriteName);

                // Replace swaps every occurrence, so in "{R} {R}" the first match already converts
                // both tokens and the second match finds nothing left to change.
                outputString = outputString.Replace($"{{{energyType}}}", energySpriteTag);
            }

            return outputString;
        }

        private string ReplaceCardPropertyIcons(string input)
        {
            var outputString = input;
            // A key such as "{V}" does not match inside "{VMAX}", because its closing brace must
            // directly follow the V.
            foreach (var mapping in cardPropertyIconMappings)
            {
                outputString = outputString.Replace(mapping.Key, mapping.Value);
            }

            return outputString;
        }
    }
}

/*
 * Wires a dictionary string table and a console logger into a DynamicStringProvider, then writes
 * two filled strings to standard output: a selection prompt for attaching an energy card to a
 * benched card, and a status-effect line. The table holds each template together with the smaller
 * entries its placeholders draw on. Each context object carries the key/value parameters that pick
 * among those entries.
 */
using System;
using System.Collections.Generic;

namespace LANNOLIX.Localization.Example
{
    /// <summary>
    /// Does the game client's part: hands the library a string table and a logger, then prints one
    /// selection prompt and one status-effect line.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // A collection initializer calls Dictionary.Add for each pair, so a repeated key
            // throws ArgumentException before anything is printed.
            var table = new StringTable
            {
                // Selection prompt
                { "attach_energy_prompt", "Attach [card_name] to [target_filter]." },
                { "filter_bench_pokemon_self", "1 of your Benched[stage_val][energytype_val] Pokémon" },
                { "stage_type_basic", "Basic" },
                { "stage_string_1", "[1]" },
                { "energy_type_W", "{W}" },
                { "energy_string_1", "[1]" },
                // Status effect
                { "prevent_damage", "Prevent [effectnumber_val] damage done to [effecttarget_val] [effectduration_val]." },
                { "effecttarget_active_self", "Your Active Pokémon" },
                { "effectduration_multiple_string", "for [1] turns" },
            };
            // The rule tests expect ArgumentNullException if either argument is null.
            var provider = new DynamicStringProvider(table, new ConsoleLogger());

            var selection = new ContextData("attach_energy", "Attach Energy", "Water Energy", null,
                new List<Tuple<string, string>>
                {
                    Tuple.Create("target_max", "1"),
                    Tuple.Create("target_player", "[self]"),
                    Tuple.Create("target_location", "[bench]"),
                    Tuple.Create("target_filter_format", "[pokemon]"),
                    Tuple.Create("target_filter_stage", "[basic]"),
                    Tuple.Create("target_filter_type", "[W]"),
                });
            Console.WriteLine(provider.UpdateSelectionLocStrings("attach_energy_prompt", selection));

            // The effect's template has no [effectaction_val], so no action is handed in.
            var effect = new EffectContextData("prevent_damage", string.Empty, 2, true,
                new List<Tuple<string, string>>
                {
                    Tuple.Create("effecttarget_player", "[self]"),
                    Tuple.Create("effecttarget_location", "[active]"),
                    Tuple.Create("effectnumber_val", "20"),
                });
            // The 2 is the turn count. The end-to-end effect test shows such a count filling the
            // [1] of the multiple-turn duration entry, giving "for 2 turns".
            Console.WriteLine(provider.UpdateStatusEffectLocStrings("prevent_damage", effect, null));
        }
    }

    /// <summary>
    /// The client's string table, here a dictionary.
    /// </summary>
    internal sealed class StringTable : Dictionary<string, string>, IStaticStringProvider
    {
        /// <summary>
        /// Because this goes through Dictionary.TryGetValue, a missing key gives false with a null
        /// value, and a null key throws ArgumentNullException.
        /// </summary>
        public bool TryGetString(string key, out string value) => TryGetValue(key, out value);
    }

    internal sealed class ConsoleLogger : IDynamicStringLogger
    {
        /// <summary>
        /// Only the message is written to standard error; the exception object is dropped.
        /// </summary>
        public void LogException(string message, Exception exception) => Console.Error.WriteLine(message);
    }
}

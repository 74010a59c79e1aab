/*
 * Calls each public method of DynamicStringProvider once against a small dictionary string table,
 * and checks the parameter-lookup extension methods, comparing whole output strings. Parameter
 * lists come from LocParams.Parse, which splits "key=value" pairs on semicolons. The expected
 * texts show placeholders filled from table entries and brace tokens such as {R} turned into
 * sprite tags.
 */
using LANNOLIX.Localization.Extensions;
using Xunit;

namespace LANNOLIX.Localization.Tests
{
    /// <summary>
    /// One end-to-end test for each public method the caller uses.
    /// </summary>
    public class EndToEndTests
    {
        [Fact]
        public void SelectionPrompt_FillsFilterAndCardName_ThenReplacesIcons()
        {
            var table = new StringTable
            {
                { "attach_prompt", "Choose [target_filter] to attach [card_name] to." },
                { "filter_bench_pokemon_self", "a[stage_val][energytype_val] Pokémon on your Bench" },
                { "stage_type_basic", "Basic" },
                { "stage_string_1", "[1]" },
                { "energy_type_R", "{R}" },
                { "energy_string_1", "[1]" },
            };
            // With max 1, player [self], location [bench] and format [pokemon], the expected text
            // comes from filter_bench_pokemon_self. The stage and type entries fill its
            // [stage_val] and [energytype_val].
            var context = new ContextData("attach", "Attach", "Fire Energy", "Charmander", LocParams.Parse(
                "target_max=1;target_player=[self];target_location=[bench];target_filter_format=[pokemon];" +
                "target_filter_stage=[basic];target_filter_type=[R]"));

            var text = new DynamicStringProvider(table, new TestLogger()).UpdateSelectionLocStrings("attach_prompt", context);

            // The template has "a[stage_val]" with no gap, yet the output reads "a Basic". The
            // stage wording therefore arrives with its own leading space.
            Assert.Equal(
                "Choose a Basic <sprite name=\"fire\" tint=1> Pokémon on your Bench to attach Fire Energy to.", text);
        }

        [Fact]
        public void StatusEffectText_FillsTargetNumberEnergyAndDuration()
        {
            var table = new StringTable
            {
                { "damage_reduction", "[effecttarget_val] takes [effectnumber_val] less damage from [effectenergy_val] attacks [effectduration_val]." },
                { "effecttarget_active_opponent", "Your opponent's Active Pokémon" },
                { "energy_type_W", "{W}" },
                { "effectenergy_string_1", "[1]" },
                { "effectduration_multiple_string", "for [1] turns" },
            };
            // Opponent plus [active] selects effecttarget_active_opponent. [W] goes through
            // energy_type_W and effectenergy_string_1 and ends as the water sprite. The integer 2
            // fills "for [1] turns".
            var context = new EffectContextData("guard", string.Empty, 2, true, LocParams.Parse(
                "effecttarget_player=[opponent];effecttarget_location=[active];effectnumber_val=30;effectenergy=[W]"));

            var text = new DynamicStringProvider(table, new TestLogger())
                .UpdateStatusEffectLocStrings("damage_reduction", context, null);

            Assert.Equal(
                "Your opponent's Active Pokémon takes 30 less damage from <sprite name=\"water\" tint=1> attacks for 2 turns.",
                text);
        }

        [Fact]
        public void EnergyWording_JoinsDistinctEnergyTypes()
        {
            var table = new StringTable
            {
                { "energy_type_R", "Fire" },
                { "energy_type_W", "Water" },
                { "energy_type_G", "Grass" },
                { "effectenergy_string_3", "[1], [2] or [3]" },
            };

            // [R] appears twice but is listed once. The three distinct types pick
            // effectenergy_string_3 and fill it in order of first appearance: Fire, Water, Grass.
            var text = new DynamicStringProvider(table, new TestLogger())
                .GetEffectEnergyTypeVal(string.Empty, LocParams.Parse("effectenergy=[R][W][R][G]"));

            Assert.Equal("Fire, Water or Grass", text);
        }

        [Fact]
        public void Icons_BecomeSpriteTagsAndQuotesAreUnescaped()
        {
            // The C# literal stores a backslash before each quote; the expected output has bare
            // quotes. {EX} becomes the "ex" sprite.
            var table = new StringTable { { "burn_rule", "Attach {R} to a Pokémon {EX}: \\\"Burn\\\"" } };
            // A null parameter list is accepted when the template has no placeholders.
            var context = new ContextData("rule", "Rule", "Charmander", null, null);

            var text = new DynamicStringProvider(table, new TestLogger()).UpdateSelectionLocStrings("burn_rule", context);

            Assert.Equal(
                "Attach <sprite name=\"fire\" tint=1> to a Pokémon <sprite name=\"ex\" tint=1>: \"Burn\"", text);
        }

        [Fact]
        public void ParameterLookups_TakeTheFirstMatchOrTheDefault()
        {
            // The key damage_max appears twice and the first value, 3, is returned. "x" cannot be
            // read as an integer, so the given default 5 is returned.
            var locParams = LocParams.Parse("damage_max=3;damage_max=4;bad_max=x");

            Assert.Equal("3", locParams.GetFirstOrEmptyString("damage_max"));
            Assert.Equal(string.Empty, locParams.GetFirstOrEmptyString("missing"));
            Assert.Equal(3, locParams.GetFirstIntValueOrDefault("damage_max"));
            Assert.Equal(5, locParams.GetFirstIntValueOrDefault("bad_max", 5));
        }
    }
}

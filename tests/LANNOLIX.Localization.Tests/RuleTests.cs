/*
 * Checks the smaller rules behind DynamicStringProvider: how a template key is chosen, which
 * arguments throw, how a failure is logged, and how each selection and effect placeholder is
 * worded. Each case builds a fresh provider whose table is the shared Strings entries plus a
 * "line" entry holding that case's template. Selection and Effect fix the names and values, so
 * only the parsed parameters and the effect number vary. EffectAction stands in for the caller's
 * action object.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace LANNOLIX.Localization.Tests
{
    /// <summary>
    /// The rules and error paths the public methods rest on. Expected texts follow src/'s code and comments.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Entries shared by every Provider call. Some are arranged so that one case's expected
        /// text can only come from one key, e.g. property_pokemon_nonex maps to "ex" and so yields
        /// "except ex".
        /// </summary>
        private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
        {
            // Filter templates, chosen by max, location, card type and player.
            { "filter_card_plural", "many[stage_val][filter_card]" },
            { "filter_card", "[stage_val][energytype_val][property_val][trainer_val][filter_card]" },
            { "filter_bench_card_opponent", "benched[filter_card] of your opponent" },
            { "filter_card_opponent", "opponent's[filter_card]" },
            { "filter_pokemon", "[nonproperty_val][stage_val][pokemon_val]" },
            { "filter_pokemon_opponent", "Pokémon [exceptpokemon_val]" },
            { "filter_pokemon_self", "your[property_val] Pokémon" },
            { "filter_energycard", "-Energy" },
            { "card_single", "card" },
            { "card_plural", "cards" },
            { "stage_type_basic", "Basic" },
            { "stage_type_basic_plural", "Basics" },
            { "stage_type_stage1", "Stage 1" },
            { "stage_type_stage2", "Stage 2" },
            { "stage_string_1", "[1]" },
            { "stage_string_2", "[1] or [2]" },
            { "stage_string_3", "[1], [2] or [3]" },
            { "energy_type_R", "Fire" },
            { "energy_string_1", "[1]" },
            { "property_type_ex", "ex" },
            { "property_type_V", "V" },
            { "property_type_nonex", "non-ex" },
            { "property_string_1", "[1]" },
            { "property_non_string_1", "[1]" },
            { "property_pokemon_nonex", "ex" },
            { "property_except_string_1", "except [1]" },
            { "property_pokemon_string_0", "Pokémon" },
            { "trainerformat_type_supporter", "Supporter" },
            { "trainerformat_string_1", "[1]" },
            // Selection fields
            { "move_hand_self_damaged", "to your hand" },
            { "move_bench_self_any", "to your Bench" },
            { "move_deck_any_any", "to the deck" },
            { "move_discard_any_damaged", "to the discard pile" },
            { "target_bench_opponent", "[count_val][stage_val] on their Bench" },
            { "target_self", "this Pokémon" },
            { "damage_counter_single", "damage counter" },
            { "damage_counter_plural", "damage counters" },
            { "prizecard_single", "Prize card" },
            { "prizecard_plural", "Prize cards" },
            // Effect fields
            { "effectaction_attack", "attacks" },
            { "effectaction_ability", "the Ability [1]" },
            { "effectaction_specific", "the attack [1]" },
            { "effectstatuseffect_type_poisoned", "Poisoned" },
            { "effectstatuseffect_type_burned", "Burned" },
            { "effecttarget_active_self", "Your Active Pokémon" },
            { "effecttarget_bench_self", "Your Benched[nonproperty_val] Pokémon ([exceptpokemon_val])" },
            { "effectaffected_bench_self", "Your Benched Pokémon" },
            { "effectduration_single_string", "for [1] turn" },
            { "coin_single", "coin" },
            { "coin_plural", "coins" },
        };

        /// <summary>
        /// Each call builds a new table. Adding a Strings key named "line" would make
        /// Dictionary.Add throw.
        /// </summary>
        private static DynamicStringProvider Provider(string template, TestLogger logger = null)
        {
            var table = new StringTable { { "line", template } };
            foreach (var entry in Strings)
            {
                table.Add(entry.Key, entry.Value);
            }

            return new DynamicStringProvider(table, logger ?? new TestLogger());
        }

        /// <summary>
        /// The arguments map to actionInfoName, actionName, cardName and selectedCardName.
        /// [action_name], [card_name] and [selected_card_name] show up as Ember, Charmander and
        /// Vulpix.
        /// </summary>
        private static ContextData Selection(string parameters) =>
            new ContextData("attack", "Ember", "Charmander", "Vulpix", LocParams.Parse(parameters));

        /// <summary>
        /// The second argument "Ember" is what [effectcost_val] and the "specific" attack wording
        /// print. The number fills duration and [effectnumber_val].
        /// </summary>
        private static EffectContextData Effect(string parameters, int number = 0) =>
            new EffectContextData("burn", "Ember", number, true, LocParams.Parse(parameters));

        [Fact]
        public void TemplateChoice_PluralKeyByCountOrTarget_ElseTheIdItself()
        {
            var table = new StringTable { { "line", "one" }, { "line_plural", "many" } };
            var provider = new DynamicStringProvider(table, new TestLogger());

            // A max of 2 switches to the "_plural" key and a max of 1 keeps the base key. An id
            // with no table entry comes back unchanged.
            Assert.Equal("many", provider.UpdateSelectionLocStrings("line", Selection("selection0_max=2")));
            Assert.Equal("one", provider.UpdateSelectionLocStrings("line", Selection("selection0_max=1")));
            Assert.Equal("missing", provider.UpdateSelectionLocStrings("missing", Selection(string.Empty)));
            // For effects, [active] with no player picks the plural key, while an added player of
            // "self" (without brackets) keeps the singular.
            Assert.Equal("many", provider.UpdateStatusEffectLocStrings("line", Effect("effecttarget_location=[active]"), null));
            Assert.Equal("one", provider.UpdateStatusEffectLocStrings(
                "line", Effect("effecttarget_player=self;effecttarget_location=[active]"), null));
            Assert.Equal("missing", provider.UpdateStatusEffectLocStrings("missing", Effect(string.Empty), null));
        }

        [Fact]
        public void NullArguments_ThrowArgumentNullException()
        {
            var table = new StringTable();
            var provider = new DynamicStringProvider(table, new TestLogger());

            Assert.Throws<ArgumentNullException>(() => new DynamicStringProvider(null, new TestLogger()));
            Assert.Throws<ArgumentNullException>(() => new DynamicStringProvider(table, null));
            Assert.Throws<ArgumentNullException>(() => provider.UpdateSelectionLocStrings(null, Selection(string.Empty)));
            Assert.Throws<ArgumentNullException>(() => provider.UpdateSelectionLocStrings("line", null));
            // Unlike the selection case, an empty id here already throws ArgumentNullException,
            // not only a null one.
            Assert.Throws<ArgumentNullException>(() => provider.UpdateStatusEffectLocStrings(string.Empty, Effect(string.Empty), null));
            Assert.Throws<ArgumentNullException>(() => provider.UpdateStatusEffectLocStrings("line", null, null));
        }

        [Fact]
        public void SelectionFailure_IsLoggedAndGivesException()
        {
            var logger = new TestLogger();
            // A null target_player value makes the filter wording fail with
            // NullReferenceException. The expected result is the literal "Exception", with that
            // exception handed to the logger.
            var context = new ContextData("attack", "Ember", "Charmander", null,
                new List<Tuple<string, string>> { Tuple.Create("target_player", (string)null) });

            Assert.Equal("Exception", Provider("Pick [target_filter].", logger).UpdateSelectionLocStrings("line", context));
            Assert.IsType<NullReferenceException>(logger.Logged);
        }

        /// <summary>
        /// A max of 2 picks filter_card_plural with plural stage and card words. A max of 3 at
        /// [active] keeps "Basic" singular but still uses "cards". An opponent on [bench] alone
        /// picks the bench template, while [active][bench] falls back to filter_card_opponent.
        /// Stage lists of 1, 2 and 3 pick stage_string_1, _2 and _3. The [V] case expects no V in
        /// the output. The Energy case expects the leading dash dropped. [trainer] expects no
        /// filter wording and no stray space before the period.
        /// </summary>
        [Theory]
        // Plural by max and position
        [InlineData("target_max=2;target_filter_stage=[basic]", "Pick many Basics cards.")]
        [InlineData("target_max=3;target_location=[active];target_filter_stage=[basic]", "Pick many Basic cards.")]
        // Player and location
        [InlineData("target_max=1;target_player=[opponent];target_location=[bench]", "Pick benched card of your opponent.")]
        [InlineData("target_max=1;target_player=[opponent];target_location=[active][bench]", "Pick opponent's card.")]
        // Stage (1, 2 and 3 entries), energy type, property and trainer wording
        [InlineData("target_max=1;target_filter_stage=[basic]", "Pick Basic card.")]
        [InlineData("target_max=1;target_filter_stage=[basic][stage1]", "Pick Basic or Stage 1 card.")]
        [InlineData("target_max=1;target_filter_stage=[basic][stage1][stage2]", "Pick Basic, Stage 1 or Stage 2 card.")]
        [InlineData("target_max=1;target_filter_type=[R]", "Pick Fire card.")]
        [InlineData("target_max=1;target_filter_properties=[ex]", "Pick ex card.")]
        [InlineData("target_max=1;target_filter_format=[supporter]", "Pick Supporter card.")]
        // "non" entries, except wording, and properties with duplicate sprites
        [InlineData("target_max=1;target_filter_format=[pokemon];target_filter_stage=[basic];target_filter_properties=[nonex]",
            "Pick non-ex Basic Pokémon.")]
        [InlineData("target_max=1;target_player=[opponent];target_filter_format=[pokemon];target_filter_properties=[nonex]",
            "Pick Pokémon except ex.")]
        [InlineData("target_max=1;target_player=[self];target_filter_format=[pokemon];target_filter_properties=[V]",
            "Pick your Pokémon.")]
        // A leading dash, and no filter template at all
        [InlineData("target_max=1;target_filter_format=[energy]", "Pick Energy.")]
        [InlineData("target_max=1;target_filter_format=[trainer]", "Pick.")]
        public void FilterWording(string parameters, string expected)
        {
            // The template is fixed, so only the parameters change the filter wording between
            // cases.
            Assert.Equal(expected, Provider("Pick [target_filter].").UpdateSelectionLocStrings("line", Selection(parameters)));
        }

        /// <summary>
        /// An empty override leaves "Use , now ." and the expected "Use, now." shows spaces before
        /// commas and periods removed. move_destination keys follow destination, player, status,
        /// with "any" standing in where no exact key exists: bench, deck and discard each need a
        /// different fallback. With no max given, card, damage counter and prize words are plural.
        /// Unknown placeholders lose their brackets, and a parameter whose name matches the
        /// placeholder prints its raw value.
        /// </summary>
        [Theory]
        [InlineData("[action_name] from [card_name] hits [selected_card_name].", "", "Ember from Charmander hits Vulpix.")]
        [InlineData("Use [select_override_card_name].", "select_override_card_name=Fire Pot", "Use Fire Pot.")]
        [InlineData("Use [select_override_card_name] , now .", "", "Use, now.")]
        [InlineData("Move it [move_destination].", "move_destination=hand;target_player=self;in_play_status=damaged", "Move it to your hand.")]
        [InlineData("Move it [move_destination].", "move_destination=bench;target_player=self;in_play_status=damaged", "Move it to your Bench.")]
        [InlineData("Move it [move_destination].", "move_destination=deck;target_player=opponent;in_play_status=damaged", "Move it to the deck.")]
        [InlineData("Move it [move_destination].", "move_destination=discard;target_player=opponent;in_play_status=damaged", "Move it to the discard pile.")]
        [InlineData("[target_destination]", "target_max=2;target_player=[opponent];target_location=[bench];target_filter_stage=[basic]",
            "2 Basics on their Bench")]
        [InlineData("[target_destination]", "target_self=true", "this Pokémon")]
        [InlineData("Draw [target_card], [damage_counter], [taken_prizecard].", "target_max=1;damage_max=1;taken_max=1",
            "Draw card, damage counter, Prize card.")]
        [InlineData("Draw [target_card], [damage_counter], [taken_prizecard].", "", "Draw cards, damage counters, Prize cards.")]
        [InlineData("[energy_count] or [unknown]", "energy_count=3", "3 or unknown")]
        public void SelectionFields(string template, string parameters, string expected)
        {
            Assert.Equal(expected, Provider(template).UpdateSelectionLocStrings("line", Selection(parameters)));
        }

        /// <summary>
        /// Of poisoned, burned and asleep, the expected text holds only "Burned". A number of -30
        /// prints as 30. In effects, target_max=1 still gives "cards", and an explicit
        /// damage_counter of 2 overrides the effect number 1. A parameter with an empty value
        /// leaves its placeholder untouched, and one with no parameter just loses its brackets.
        /// </summary>
        [Theory]
        [InlineData("[effectstatuseffects_val]", "effectstatuseffects=[poisoned][burned][asleep]", 0, "Burned")]
        [InlineData("Protect [effecttarget_val].", "effecttarget_player=[self];effecttarget_location=[active]", 0,
            "Protect your Active Pokémon.")]
        [InlineData("Heal [effecttarget_val].", "effecttarget_player=[self];effecttarget_location=[bench];effecttarget_filter_properties=[nonex]", 0,
            "Heal your Benched non-ex Pokémon (except ex).")]
        [InlineData("Heal [effectaffected_val].", "effectaffected_player=[self];effectaffected_location=[bench]", 0,
            "Heal your Benched Pokémon.")]
        [InlineData("[effectduration_val]", "", 1, "for 1 turn")]
        [InlineData("[effectnumber_val]", "", -30, "30")]
        [InlineData("Pay [effectcost_val].", "", 0, "Pay Ember.")]
        [InlineData("Draw [target_card].", "target_max=1", 1, "Draw cards.")]
        [InlineData("[damage_counter]", "damage_counter=2", 1, "damage counters")]
        [InlineData("[damage_counter]", "", 1, "damage counter")]
        [InlineData("Take [taken_prizecard], flip [flip_a_coin].", "", 1, "Take Prize card, flip coin.")]
        [InlineData("[extra] [other] [blank]", "extra=more;blank=", 0, "more other [blank]")]
        [InlineData("Hit [target_filter].", "target_max=1;target_filter_stage=[basic]", 0, "Hit Basic card.")]
        public void EffectFields(string template, string parameters, int number, string expected)
        {
            // A no-action EffectAction is passed, so any action wording falls back to the effect's
            // own values.
            var text = Provider(template).UpdateStatusEffectLocStrings(
                "line", Effect(parameters, number), new EffectAction(false, null));

            Assert.Equal(expected, text);
        }

        /// <summary>
        /// With several plain entries, the first one, [attack], is worded. "specific" uses the
        /// Ability wording and actionName only when there is an action and the source id is
        /// numeric; otherwise it uses the attack wording with the effect's string value.
        /// </summary>
        [Theory]
        [InlineData("[attack][ability]", false, null, "attacks")]
        [InlineData("specific", false, "12", "the attack Ember")]
        [InlineData("specific", true, "12", "the Ability Blaze")]
        [InlineData("specific", true, "abc", "the attack Ember")]
        public void EffectActionWording(string effectAction, bool hasAction, string actionSourceId, string expected)
        {
            var text = Provider("[effectaction_val]").UpdateStatusEffectLocStrings(
                "line", Effect("effectaction=" + effectAction), new EffectAction(hasAction, actionSourceId));

            Assert.Equal(expected, text);
        }

        [Fact]
        public void Icons_RepeatedTokenAndBlankInput()
        {
            var fire = "<sprite name=\"fire\" tint=1>";

            // Both occurrences of {R} are replaced, not just the first.
            Assert.Equal(fire + " and " + fire, Provider("{R} and {R}").UpdateSelectionLocStrings("line", Selection(string.Empty)));
            // ReplaceIcons is expected to return null for null input rather than throw.
            Assert.Null(new IconReplacer().ReplaceIcons(null));
        }

        /// <summary>
        /// The caller's effect action.
        /// </summary>
        private sealed class EffectAction : IGetEffectActionParam
        {
            /// <summary>
            /// actionType and actionName are fixed at "[ability]" and "Blaze"; only the action flag
            /// and source id vary per case.
            /// </summary>
            public EffectAction(bool hasAction, string actionSourceID)
            {
                this.hasAction = hasAction;
                this.actionSourceID = actionSourceID;
            }

            public bool hasAction { get; }
            public string actionSourceID { get; }
            public string actionType => "[ability]";
            public string actionName => "Blaze";
        }
    }
}

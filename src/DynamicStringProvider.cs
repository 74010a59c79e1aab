/*
 * Builds localized display text by fetching templates from the static string provider and
 * resolving their bracketed placeholders against key/value parameter tuples from the caller's
 * context data. There are two entry points. UpdateSelectionLocStrings handles selection prompts
 * and UpdateStatusEffectLocStrings handles effect text. Each first picks a template, trying a
 * "_plural" variant when its count or target implies several cards, then walks the "[...]" fields
 * and replaces each one through a chain of regex-matched branches. Filter-like fields go to
 * GetFilterString, GetTargetDestination, GetEffectTargetVal or GetEffectAffectedVal. These choose
 * a sub-template and fill its stage, energy, property, trainer, except and non slots. Helpers fill
 * those slots by turning bracket-separated parameter lists into localized words. The finished text
 * always passes through the icon replacer, and the instance holds only its three injected
 * collaborators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LANNOLIX.Localization.Extensions;

namespace LANNOLIX.Localization
{
    public class DynamicStringProvider : IDynamicStringProvider
    {
        /// <summary>
        /// Stands in for missing parameters so every lookup runs on an empty list and falls back to
        /// its default. It is static and shared by all instances, and the code here only reads it.
        /// </summary>
        private static readonly List<Tuple<string, string>> _emptySelectionParams =
            new List<Tuple<string, string>>();

        /// <summary>
        /// Split separators for list-valued parameters. With RemoveEmptyEntries, "[a][b]" splits
        /// into "a" and "b", and "" splits into nothing.
        /// </summary>
        private static readonly char[] _bracketCharacters = new[] { '[', ']' };

        /// <summary>
        /// Property names checked by
        /// IsPokemonSelectionFilterForProblematicPropertiesWithNoNonProperties. When every property
        /// of a filter is in this set, GetFilterString drops its property phrase. The
        /// OrdinalIgnoreCase comparer makes "VMAX" and "vmax" match alike.
        /// </summary>
        private static readonly HashSet<string> _propertiesWithDuplicateSpriteIssues = new HashSet<string>(
            new string[]{
                "exlower",
                "exlowertera",
                "exupper",
                "gx",
                "megaevolutionex",
                "v",
                "vmax"
            },
                StringComparer.OrdinalIgnoreCase
        );

        /// <summary>
        /// Every template and translated word comes from here. A false TryGetString result drives
        /// each fallback chain below and usually ends in an empty string.
        /// </summary>
        private readonly IStaticStringProvider _staticStringProvider;
        /// <summary>
        /// Receives only the exception caught in UpdateSelectionLocStrings. The status-effect path
        /// has no catch and logs nothing.
        /// </summary>
        private readonly IDynamicStringLogger _logger;
        /// <summary>
        /// Applied as the last step to every finished string the two entry points return. The
        /// constructor does not check it for null, unlike the other two dependencies.
        /// </summary>
        private readonly IIconReplacer _iconReplacer;

        /// <summary>
        /// Throws ArgumentNullException when the string provider or logger is null. The icon
        /// replacer is stored as given.
        /// </summary>
        public DynamicStringProvider(IStaticStringProvider staticStringProvider, IDynamicStringLogger logger, IIconReplacer iconReplacer)
        {
            if (staticStringProvider == null || logger == null)
            {
                throw new ArgumentNullException(
                    $"{nameof(staticStringProvider)}:{staticStringProvider} {nameof(logger)}:{logger} must not be null"
                );
            }

            _staticStringProvider = staticStringProvider;
            _logger = logger;
            _iconReplacer = iconReplacer;
        }

        /// <summary>
        /// Supplies a freshly constructed IconReplacer as the third dependency, so callers only
        /// provide strings and logging.
        /// </summary>
        public DynamicStringProvider(IStaticStringProvider staticStringProvider, IDynamicStringLogger logger)
            : this(staticStringProvider, logger, new IconReplacer())
        {
        }

        /// <summary>
        /// Returns a selection prompt with placeholders filled. A null locId or contextData throws
        /// before the try block. A missing template returns locId itself. Any exception during
        /// placeholder processing is logged, and the literal text "Exception" comes back instead.
        /// </summary>
        public string UpdateSelectionLocStrings(string locId, IContextData contextData)
        {
            if (locId == null || contextData == null)
            {
                throw new ArgumentNullException($"locId:{locId}contextData");
            }

            // A null parameter list becomes the shared empty list, so every FirstOrDefault below
            // returns null and takes its default.
            var locParams = contextData.selectionParams ?? _emptySelectionParams;

            int pluralSelectionCount;
            string template;

            try
            {
                // The "selection0_max" value alone decides plurality. A missing key gives "0".
                // TryParse sets the count to 0 on a non-numeric value. For example, "3" gives 3,
                // so locId + "_plural" is tried first, while "1" or "abc" goes straight to locId.
                var selection0MaxString = locParams.FirstOrDefault(x => x.Item1 == "selection0_max")?.Item2 ?? "0";
                int.TryParse(selection0MaxString, out pluralSelectionCount);

                // if there is a plural version of the key, and we have more than 1 selection count, use it instead.
                if (pluralSelectionCount > 1 && _staticStringProvider.TryGetString(locId + "_plural", out template))
                {
                }
                else if (!_staticStringProvider.TryGetString(locId, out template))
                {
                    // Neither the plural nor the base key exists, so the key itself is shown as
                    // the text.
                    return locId;
                }

                // A template without brackets has no fields. It skips the loop, but icons are
                // still replaced.
                if (!template.Contains("["))
                {
                    return _iconReplacer.ReplaceIcons(template);
                }

                // Each match captures the text between "[" and the next "]". For example, "Put
                // [target_filter] on [card_name]" yields "target_filter" and "card_name". The
                // match list is taken once from the template as it stood here, and later
                // replacements do not re-scan. Replace swaps every copy of a field on its first
                // match, so a repeated field finds nothing left to replace on its second pass.
                var matches = Regex.Matches(template, @"\[([^]]*)\]");

                for (var i = 0; i < matches.Count; i++)
                {
                    string field = matches[i].Groups[1].Value;

                    // A field is a filter when 5 to 12 characters come before "_filter"; up to 15
                    // following characters form the version suffix. For example,
                    // "target_filter_short" gives filterKey "target" and version "_short". The
                    // pattern is not anchored, so it matches anywhere in the field.
                    var fieldMatch = Regex.Match(
                        field, @"(.{5,12})_filter(.{0,15})"
                    );

                    if (fieldMatch.Success)
                    {
                        var filterString = GetFilterString(
                            fieldMatch.Groups[1].Value,
                            fieldMatch.Groups[2].Value,
                            locParams
                        );

                        // The first character of the filter text decides how the whitespace around
                        // the placeholder is consumed. An empty filter text matches neither case.
                        var hasPreSpace = filterString.Length > 0 && filterString[0] == ' ';
                        var hasDash = filterString.Length > 0 && filterString[0] == '-';

                        // For text with a leading space, " [field]" is replaced as one unit so the
                        // sentence does not get two spaces. Afterwards every " -" anywhere in the
                        // whole template is removed, not only in the inserted text.
                        if (hasPreSpace && template.IndexOf(" [" + field + "]") != -1)
                        {
                            template = template.Replace(" [" + field + "]", filterString).Replace(" -", string.Empty);
                        }
                        else if (hasDash && template.IndexOf(" [" + field + "]") != -1)
                        {
                            // For text with a leading dash and a space before the placeholder,
                            // only the bracketed part is replaced. Then every '-' in the whole
                            // template is deleted, including the inserted dash.
                            template = template.Replace("[" + field + "]", filterString).Replace("-", string.Empty);
                        }
                        else
                        {
                            // Default case: plain replacement, then removal of every " -" sequence
                            // in the template.
                            template = template.Replace("[" + field + "]", filterString).Replace(" -", string.Empty);
                        }
                    }
                    else
                    {
                        // Matches any field that contains "action_name" anywhere, not only an
                        // exact field of that name.
                        fieldMatch = Regex.Match(
                            field, @"action_name"
                        );

                        if (fieldMatch.Success)
                        {
                            // Filled from the context data's action name rather than from
                            // locParams.
                            template = template.Replace("[" + field + "]", contextData.actionInfoName);
                        }
                        else if (field == "card_name")
                        {
                            template = template.Replace("[" + field + "]", contextData.cardName);
                        }
                        else if (field == "selected_card_name")
                        {
                            template = template.Replace("[" + field + "]", contextData.selectedCardName);
                        }
                        else if (field == "select_override_card_name")
                        {
                            // Comes from the parameter list, unlike the other name fields, and
                            // becomes empty when absent.
                            var value =
                                locParams.FirstOrDefault(x => x.Item1 == "select_override_card_name")?.Item2 ??
                                string.Empty;

                            template = template.Replace("[" + field + "]", value);
                        }
                        // MOVE DESTINATION
                        else
                        {
                            // The characters after "move_destination", up to 15, become the
                            // version segment of the move key built in GetMoveDestination.
                            fieldMatch = Regex.Match(field, @"move_destination(.{0,15})");
                            if (fieldMatch.Success)
                            {
                                template = template.Replace("[" + field + "]",
                                    GetMoveDestination(fieldMatch.Groups[1].Value, locParams));
                            }
                            // GET TARGET DESTINATION
                            else
                            {
                                // The checks in this block do not form an else-if chain. After the
                                // destination check, the _card, damage_counter and _prizecard
                                // patterns and the final parameter lookup all run in turn. Once
                                // one of them has replaced "[field]", the later Replace calls find
                                // nothing and leave the template unchanged.
                                fieldMatch = Regex.Match(field,
                                    @"(.{5,12})_destination(.{0,15})");

                                if (fieldMatch.Success)
                                {
                                    // Builds the destination phrase from "<prefix>_*" parameters
                                    // plus the shared "target_*" values; see GetTargetDestination.
                                    var value = GetTargetDestination(fieldMatch.Groups[1].Value,
                                        fieldMatch.Groups[2].Value, locParams);

                                    template = template.Replace("[" + field + "]", value);
                                }

                                fieldMatch = Regex.Match(field, @"(.{5,12})_card");
                                if (fieldMatch.Success)
                                {
                                    // The card count comes from "<prefix>_max". For example, for
                                    // "target_card" with target_max "1", the card_single text is
                                    // used; any other value uses card_plural.
                                    int numCards = locParams.GetFirstIntValueOrDefault(
                                        fieldMatch.Groups[1].Value + "_max"
                                    );

                                    template = template.Replace(
                                        "[" + field + "]",
                                        GetSingularOrPluralCard(numCards)
                                    );
                                }

                                fieldMatch = Regex.Match(
                                    field, @"damage_counter"
                                );

                                if (fieldMatch.Success)
                                {
                                    // The count is always read from "damage_max", whatever prefix
                                    // the field has. A missing or non-numeric value gives 0, which
                                    // picks the plural text.
                                    var damageCountersString =
                                        locParams.FirstOrDefault(x => x.Item1 == "damage_max")?.Item2 ?? "0";

                                    int.TryParse(damageCountersString, out var damageCounterAmount);

                                    template = template.Replace(
                                        "[" + field + "]",
                                        GetSingularOrPluralDC(damageCounterAmount)
                                    );
                                }

                                fieldMatch = Regex.Match(field, @"(.{5,12})_prizecard");
                                if (fieldMatch.Success)
                                {
                                    // Counted like _card, from "<prefix>_max". An unparseable
                                    // value becomes 0 and therefore the plural text.
                                    var numPrizeCardsString =
                                        locParams.FirstOrDefault(x => x.Item1 == fieldMatch.Groups[1].Value + "_max")?.Item2 ??
                                        "0";

                                    int.TryParse(numPrizeCardsString, out var numPrizeCards);

                                    template = template.Replace(
                                        "[" + field + "]",
                                        GetSingularOrPluralPrizeCard(numPrizeCards)
                                    );
                                }

                                // Last resort: a parameter named exactly like the field, or else
                                // the bare field name. An unknown field therefore appears as its
                                // name without brackets.
                                var paramValue = locParams.FirstOrDefault(x => x.Item1 == field)?.Item2 ?? field;
                                template = template.Replace("[" + field + "]", paramValue);
                            }
                        }
                    }
                }

                // Cleans up gaps left by empty substitutions. Each Replace is a single
                // non-overlapping pass, so three spaces become two rather than one.
                template = template.Replace("  ", " ");
                template = template.Replace(" ,", ",");
                template = template.Replace(" .", ".");

                return _iconReplacer.ReplaceIcons(template);
            }
            catch (Exception e)
            {
                // The message includes the exception text and its stack trace. Control then falls
                // through to the sentinel return.
                _logger.LogException("failed to build loc string \n" + e + "\n" + e.StackTrace, e);
            }

            // Reached only after a caught exception; every successful path returns earlier.
            return "Exception";
        }

        /// <summary>
        /// Returns effect text with placeholders filled. An empty locId is rejected as well as a
        /// null one. There is no try/catch, so exceptions from the helpers propagate to the caller.
        /// </summary>
        public string UpdateStatusEffectLocStrings(
            string locId,
            IEffectContextData contextData,
            IGetEffectActionParam getEffectActionParam)
        {

            if (string.IsNullOrEmpty(locId) || contextData == null)
            {
                throw new ArgumentNullException(
                    $"{nameof(locId)}:{locId} {nameof(contextData)}:{contextData} must not be null"
                );
            }

            // The `as` cast only accepts a List<Tuple<string,string>>. Any other collection type
            // is treated as no parameters at all and replaced by the shared empty list.
            var locParams = contextData.effectParams as List<Tuple<string, string>> ?? _emptySelectionParams;
            // Plurality here depends on the effect target's player and location. A missing player
            // counts as "any".
            var player = locParams.FirstOrDefault(x => x.Item1 == "effecttarget_player")?.Item2 ?? "any";
            var pos = GetPosVal("effecttarget", locParams);

            // IsMultipleCards prefers the plural template when player is "any" or the position is
            // not active. A player of "any" always tries plural. Another player with location
            // "[active]" goes straight to the base key. No location, or a mixed one, gives an
            // empty pos and so also tries plural.
            if (IsMultipleCards(player, pos) && _staticStringProvider.TryGetString(locId + "_plural", out string template))
            {
            }
            else if (!_staticStringProvider.TryGetString(locId, out template))
            {
                return locId;
            }

            if (!template.Contains("["))
            {
                return _iconReplacer.ReplaceIcons(template);
            }

            // The branches below form one else-if chain, so the first pattern that matches wins.
            // Order therefore matters: for example, an "effecttarget_val" field is never treated
            // as a "_card" or "_filter" field.
            var matches = Regex.Matches(template, @"\[([^]]*)\]");

            for (var i = 0; i < matches.Count; i++)
            {
                var field = matches[i].Groups[1].Value;

                var fieldMatch = Regex.Match(field, @"effectenergy_val(.{0,15})");

                if (fieldMatch.Success)
                {
                    // The captured suffix selects among the "effectenergy_string_N" template
                    // variants.
                    template = template.Replace(
                        "[" + field + "]",
                        GetEffectEnergyTypeVal(
                            fieldMatch.Groups[1].Value,
                            locParams
                        )
                    );
                }
                else if (Regex.Match(field, @"effectaction_val(.{0,15})").Success)
                {
                    // The action phrase depends on the injected action parameter as well as the
                    // context data's string value; see GetEffectActionVal.
                    template = template.Replace(
                        "[" + field + "]",
                        GetEffectActionVal(
                            contextData,
                            getEffectActionParam,
                            Regex.Match(field, @"effectaction_val(.{0,15})").Groups[1].Value,
                            locParams
                        )
                    );
                }
                else if (Regex.Match(field, @"effectstatuseffects_val(.{0,15})").Success)
                {
                    // Only one status-effect word is produced, even when several types are listed;
                    // see GetEffectStatusEffectsVal.
                    template = template.Replace(
                        "[" + field + "]",
                        GetEffectStatusEffectsVal(
                            Regex.Match(field, @"effectstatuseffects_val(.{0,15})").Groups[1].Value,
                            locParams
                        )
                    );
                }
                else if (Regex.Match(field, @"effecttarget_val(.{0,15})").Success)
                {
                    // The value is lowercased unless the placeholder sits at index 0 of the
                    // template.
                    bool isMidString = template.IndexOf("[" + field + "]") != 0;
                    // A value returned with a leading space is meant to replace the space before
                    // the placeholder too, as handled just below.
                    var effectTargetVal = GetEffectTargetVal(
                        Regex.Match(field, @"effecttarget_val(.{0,15})").Groups[1].Value,
                        locParams,
                        isMidString
                    );

                    // Swallowing " [field]" as one unit keeps a single space. Without a preceding
                    // space, only the brackets are replaced.
                    if (!string.IsNullOrEmpty(effectTargetVal) &&
                        effectTargetVal[0] == ' ' &&
                        template.IndexOf(" [" + field + "]") != -1)
                    {
                        template = template.Replace(" [" + field + "]", effectTargetVal);
                    }
                    else
                    {
                        template = template.Replace("[" + field + "]", effectTargetVal);
                    }
                }
                else if (Regex.Match(field, @"effectaffected_val(.{0,15})").Success)
                {
                    // Same capitalization rule as the target value: the text keeps its first
                    // letter's case only when the placeholder opens the template.
                    bool isMidString = template.IndexOf("[" + field + "]") != 0;
                    var effectAffectedVal = GetEffectAffectedVal(
                        Regex.Match(field, @"effectaffected_val(.{0,15})").Groups[1].Value,
                        locParams,
                        isMidString
                    );

                    if (!string.IsNullOrEmpty(effectAffectedVal) &&
                        effectAffectedVal[0] == ' ' &&
                        template.IndexOf(" [" + field + "]") != -1)
                    {
                        template = template.Replace(" [" + field + "]", effectAffectedVal);
                    }
                    else
                    {
                        template = template.Replace("[" + field + "]", effectAffectedVal);
                    }
                }
                else if (Regex.Match(field, @"effectduration_val(.{0,15})").Success)
                {
                    // The count comes from contextData.intVal rather than locParams. The suffix
                    // picks the duration template variant.
                    template = template.Replace(
                        "[" + field + "]",
                        GetEffectDurationVal(
                            contextData.intVal,
                            Regex.Match(field, @"effectduration_val(.{0,15})").Groups[1].Value
                        )
                    );
                }
                else if (Regex.Match(field, @"effectnumber_val(.{0,15})").Success)
                {
                    // A non-empty parameter named exactly like the field takes priority.
                    var fieldParam = locParams.Find(effectParam => effectParam.Item1 == field);

                    if (fieldParam != null && !string.IsNullOrEmpty(fieldParam.Item2))
                    {
                        template = template.Replace("[" + field + "]", fieldParam.Item2);
                    }
                    else
                    {
                        // Without such a parameter, the absolute context number is shown. For
                        // example, intVal -30 renders as "30".
                        template = template.Replace("[" + field + "]", Math.Abs(contextData.intVal).ToString());
                    }
                }
                else if (Regex.Match(field, @"effectcost_val(.{0,15})").Success)
                {
                    // Cost text is taken verbatim from the context's string value.
                    template = template.Replace("[" + field + "]", contextData.stringVal);
                }
                else if (Regex.Match(field, @"(.{5,12})_card").Success)
                {
                    // Fixed at -1, so GetSingularOrPluralCard never sees 1 and always returns the
                    // plural card text.
                    var numCards = -1;

                    template = template.Replace(
                        "[" + field + "]",
                        GetSingularOrPluralCard(numCards)
                    );
                }
                else if (Regex.Match(field, @"damage_counter").Success)
                {
                    // A numeric parameter named like the field sets the count. Otherwise the count
                    // falls back to contextData.intVal.
                    var fieldParam = locParams.Find(effectParam => effectParam.Item1 == field);

                    if (fieldParam != null
                        && !string.IsNullOrEmpty(fieldParam.Item2)
                        && int.TryParse(fieldParam.Item2, out var damageCounterAmount))
                    {
                        template = template.Replace(
                            "[" + field + "]",
                            GetSingularOrPluralDC(damageCounterAmount)
                        );
                    }
                    else
                    {
                        template = template.Replace(
                            "[" + field + "]",
                            GetSingularOrPluralDC(contextData.intVal)
                        );
                    }
                }
                else if (Regex.Match(field, @"(.{5,12})_prizecard").Success)
                {
                    // Prize card and coin counts both come from contextData.intVal, which differs
                    // from the selection path, where the count comes from "<prefix>_max".
                    template = template.Replace(
                        "[" + field + "]",
                        GetSingularOrPluralPrizeCard(contextData.intVal)
                    );
                }
                else if (Regex.Match(field, @"(.{5,12})_coin").Success)
                {
                    template = template.Replace(
                        "[" + field + "]",
                        GetSingularOrPluralCoin(contextData.intVal)
                    );
                }
                // MOVE DESTINATION
                else if (Regex.Match(field, @"move_destination(.{0,15})").Success)
                {
                    // The suffix after "move_destination" becomes the version, as in the selection
                    // path.
                    template = template.Replace("[" + field + "]",
                        GetMoveDestination(Regex.Match(field, @"move_destination(.{0,15})").Groups[1].Value,
                            locParams));
                }
                else if (Regex.Match(
                    field,
                    @"(.{5,12})_filter(.{0,15})"
                )
                    .Success
                )
                {
                    // Same filter handling as in UpdateSelectionLocStrings, including the removal
                    // of " -" or '-' across the whole template.
                    var filterString = GetFilterString(
                        Regex.Match(field, @"(.{5,12})_filter(.{0,15})").Groups[1].Value,
                        Regex.Match(field, @"(.{5,12})_filter(.{0,15})").Groups[2].Value,
                        locParams
                    );

                    var hasPreSpace = filterString.Length > 0 && filterString[0] == ' ';
                    var hasDash = filterString.Length > 0 && filterString[0] == '-';

                    if (hasPreSpace && template.IndexOf(" [" + field + "]") != -1)
                    {
                        template = template.Replace(" [" + field + "]", filterString).Replace(" -", string.Empty);
                    }
                    else if (hasDash && template.IndexOf(" [" + field + "]") != -1)
                    {
                        template = template.Replace("[" + field + "]", filterString).Replace("-", string.Empty);
                    }
                    else
                    {
                        template = template.Replace("[" + field + "]", filterString).Replace(" -", string.Empty);
                    }
                }
                else
                {
                    // The value is never null because the field name is the default. Only an
                    // explicitly empty parameter skips the Replace, and in that case "[field]"
                    // stays in the output with its brackets.
                    var value = locParams.FirstOrDefault(x => x.Item1 == field)?.Item2 ?? field;
                    if (!string.IsNullOrEmpty(value))
                    {
                        template = template.Replace("[" + field + "]", value);
                    }
                }
            }

            return _iconReplacer.ReplaceIcons(template);
        }

        /// <summary>
        /// Turns the "effectenergy" list into localized text. The list is de-duplicated and walked
        /// backwards so RemoveAt never shifts an unvisited entry. Entries without an "energy_type_"
        /// translation are dropped. For example, "[a][b][a]" becomes a and b; if both translate,
        /// "effectenergy_string_2" + version gets them as [1] and [2].
        /// </summary>
        public string GetEffectEnergyTypeVal(string version, IEnumerable<Tuple<string, string>> locParams)
        {
            var energyTypes = locParams.FirstOrDefault(x => x.Item1 == "effectenergy")?.Item2 ?? string.Empty;

            var params2 = energyTypes.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct()
                .ToList();

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (_staticStringProvider.TryGetString("energy_type_" + params2[i], out string type))
                {
                    params2[i] = type;
                }
                else
                {
                    params2.RemoveAt(i);
                }
            }

            // try get different energy string based on params count.
            if (params2.Count >= 3 && _staticStringProvider.TryGetString("effectenergy_string_3" + version, out string template))
            {
                return template.Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }

            if (params2.Count >= 2 && _staticStringProvider.TryGetString("effectenergy_string_2" + version, out template))
            {
                return template.Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }

            if (params2.Count >= 1 && _staticStringProvider.TryGetString("effectenergy_string_1" + version, out template))
            {
                return template.Replace("[1]", params2[0]);
            }

            // Also returned when no entry has a translation.
            return string.Empty;
        }

        /// <summary>
        /// Only a count of exactly 1 uses the single form, so 0 and negative counts take the
        /// plural. The result is empty when neither key exists.
        /// </summary>
        private string GetSingularOrPluralDC(int count)
        {
            if (count == 1 && _staticStringProvider.TryGetString("damage_counter_single", out string template))
            {
                return template;
            }

            if (_staticStringProvider.TryGetString("damage_counter_plural", out template))
            {
                return template;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a destination phrase from the key "target" + version + pos + "_" + player. For
        /// example, with version "_short", no location and no "target_player", the key is
        /// "target_short_any". When "&lt;filterKey&gt;_self" is "true", the key "target" + version
        /// + "_self" is tried first.
        /// </summary>
        private string GetTargetDestination(string filterKey, string version, IList<Tuple<string, string>> locParams)
        {
            var count = locParams.FirstOrDefault(x => x.Item1 == "target_max")?.Item2 ?? "0";
            // Brackets are stripped, so a player value of "[x]" becomes "x" in the key.
            var player = locParams.FirstOrDefault(x => x.Item1 == "target_player")?.Item2
                .Replace("[", string.Empty)
                .Replace("]", string.Empty) ?? "any";
            var self = locParams.FirstOrDefault(x => x.Item1 == filterKey + "_self")?.Item2 ?? "any";
            var pos = GetPosVal(filterKey, locParams);
            var key = "target" + version + pos + "_" + player;

            var keySelf = "target" + version + "_self";

            if (self == "true" && _staticStringProvider.TryGetString(keySelf, out string template))
            {
            }
            else if (!_staticStringProvider.TryGetString(key, out template))
            {
                return string.Empty;
            }

            // When the template has its own non or except slot, the stage, energy and property
            // helpers drop their "non" entries so each entry appears only once.
            bool displayNon = template.Contains("[nonproperty_val]");
            bool displayExcept = template.Contains("[exceptpokemon_val]");
            // The literal "player" never equals "any", so plurality here depends only on whether
            // pos lacks "active".
            bool isPlural = IsMultipleCards("player", pos);

            var stageVal = GetStageVal(filterKey, isPlural, locParams, !displayNon);
            var energyTypeVal = GetEnergyTypeVal(filterKey, isPlural, locParams, !displayNon);
            var propertyVal = GetPropertyVal(filterKey, isPlural, locParams, !displayNon);
            var pokemonVal = GetPokemonPropertyVal(filterKey, isPlural, locParams, displayExcept);

            if (displayExcept)
            {
                var exceptVal = GetExceptPropertyVal(filterKey, isPlural, locParams);
                // The except and non slots are filled before the general slots. Any slot marker
                // inside their inserted text is then also replaced by the calls below.
                template = template.Replace("[exceptpokemon_val]", exceptVal);
            }

            if (displayNon)
            {
                var nonPropertyVal = GetNonPropertyVal(filterKey, isPlural, locParams);
                template = template.Replace("[nonproperty_val]", nonPropertyVal);
            }

            // "[count_val]" gets the raw "target_max" text, or "0" when it is absent.
            return template
                .Replace("[stage_val]", stageVal)
                .Replace("[energytype_val]", energyTypeVal)
                .Replace("[property_val]", propertyVal)
                .Replace("[pokemon_val]", pokemonVal)
                .Replace("[count_val]", count);
        }

        /// <summary>
        /// Same rule as the other count helpers: only exactly 1 takes the single form.
        /// </summary>
        private string GetSingularOrPluralCoin(int count)
        {
            if (count == 1 && _staticStringProvider.TryGetString("coin_single", out string template))
            {
                return template;
            }

            if (_staticStringProvider.TryGetString("coin_plural", out template))
            {
                return template;
            }

            return string.Empty;
        }


        /// <summary>
        /// pos comes from GetPosVal and is "", "_active" or "_bench". Only the player "any" or a
        /// non-active position counts as several cards, so an empty pos also counts as several.
        /// </summary>
        private bool IsMultipleCards(string player, string pos)
        {
            return player.Equals("any", StringComparison.Ordinal) || !pos.Contains("active");
        }

        /// <summary>
        /// Collects the negated ("non") entries from the stage, type and property lists and phrases
        /// them together. Entries lacking "non" are removed. Each remaining entry is translated by
        /// trying property, then energy, then stage keys, each with its plural form first when
        /// isPlural. Order is preserved as stages, types, properties. De-duplication happens per
        /// list, so the same token in two lists can appear twice.
        /// </summary>
        private string GetNonPropertyVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams)
        {
            var stages = locParams.GetFirstOrEmptyString(filterKey + "_filter_stage");
            var types = locParams.GetFirstOrEmptyString(filterKey + "_filter_type");
            var properties = locParams.GetFirstOrEmptyString(filterKey + "_filter_properties");

            var params2 = stages.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
            params2.AddRange(types.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList());
            params2.AddRange(properties.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList());

            // Walking backwards keeps indices valid when RemoveAt drops an entry that is not
            // negated or not translatable.
            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (!params2[i].Contains("non"))
                {
                    params2.RemoveAt(i);
                }
                else
                {
                    if (isPlural &&
                        _staticStringProvider.TryGetString(
                            "property_type_" + params2[i] + "_plural",
                            out string property
                        ))
                    {
                        params2[i] = property;
                    }
                    else if (_staticStringProvider.TryGetString(
                        "property_type_" + params2[i],
                        out property
                    ))
                    {
                        params2[i] = property;
                    }
                    else if (isPlural &&
                             _staticStringProvider.TryGetString(
                                 "energy_type_" + params2[i] + "_plural",
                                 out string energyType
                             ))
                    {
                        params2[i] = energyType;
                    }
                    else if (_staticStringProvider.TryGetString(
                        "energy_type_" + params2[i],
                        out energyType
                    ))
                    {
                        params2[i] = energyType;
                    }
                    else if (isPlural &&
                             _staticStringProvider.TryGetString(
                                 "stage_type_" + params2[i] + "_plural",
                                 out string stageType
                             ))
                    {
                        params2[i] = stageType;
                    }
                    else if (_staticStringProvider.TryGetString(
                        "stage_type_" + params2[i],
                        out stageType
                    ))
                    {
                        params2[i] = stageType;
                    }
                    else
                    {
                        params2.RemoveAt(i);
                    }
                }
            }

            // The result starts with a space, like the other slot values, so the template slot
            // needs no space of its own. An empty result adds nothing.
            if (params2.Count >= 3 && _staticStringProvider.TryGetString("property_non_string_3", out string template))
            {
                return " " + template
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }

            if (params2.Count >= 2 && _staticStringProvider.TryGetString("property_non_string_2", out template))
            {
                return " " + template
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }

            if (params2.Count >= 1 && _staticStringProvider.TryGetString("property_non_string_1", out template))
            {
                return " " + template
                    .Replace("[1]", params2[0]);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the except phrase from negated entries of the property and stage lists,
        /// translated only through "property_pokemon_" keys. Untranslatable entries are dropped.
        /// Unlike the other slot helpers, the result has no leading space.
        /// </summary>
        private string GetExceptPropertyVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams)
        {
            var properties = locParams.GetFirstOrEmptyString(filterKey + "_filter_properties");
            var stages = locParams.GetFirstOrEmptyString(filterKey + "_filter_stage");

            var params2 = properties.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
            params2.AddRange(stages.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList());

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (!params2[i].Contains("non"))
                {
                    params2.RemoveAt(i);
                }
                else
                {
                    if (isPlural &&
                        _staticStringProvider.TryGetString(
                            "property_pokemon_" + params2[i] + "_plural",
                            out string property
                        ))
                    {
                        params2[i] = property;
                    }
                    else if (_staticStringProvider.TryGetString(
                        "property_pokemon_" + params2[i],
                        out property
                    ))
                    {
                        params2[i] = property;
                    }
                    else
                    {
                        params2.RemoveAt(i);
                    }
                }
            }

            // Picks the widest template the entry count allows, falling back to fewer slots when a
            // key is missing.
            if (params2.Count >= 3 && _staticStringProvider.TryGetString("property_except_string_3", out string template))
            {
                return template
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }

            if (params2.Count >= 2 && _staticStringProvider.TryGetString("property_except_string_2", out template))
            {
                return template
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }

            if (params2.Count >= 1 && _staticStringProvider.TryGetString("property_except_string_1", out template))
            {
                return template
                    .Replace("[1]", params2[0]);
            }
            else
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// When the filter_format is "[pokemon]" and the key param isn't empty return true.
        /// This is due to this effect example: {Pokemons with} {[energytype_val]} {[stage_val]} {and [count_val] more.}
        /// </summary>
        private bool IsPokemonWithEffectTargetFilterProperties(IList<Tuple<string, string>> locParams)
        {
            // The comparison is exact, so a format listing anything besides "[pokemon]" returns
            // false. GetEffectTargetVal uses a true result to leave its property slot empty.
            if (locParams.GetFirstOrEmptyString("effecttarget_filter_format") != "[pokemon]")
            {
                return false;
            }

            // A whitespace-only properties value counts as no properties.
            if (string.IsNullOrWhiteSpace(locParams.GetFirstOrEmptyString("effecttarget_filter_properties")))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives back the selected filter card properties.
        /// <example>
        /// Basic {G} Pokémon
        /// </example>
        /// </summary>
        private string GetPropertyVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams, bool displayNon)
        {
            // Callers pass the negation of their template's non-slot check. Negated entries
            // therefore stay in this phrase only when the template has no "[nonproperty_val]" slot
            // of its own.
            var key = filterKey + "_filter_properties";
            var properties = locParams.GetFirstOrEmptyString(key);

            var params2 = properties.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (!displayNon && params2[i].Contains("non"))
                {
                    params2.RemoveAt(i);
                }
                else
                {
                    // The plural key is tried first only when isPlural is set. The singular key is
                    // the fallback, and entries with neither translation are dropped.
                    if (isPlural && _staticStringProvider.TryGetString(
                        "property_type_" + params2[i] + "_plural",
                        out string type
                    ))
                    {
                        params2[i] = type;
                    }
                    else if (_staticStringProvider.TryGetString("property_type_" + params2[i], out type))
                    {
                        params2[i] = type;
                    }
                    else
                    {
                        params2.RemoveAt(i);
                    }
                }
            }

            // Each variant prepends a space to the template before filling it, so an absent phrase
            // leaves no extra space behind.
            if (params2.Count >= 3 && _staticStringProvider.TryGetString("property_string_3", out string template))
            {
                return (" " + template)
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }

            if (params2.Count >= 2 && _staticStringProvider.TryGetString("property_string_2", out template))
            {
                return (" " + template)
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }

            if (params2.Count >= 1 && _staticStringProvider.TryGetString("property_string_1", out template))
            {
                return (" " + template)
                    .Replace("[1]", params2[0]);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives back the pokemon properties with pokemon term.
        /// <example>
        /// Basic {G} Pokémon
        /// </example>
        /// </summary>
        private string GetPokemonPropertyVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams, bool displayExcept)
        {
            // Combines non-negated properties and stages into one phrase translated through
            // "property_pokemon_" keys. Negated entries are always removed here. When nothing
            // remains, the "property_pokemon_string_0" template is used, and the method returns
            // empty only if that key is missing too.
            var propKey = filterKey + "_filter_properties";
            var stageKey = filterKey + "_filter_stage";
            var properties = locParams.GetFirstOrEmptyString(propKey);
            var stages = locParams.GetFirstOrEmptyString(stageKey);

            var params2 = properties.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
            params2.AddRange(stages.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList());

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (params2[i].Contains("non"))
                {
                    params2.RemoveAt(i);
                }
                else
                {
                    if (isPlural &&
                        _staticStringProvider.TryGetString(
                            "property_pokemon_" + params2[i] + "_plural",
                            out string property
                        ))
                    {
                        params2[i] = property;
                    }
                    else if (_staticStringProvider.TryGetString(
                        "property_pokemon_" + params2[i],
                        out property
                    ))
                    {
                        params2[i] = property;
                    }
                    else
                    {
                        params2.RemoveAt(i);
                    }
                }
            }

            // The phrase starts with a space. It is discarded entirely on the empty return below.
            var propertyString = " ";

            if (params2.Count >= 3 &&
                _staticStringProvider.TryGetString("property_pokemon_string_3", out string template))
            {
                propertyString += template
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }
            else if (params2.Count >= 2 &&
                     _staticStringProvider.TryGetString("property_pokemon_string_2", out template))
            {
                propertyString += template
                    .Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }
            else if (params2.Count >= 1 &&
                     _staticStringProvider.TryGetString("property_pokemon_string_1", out template))
            {
                propertyString += template
                    .Replace("[1]", params2[0]);
            }
            else if (_staticStringProvider.TryGetString("property_pokemon_string_0", out template))
            {
                propertyString += template;
            }
            else
            {
                return string.Empty;
            }

            // Except text is computed for the same filter and plurality. It is appended only when
            // displayExcept is false and the text is non-empty.
            var exceptString = GetExceptPropertyVal(filterKey, isPlural, locParams);

            if (!displayExcept && !string.IsNullOrEmpty(exceptString))
            {
                propertyString += " " + exceptString;
            }

            return propertyString;
        }

        /// <summary>
        /// Gives back the selected filter stage properties.
        /// </summary>
        private string GetStageVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams, bool displayNon)
        {
            // Like GetPropertyVal, but over "<filterKey>_filter_stage" and "stage_type_" keys.
            // Negated stages are kept only when displayNon is true.
            var key = filterKey + "_filter_stage";
            var stage = locParams.GetFirstOrEmptyString(key);

            var params2 = stage.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (!displayNon && params2[i].Contains("non"))
                {
                    params2.RemoveAt(i);
                }
                else
                {
                    if (
                        isPlural &&
                        _staticStringProvider.TryGetString("stage_type_" + params2[i] + "_plural", out string stageType)
                    )
                    {
                        params2[i] = stageType;
                    }
                    else if (_staticStringProvider.TryGetString("stage_type_" + params2[i], out stageType))
                    {
                        params2[i] = stageType;
                    }
                    else
                    {
                        params2.RemoveAt(i);
                    }
                }
            }

            // Every variant begins with a space, matching the other slot helpers.
            if (params2.Count >= 3 && _staticStringProvider.TryGetString("stage_string_3", out string template))
            {
                return (" " + template).Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }

            if (params2.Count >= 2 && _staticStringProvider.TryGetString("stage_string_2", out template))
            {
                return (" " + template).Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }

            if (params2.Count >= 1 && _staticStringProvider.TryGetString("stage_string_1", out template))
            {
                return (" " + template).Replace("[1]", params2[0]);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives back the filter type this can be: card, pokemon, energycard, energy or trainer. This info is needed
        /// for finding the appropriate plural, singular and mixed logic.
        /// <example>
        /// if there is no format it will give back "card" as filter type
        /// if you select Pokémon (Pokémon has format of "[pokemon]" in this case) it will give back pokemon as filter type
        /// if you select a basic energy it will give back "energycard" as filter type
        /// if the format contains "trainer" it will give back "trainer" as a filter type
        /// </example>
        /// </summary>
        private string GetFilterType(string filterKey, IList<Tuple<string, string>> locParams)
        {
            // The checks are substring tests on the raw format text and are applied in priority
            // order: "[pokemon]" first, then energy, then trainer. A format containing "energy"
            // becomes "energycard" unless "<filterKey>_filter_energy_value" is exactly "true", in
            // which case it becomes "energy".
            var key = filterKey + "_filter_format";
            var format = locParams.GetFirstOrEmptyString(key);
            var energyValueKey = filterKey + "_filter_energy_value";
            var filterEnergyValue = locParams.GetFirstOrEmptyString(energyValueKey);

            if (string.IsNullOrEmpty(format))
            {
                return "card";
            }

            bool isPokemon = format.Contains("[pokemon]");
            bool isTrainer = format.Contains("trainer");
            bool isEnergy = format.Contains("energy");
            bool isEnergyCard = isEnergy && filterEnergyValue != "true";

            if (isPokemon)
            {
                return "pokemon";
            }

            if (isEnergyCard)
            {
                return "energycard";
            }

            if (isEnergy)
            {
                return "energy";
            }

            if (isTrainer)
            {
                return "trainer";
            }

            return "card";
        }

        /// <summary>
        /// Checks if for example "[Active] [Evolved Pokémon]" with property Pokemon-TAG_TEAM is being used
        /// where we need to use the "Pokémon v and Pokémon VMAX" string instead of just "Pokémon v"
        ///
        /// return true if all properties are for example "V" or "VMAX" and none is a "non" property
        /// </summary>
        private bool IsPokemonSelectionFilterForProblematicPropertiesWithNoNonProperties(string filterKey,
            IList<Tuple<string, string>> locParams)
        {
            // Returns true only when the format is exactly "[pokemon]", no property starts with
            // "non" (ignoring case) and every property is in the static set. For example,
            // "[v][vmax]" passes, while "[v][basic]" fails because "basic" is not in the set.
            var formatKey = filterKey + "_filter_format";
            var format = locParams.GetFirstOrEmptyString(formatKey);

            if (format != "[pokemon]")
            {
                return false;
            }

            var propertiesKey = filterKey + "_filter_properties";
            var properties = locParams.GetFirstOrEmptyString(propertiesKey);

            if (properties == string.Empty)
            {
                return false;
            }

            var splitProperties = properties.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < splitProperties.Length; i++)
            {
                if (splitProperties[i].StartsWith("non", StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            for (int i = 0; i < splitProperties.Length; i++)
            {
                if (!_propertiesWithDuplicateSpriteIssues.Contains(splitProperties[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// the method that puts just together all the filter values for a selection or attack text.
        /// </summary>
        private string GetFilterString(string filterKey, string version, IList<Tuple<string, string>> locParams)
        {
            // Template keys are tried from the most specific down. For example, with filterKey
            // "target", empty version, no location, no player and no format, cardType is "card".
            // The keys tried are then "filter_card_plural" (only when max > 1), "filter_card_any",
            // "filter_card" and "filter_card" again, because keyPre and keyFull are the same when
            // pos is empty.
            var max = locParams.GetFirstIntValueOrDefault(filterKey + "_max");
            var player = locParams.FirstOrDefault(x => x.Item1 == filterKey + "_player")?.Item2
                .Replace("[", string.Empty)
                .Replace("]", string.Empty) ?? "any";
            var pos = GetPosVal(filterKey, locParams);
            var cardType = GetFilterType(filterKey, locParams);
            var keyPlural = "filter" + version + "_" + cardType + "_plural";
            var key = "filter" + version + pos + "_" + cardType + "_" + player;
            var keyPre = "filter" + version + pos + "_" + cardType;
            var keyFull = "filter" + version + "_" + cardType;

            if (max > 1 && _staticStringProvider.TryGetString(keyPlural, out string template))
            {
            }
            else if (_staticStringProvider.TryGetString(key, out template))
            {
            }
            else if (_staticStringProvider.TryGetString(keyPre, out template))
            {
            }
            else if (_staticStringProvider.TryGetString(keyFull, out template))
            {
            }
            else
            {
                return string.Empty;
            }

            bool displayNon = template.Contains("[nonproperty_val]");
            bool displayExcept = template.Contains("[exceptpokemon_val]");
            // Exactly one card is always singular. Because IsMultipleCards receives the literal
            // "player", any other count is plural unless the position is active, and that includes
            // 0.
            bool isPlural = max != 1 && IsMultipleCards("player", pos);

            var trainerVal = GetTrainerVal(filterKey, isPlural, locParams);
            var energyFormat = GetEnergyFormatVal(filterKey, isPlural, locParams);
            var pokemonVal = GetPokemonPropertyVal(filterKey, isPlural, locParams, !displayExcept);
            var stageVal = GetStageVal(filterKey, isPlural, locParams, !displayNon);
            var energyTypeVal = GetEnergyTypeVal(filterKey, isPlural, locParams, !displayNon);

            string propertyVal;
            // When every property is in the static set, the property phrase is left empty.
            if (IsPokemonSelectionFilterForProblematicPropertiesWithNoNonProperties(filterKey, locParams))
            {
                propertyVal = string.Empty;
            }
            else
            {
                propertyVal = GetPropertyVal(filterKey, isPlural, locParams, !displayNon);
            }

            if (displayExcept)
            {
                var exceptVal = GetExceptPropertyVal(filterKey, isPlural, locParams);
                template = template.Replace("[exceptpokemon_val]", exceptVal);
            }

            if (displayNon)
            {
                var nonPropertyVal = GetNonPropertyVal(filterKey, isPlural, locParams);
                template = template.Replace("[nonproperty_val]", nonPropertyVal);
            }

            // The first "[filter_card]" Replace also consumes a preceding space, and both insert "
            // " plus the card word, so exactly one space remains. The card word follows max: 1
            // gives the single form, and anything else the plural.
            return template
                .Replace("[stage_val]", stageVal)
                .Replace("[energytype_val]", energyTypeVal)
                .Replace("[property_val]", propertyVal)
                .Replace("[trainer_val]", trainerVal)
                .Replace("[energyformat_val]", energyFormat)
                .Replace(" [filter_card]", " " + GetSingularOrPluralCard(max))
                .Replace("[filter_card]", " " + GetSingularOrPluralCard(max))
                .Replace("[pokemon_val]", pokemonVal);
        }

        /// <summary>
        /// Gives back the a determined energy format value.
        /// </summary>
        private string GetEnergyFormatVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams)
        {
            // Reads the same format list as GetTrainerVal, but keeps only entries that have an
            // "energyformat_type_" translation. A phrase is produced only when exactly one entry
            // survives; two or more yield an empty string.
            var key = filterKey + "_filter_format";
            var formats = locParams.GetFirstOrEmptyString(key);

            var params2 = formats.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (isPlural && _staticStringProvider.TryGetString(
                    "energyformat_type_" + params2[i] + "_plural",
                    out string format
                ))
                {
                    params2[i] = format;
                }
                else if (_staticStringProvider.TryGetString("energyformat_type_" + params2[i], out format))
                {
                    params2[i] = format;
                }
                else
                {
                    params2.RemoveAt(i);
                }
            }

            if (params2.Count == 1 && _staticStringProvider.TryGetString("energyformat_string_1", out string template))
            {
                return (" " + template).Replace("[1]", params2[0]);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives back the a determined format value. for example supporter
        /// </summary>
        private string GetTrainerVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams)
        {
            // Keeps format entries that have a "trainerformat_type_" translation. Up to three are
            // joined through the "trainerformat_string_N" templates, each result prefixed with a
            // space.
            var key = filterKey + "_filter_format";
            var formats = locParams.GetFirstOrEmptyString(key);

            var params2 = formats.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (isPlural &&
                    _staticStringProvider.TryGetString(
                        "trainerformat_type_" + params2[i] + "_plural",
                        out string format
                    ))
                {
                    params2[i] = format;
                }
                else if (_staticStringProvider.TryGetString("trainerformat_type_" + params2[i], out format))
                {
                    params2[i] = format;
                }
                else
                {
                    params2.RemoveAt(i);
                }
            }

            if (params2.Count >= 3 && _staticStringProvider.TryGetString("trainerformat_string_3", out string template))
            {
                return (" " + template).Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }

            if (params2.Count >= 2 && _staticStringProvider.TryGetString("trainerformat_string_2", out template))
            {
                return (" " + template).Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }

            if (params2.Count >= 1 && _staticStringProvider.TryGetString("trainerformat_string_1", out template))
            {
                return (" " + template).Replace("[1]", params2[0]);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives back move destination values. for instance moving a card from active to the bench
        /// </summary>
        private string GetMoveDestination(string version, IList<Tuple<string, string>> locParams)
        {
            // Missing values default to "any". Unlike the other player lookups, the player value
            // keeps its brackets here.
            var destination = locParams.FirstOrDefault(x => x.Item1 == "move_destination")?.Item2 ?? "any";
            var player = locParams.FirstOrDefault(x => x.Item1 == "target_player")?.Item2 ?? "any";
            var status = locParams.FirstOrDefault(x => x.Item1 == "in_play_status")?.Item2 ?? "any";

            // Four keys are tried from most to least specific, with player and status widened to
            // "any". For example, destination "bench" with no player or status turns all four into
            // "move_bench_any_any".
            if (_staticStringProvider.TryGetString("move" + version + "_" + destination + "_" + player + "_" + status,
                    out string template))
            {
                return template;
            }

            if (_staticStringProvider.TryGetString("move" + version + "_" + destination + "_" + player + "_any",
                    out template))
            {
                return template;
            }

            if (_staticStringProvider.TryGetString("move" + version + "_" + destination + "_any_" + status,
                    out template))
            {
                return template;
            }

            if (_staticStringProvider.TryGetString("move" + version + "_" + destination + "_any_any",
                    out template))
            {
                return template;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only a count of exactly 1 takes "card_single". Every other count, including 0 and the
        /// fixed -1 from the effect path, takes "card_plural".
        /// </summary>
        private string GetSingularOrPluralCard(int count)
        {
            if (count == 1 && _staticStringProvider.TryGetString("card_single", out string template))
            {
                return template;
            }

            if (_staticStringProvider.TryGetString("card_plural", out template))
            {
                return template;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same single/plural rule, applied to prize card text.
        /// </summary>
        private string GetSingularOrPluralPrizeCard(int count)
        {
            if (count == 1 && _staticStringProvider.TryGetString("prizecard_single", out string template))
            {
                return template;
            }

            if (_staticStringProvider.TryGetString("prizecard_plural", out template))
            {
                return template;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives back the selected filter type properties.
        /// <example>
        /// Basic {G} Pokémon
        /// </example>
        /// </summary>
        private string GetEnergyTypeVal(string filterKey, bool isPlural, IList<Tuple<string, string>> locParams, bool displayNon)
        {
            // Like GetStageVal, but over "<filterKey>_filter_type" and "energy_type_" keys.
            var key = filterKey + "_filter_type";
            var type = locParams.GetFirstOrEmptyString(key);

            var params2 = type.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (!displayNon && params2[i].Contains("non"))
                {
                    params2.RemoveAt(i);
                }
                else
                {
                    if (isPlural &&
                        _staticStringProvider.TryGetString(
                            "energy_type_" + params2[i] + "_plural",
                            out string energyType
                        ))
                    {
                        params2[i] = energyType;
                    }
                    else if (_staticStringProvider.TryGetString("energy_type_" + params2[i], out energyType))
                    {
                        params2[i] = energyType;
                    }
                    else
                    {
                        params2.RemoveAt(i);
                    }
                }
            }

            // The widest available template wins. The result carries a leading space, or is empty
            // when nothing translated.
            if (params2.Count >= 3 && _staticStringProvider.TryGetString("energy_string_3", out string template))
            {
                return (" " + template).Replace("[1]", params2[0]).Replace("[2]", params2[1]).Replace("[3]", params2[2]);
            }

            if (params2.Count >= 2 && _staticStringProvider.TryGetString("energy_string_2", out template))
            {
                return (" " + template).Replace("[1]", params2[0]).Replace("[2]", params2[1]);
            }

            if (params2.Count >= 1 && _staticStringProvider.TryGetString("energy_string_1", out template))
            {
                return (" " + template).Replace("[1]", params2[0]);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives back the position string. So if there are different positions with the same filter it will return an empty string
        /// if there is just an bench or active position key it will return this key.
        /// </summary>
        private string GetPosVal(string filterKey, IList<Tuple<string, string>> locParams)
        {
            // The comparison is case-sensitive and de-duplicated. For example, "[bench][bench]"
            // gives "_bench", "[active][bench]" gives "", and any other single value, or no value,
            // gives "".
            var key = filterKey + "_location";
            var posName = locParams.GetFirstOrEmptyString(key);

            var params2 = posName.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            if (params2.Count >= 2)
            {
                return string.Empty;
            }

            if (params2.Count == 1 && (params2[0].Equals("active") || params2[0].Equals("bench")))
            {
                return "_" + params2[0];
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives back other filter values for the affected card filter in status effect cards
        /// </summary>
        private string GetEffectAffectedVal(string version, IList<Tuple<string, string>> locParams,
            bool isMidString)
        {
            // Uses one key built from version, pos and player, with no fallback chain, so a
            // missing key yields an empty string. Unlike GetFilterString, plurality uses the
            // actual player value.
            var player = locParams.FirstOrDefault(x => x.Item1 == "effectaffected_player")?.Item2
                .Replace("[", string.Empty)
                .Replace("]", string.Empty) ?? "any";
            var pos = GetPosVal("effectaffected", locParams);
            var key = "effectaffected" + version + pos + "_" + player;

            if (!_staticStringProvider.TryGetString(key, out string template))
            {
                return string.Empty;
            }

            bool displayNon = template.Contains("[nonproperty_val]");
            bool displayExcept = template.Contains("[exceptpokemon_val]");
            bool isPlural = IsMultipleCards(player, pos);

            var stageVal = GetStageVal("effectaffected", isPlural, locParams, !displayNon);
            var energyTypeVal = GetEnergyTypeVal("effectaffected", isPlural, locParams, !displayNon);
            var propertyVal = GetPropertyVal("effectaffected", isPlural, locParams, !displayNon);
            var pokemonVal = GetPokemonPropertyVal("effectaffected", isPlural, locParams, !displayExcept);
            var trainerVal = GetTrainerVal("effectaffected", isPlural, locParams);

            if (displayExcept)
            {
                var exceptVal = GetExceptPropertyVal("effectaffected", isPlural, locParams);
                template = template.Replace("[exceptpokemon_val]", exceptVal);
            }

            if (displayNon)
            {
                var nonPropertyVal = GetNonPropertyVal("effectaffected", isPlural, locParams);
                template = template.Replace("[nonproperty_val]", nonPropertyVal);
            }

            // When isMidString is set, only the first character of the whole filled phrase is
            // lowercased.
            if (isMidString)
            {
                return LowerCaseFirst(
                    template
                        .Replace("[stage_val]", stageVal)
                        .Replace("[energytype_val]", energyTypeVal)
                        .Replace("[property_val]", propertyVal)
                        .Replace("[pokemon_val]", pokemonVal)
                        .Replace("[trainer_val]", trainerVal)
                );
            }

            return template
                .Replace("[stage_val]", stageVal)
                .Replace("[energytype_val]", energyTypeVal)
                .Replace("[property_val]", propertyVal)
                .Replace("[pokemon_val]", pokemonVal)
                .Replace("[trainer_val]", trainerVal);
        }

        /// <summary>
        /// Counts above 1 use the multiple template. Every other value, including 0 and negatives,
        /// uses the single template. "[1]" becomes the number; for example, 3 fills
        /// "effectduration_multiple_string" + version with "3".
        /// </summary>
        private string GetEffectDurationVal(int effectNumberVal, string version)
        {
            if (effectNumberVal > 1 && _staticStringProvider.TryGetString(
                "effectduration_multiple_string" + version,
                out string template
            ))
            {
                return template.Replace("[1]", effectNumberVal.ToString());
            }

            if (_staticStringProvider.TryGetString("effectduration_single_string" + version, out template))
            {
                return template.Replace("[1]", effectNumberVal.ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// For the "specific" action type, the name comes from the context's string value. The
        /// exception is when the action parameter has an action with a numeric source ID, in which
        /// case its own type and name replace both. Any other type leaves the name empty, so "[1]"
        /// is removed from the template.
        /// </summary>
        private string GetEffectActionVal(
            IEffectContextData contextData,
            IGetEffectActionParam effectActionParam,
            string version,
            List<Tuple<string, string>> locParams)
        {
            var actionType = locParams.GetFirstOrEmptyString("effectaction");
            var name = string.Empty;

            if (actionType == "specific")
            {
                if (!effectActionParam.hasAction)
                {
                    name = contextData.stringVal;
                }
                else if (int.TryParse(effectActionParam.actionSourceID, out _))
                {
                    actionType = effectActionParam.actionType;
                    name = effectActionParam.actionName;
                }
                else
                {
                    name = contextData.stringVal;
                }
            }

            // The action type may list several entries. They are tried in order, and the first one
            // with an "effectaction" + version translation wins.
            var params2 = actionType.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries)
                .Distinct()
                .ToList();

            for (var i = 0; i < params2.Count; i++)
            {
                if (_staticStringProvider.TryGetString("effectaction" + version + "_" + params2[i], out string template))
                {
                    return template.Replace("[1]", name);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives back other filter values for the target filter in status effect cards
        /// </summary>
        private string GetEffectTargetVal(string version, List<Tuple<string, string>> locParams, bool isMidString)
        {
            // A trainer card type tries its trainer-specific key first. Then the key with the
            // position is tried, then the plain key, and the result is empty when none exists. For
            // example, with empty version, no location and player "any", the keys tried are
            // "effecttarget_any" twice.
            var player = locParams.FirstOrDefault(x => x.Item1 == "effecttarget_player")?.Item2
                .Replace("[", string.Empty)
                .Replace("]", string.Empty) ?? "any";
            var cardType = GetFilterType("effecttarget", locParams);
            var pos = GetPosVal("effecttarget", locParams);
            var keyTrainer = "effecttarget" + version + "_trainer_" + player;
            var keyPre = "effecttarget" + version + pos + "_" + player;
            var key = "effecttarget" + version + "_" + player;

            if (cardType == "trainer" && _staticStringProvider.TryGetString(keyTrainer, out string template))
            {
            }
            else if (_staticStringProvider.TryGetString(keyPre, out template))
            {
            }
            else if (_staticStringProvider.TryGetString(key, out template))
            {
            }
            else
            {
                return string.Empty;
            }

            bool displayNon = template.Contains("[nonproperty_val]");
            bool displayExcept = template.Contains("[exceptpokemon_val]");
            bool isPlural = IsMultipleCards(player, pos);

            var stageVal = GetStageVal("effecttarget", isPlural, locParams, !displayNon);
            var energyTypeVal = GetEnergyTypeVal("effecttarget", isPlural, locParams, !displayNon);
            var propertyVal = string.Empty;

            // Left empty when the format is exactly "[pokemon]" with properties, because the
            // pokemon slot already carries those properties.
            if (!IsPokemonWithEffectTargetFilterProperties(locParams))
            {
                propertyVal = GetPropertyVal("effecttarget", isPlural, locParams, !displayNon);
            }

            var trainerVal = GetTrainerVal("effecttarget", isPlural, locParams);
            var pokemonVal = GetPokemonPropertyVal("effecttarget", isPlural, locParams, !displayExcept);

            if (displayExcept)
            {
                var exceptVal = GetExceptPropertyVal("effecttarget", isPlural, locParams);
                template = template.Replace("[exceptpokemon_val]", exceptVal);
            }

            if (displayNon)
            {
                var nonPropertyVal = GetNonPropertyVal("effecttarget", isPlural, locParams);
                template = template.Replace("[nonproperty_val]", nonPropertyVal);
            }

            // When isMidString is set, only the first character of the filled phrase is
            // lowercased, as in GetEffectAffectedVal.
            if (isMidString)
            {
                return LowerCaseFirst(
                    template
                        .Replace("[stage_val]", stageVal)
                        .Replace("[energytype_val]", energyTypeVal)
                        .Replace("[property_val]", propertyVal)
                        .Replace("[pokemon_val]", pokemonVal)
                        .Replace("[trainer_val]", trainerVal)
                );
            }

            return template
                .Replace("[stage_val]", stageVal)
                .Replace("[energytype_val]", energyTypeVal)
                .Replace("[property_val]", propertyVal)
                .Replace("[pokemon_val]", pokemonVal)
                .Replace("[trainer_val]", trainerVal);
        }

        /// <summary>
        /// Walks the de-duplicated list backwards and returns the first translation found, so the
        /// last listed type that has a translation wins. For example, with "[a][b]" where both
        /// translate, b's text is returned.
        /// </summary>
        private string GetEffectStatusEffectsVal(string version, List<Tuple<string, string>> locParams)
        {
            var statusEffectTypes = locParams.GetFirstOrEmptyString("effectstatuseffects");
            var params2 = statusEffectTypes.Split(_bracketCharacters, StringSplitOptions.RemoveEmptyEntries).Distinct()
                .ToList();

            for (var i = params2.Count - 1; i >= 0; i--)
            {
                if (_staticStringProvider.TryGetString(
                    "effectstatuseffect_type" + version + "_" + params2[i],
                    out string template
                ))
                {
                    return template;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Lowercases only the first character and leaves the rest untouched. A null or empty input
        /// returns an empty string.
        /// </summary>
        private string LowerCaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            var chars = s.ToCharArray();
            chars[0] = char.ToLower(chars[0]);
            return new string(chars);
        }
    }
}

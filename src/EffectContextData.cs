/*
 * Holds the context of one effect as get-only properties set once by the constructor: a match
 * action name, a string and an int value, a player flag, and a list of key/value parameter pairs.
 */
using System;
using System.Collections.Generic;

namespace LANNOLIX.Localization
{
    public class EffectContextData : IEffectContextData
    {
        public bool isPlayer1 { get; }
        public string stringVal { get; }
        public int intVal { get; }
        public string matchActionName { get; }
        public IList<Tuple<string, string>> effectParams { get; }

        public EffectContextData(
            string matchActionName,
            string stringVal,
            int intVal,
            bool isPlayer1,
            IList<Tuple<string, string>> effectParams)
        {
            this.matchActionName = matchActionName;
            this.stringVal = stringVal;
            this.intVal = intVal;
            this.isPlayer1 = isPlayer1;
            // The list reference is stored as given, not copied, so later changes made through the
            // caller's list show up in effectParams.
            this.effectParams = effectParams;
        }
    }
}

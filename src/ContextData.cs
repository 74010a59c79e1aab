/*
 * Carries names and selection parameter pairs set once at construction, exposed through read-only
 * properties for IContextData.
 */
using System;
using System.Collections.Generic;

namespace LANNOLIX.Localization
{
    public class ContextData : IContextData
    {
        public string actionInfoName { get; }
        public string actionName { get; }
        public string cardName { get; }
        public string selectedCardName { get; }
        public IList<Tuple<string, string>> selectionParams { get; }

        /// <summary>
        /// Takes actionName before actionInfoName, the reverse of the property order.
        /// </summary>
        public ContextData(
            string actionName,
            string actionInfoName,
            string cardName,
            string selectedCardName,
            IList<Tuple<string, string>> selectionParams
            )
        {
            this.actionName = actionName;
            this.actionInfoName = actionInfoName;
            this.cardName = cardName;
            this.selectedCardName = selectedCardName;
            // Stores the caller's list reference itself, so later changes to that list remain
            // visible here.
            this.selectionParams = selectionParams;
        }
    }
}

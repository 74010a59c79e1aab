using System;
using System.Collections.Generic;

namespace LANNOLIX.Localization
{
    /// <summary>
    /// The names and parameters a selection prompt is built from.
    /// </summary>
    public interface IContextData
    {
        public string actionInfoName { get; }
        public string actionName { get; }
        public string cardName { get; }
        public string selectedCardName { get; }
        public IList<Tuple<string, string>> selectionParams { get; }
    }
}

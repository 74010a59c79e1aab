using System;
using System.Collections.Generic;

namespace LANNOLIX.Localization
{
    /// <summary>
    /// Fills the placeholders of selection and status-effect templates and builds energy wording.
    /// </summary>
    public interface IDynamicStringProvider
    {
        public string UpdateSelectionLocStrings(string locId, IContextData contextData);

        public string UpdateStatusEffectLocStrings(
            string locId,
            IEffectContextData contextData,
            IGetEffectActionParam getEffectActionParam);

        public string GetEffectEnergyTypeVal(string version, IEnumerable<Tuple<string, string>> locParams);
    }
}

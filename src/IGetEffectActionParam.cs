namespace LANNOLIX.Localization
{
    /// <summary>
    /// The action behind a status effect, handed in by the caller for "specific" action wording.
    /// </summary>
    public interface IGetEffectActionParam
    {
        public bool hasAction { get; }
        public string actionSourceID { get; }
        public string actionType { get; }
        public string actionName { get; }
    }
}

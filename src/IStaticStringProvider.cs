namespace LANNOLIX.Localization
{
    /// <summary>
    /// The caller's string table: gives the localised string stored under a key, if there is one.
    /// </summary>
    public interface IStaticStringProvider
    {
        public bool TryGetString(string key, out string value);
    }
}

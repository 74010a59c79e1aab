/*
 * Contract for turning icon placeholders in text into display markup.
 */
namespace LANNOLIX.Localization
{
    public interface IIconReplacer
    {
        public string ReplaceIcons(string input);
    }
}

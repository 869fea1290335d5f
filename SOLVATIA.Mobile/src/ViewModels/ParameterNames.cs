/*
 * Constant keys for navigation parameters; each constant's value equals its own name, so the key
 * and the literal string match.
 */
namespace SOLVATIA.Mobile.ViewModels
{
    /// <summary>
    /// Keys of navigation parameters.
    /// </summary>
    public static class ParameterNames
    {
        public const string ForceRefresh = "ForceRefresh";
        public const string NewsCategoryType = "NewsCategoryType";
        public const string NewsItem = "NewsItem";
        public const string PopupParameters = "PopupParameters";
    }
}

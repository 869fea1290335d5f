namespace SOLVATIA.Mobile.ViewModels
{
    /// <summary>
    /// Navigation parameters whose member name is used as the key.
    /// </summary>
    public enum NavigationParameter
    {
        ForceRefresh
    }
}

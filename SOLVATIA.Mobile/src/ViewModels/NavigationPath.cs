namespace SOLVATIA.Mobile.ViewModels
{
    /// <summary>
    /// Navigation targets whose member name is used as the page name or the parameter key.
    /// </summary>
    public enum NavigationPath
    {
        OpenNotificationPage,
        OpenScanningTask
    }
}

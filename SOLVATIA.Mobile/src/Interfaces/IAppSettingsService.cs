namespace SOLVATIA.Mobile.Interfaces
{
    /// <summary>
    /// Opens this app's page in the system settings, for example to grant a refused permission.
    /// </summary>
    public interface IAppSettingsService
    {
        void OpenAppSettings();
    }
}

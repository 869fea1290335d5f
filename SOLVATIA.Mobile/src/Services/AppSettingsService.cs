using SOLVATIA.Mobile.Interfaces;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.Services
{
    /// <summary>
    /// Opens this app's page in the phone's settings, where the user can grant a refused
    /// permission.
    /// </summary>
    public class AppSettingsService : IAppSettingsService
    {
        public void OpenAppSettings()
        {
            AppInfo.ShowSettingsUI();
        }
    }
}

using SOLVATIA.Common.Responses;
using SOLVATIA.Mobile.Clients;
using SOLVATIA.Mobile.Common.Services.FogginessForm;
using SOLVATIA.Mobile.Common.Services.UserService;
using SOLVATIA.Mobile.Controls;
using SOLVATIA.Mobile.Localization.Helpers;
using SOLVATIA.Mobile.Renderers;
using SOLVATIA.Mobile.Views.FogginessForm;
using Newtonsoft.Json;
using Plugin.Fingerprint.Abstractions;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace SOLVATIA.Mobile.Views.Scanner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrScannerPage : ContentPage
    {
    }
}

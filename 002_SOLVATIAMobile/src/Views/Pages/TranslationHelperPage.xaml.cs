using SOLVATIA.Mobile.Controls;
using SOLVATIA.Mobile.Translations.Model;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TranslationHelperPage : ContentPageBase
    {
    }
}

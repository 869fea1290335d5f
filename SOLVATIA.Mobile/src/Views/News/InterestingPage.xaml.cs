/*
 * Code-behind for a Xamarin.Forms page defined entirely in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestingPage : ContentPage
    {
        public InterestingPage()
        {
            // Builds the page from its XAML; named elements are unset before this call.
            InitializeComponent();
        }
    }
}

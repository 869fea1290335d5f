/*
 * Defines a page whose whole layout comes from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainIntroPage : ContentPage
    {
        public MainIntroPage() {
            // Builds the XAML-declared elements; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}

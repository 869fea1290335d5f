/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosItemsPage : ContentPage
    {
        public PosItemsPage()
        {
            // Builds the controls declared in the XAML; they are unusable before this runs.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileStartIdCardPhotoPage : ContentPage
    {
        public ProfileStartIdCardPhotoPage()
        {
            // Creates the controls declared in the XAML, so named elements are usable only after
            // this call.
            InitializeComponent();
        }
    }
}

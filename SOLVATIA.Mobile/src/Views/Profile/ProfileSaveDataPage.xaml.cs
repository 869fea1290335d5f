/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileSaveDataPage : ContentPage
	{
        public ProfileSaveDataPage()
        {
            // Builds the XAML-declared controls, which cannot be used before this call.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a XAML page compiled at build time, with only a constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileEditInnNumberPage : ContentPage
    {
        public ProfileEditInnNumberPage()
        {
            // Creates the XAML-declared controls; named elements are null before this call.
            InitializeComponent();
        }
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
    public partial class ProfileEditPage : ContentPage
    {
        public ProfileEditPage()
        {
            // Loads the paired XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.Profile
{
    public partial class ProfileEditDataPage : ContentPage
    {
        public ProfileEditDataPage() : base()
        {
            // Loads the XAML layout; named elements stay null until it runs.
            InitializeComponent();
        }
    }
}

using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileSaveDataPage
	{
        public ProfileSaveDataPage ()
		{
			InitializeComponent ();
		}
	}
}

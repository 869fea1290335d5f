/*
 * Code-behind for a Xamarin.Forms page whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileIntroPage : ContentPage
	{
		
		public ProfileIntroPage()
		{
			// Loads the XAML-declared controls; named elements are null until this runs.
			this.InitializeComponent();
		}
	}
}

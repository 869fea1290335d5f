/*
 * Shows a page built from its compiled XAML, with the navigation back button hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Tasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SurveyIntroPage : ContentPage
	{
		public SurveyIntroPage ()
		{
			InitializeComponent ();
			// This hides only the navigation bar button; the hardware back button still works.
			NavigationPage.SetHasBackButton(this, false);
		}
	}
}

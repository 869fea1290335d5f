/*
 * Code-behind for a Xamarin.Forms page whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhotoRulePage : ContentPage
	{
		public PhotoRulePage()
		{
			// Loads the XAML-declared controls; without this call the page renders empty.
			InitializeComponent();
		}
	}
}

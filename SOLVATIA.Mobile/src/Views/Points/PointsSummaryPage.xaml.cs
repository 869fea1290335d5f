/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PointsSummaryPage : ContentPage
	{
		public PointsSummaryPage()
		{
			// Named XAML elements exist only after this call.
			InitializeComponent();
		}
	}
}

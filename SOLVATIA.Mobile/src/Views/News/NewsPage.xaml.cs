/*
 * Code-behind for a Xamarin.Forms page whose constructor loads its XAML-defined layout.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.News
{
    public partial class NewsPage : ContentPage
    {
        public NewsPage()
        {
			InitializeComponent();

        }       
    }
}

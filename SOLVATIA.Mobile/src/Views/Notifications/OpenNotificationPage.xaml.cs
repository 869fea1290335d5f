/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenNotificationPage : ContentPage
    {
        public OpenNotificationPage()
        {
            // Builds the controls declared in the page's XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}

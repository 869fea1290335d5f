/*
 * Xamarin.Forms content page with XAML compiled at build time and no logic beyond loading its
 * markup.
 */
using Prism.Navigation.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanningSentPage : ContentPage
    {
        public ScanningSentPage()
        {
            // Builds the page's controls from its XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}

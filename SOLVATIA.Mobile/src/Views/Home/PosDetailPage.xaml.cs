/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosDetailPage : ContentPage
    {
        public PosDetailPage()
        {
            // Builds the XAML controls, which exist only after this call.
            InitializeComponent();
        }
    }
}

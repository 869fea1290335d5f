/*
 * Code-behind for a Xamarin.Forms page whose compiled XAML is loaded when it is constructed.
 */
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PloomDevicePage
    {
        public PloomDevicePage()
        {
            InitializeComponent();
        }
    }
}

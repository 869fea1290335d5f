using SOLVATIA.Mobile.Extensions;
using Xamarin.Forms.Xaml;

using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StarsInfoPage : ContentPage
    {
        public StarsInfoPage()
        {
            InitializeComponent();
            // The view model comes from the shared container, not from constructor injection, so
            // its bindings resolve against that instance.
            BindingContext = CustomContainer.Resolve<ViewModels.StarsInfoPageViewModel>();
        }
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.News {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CalendarPage : global::Xamarin.Forms.ContentPage {

        public CalendarPage() {
            // Loads the compiled XAML, whose AutowireViewModel setting attaches the view model.
            this.InitializeComponent();
        }
    }
}

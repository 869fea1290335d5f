using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Pos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosSelectionPage : ContentPage
    {
        /// <summary>
        /// Prism's AutowireViewModel in the XAML sets BindingContext, not this constructor.
        /// </summary>
        public PosSelectionPage()
        {
            InitializeComponent();
        }
    }
}

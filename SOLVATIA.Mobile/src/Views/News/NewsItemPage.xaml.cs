/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
namespace SOLVATIA.Mobile.Views.News
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsItemPage : ContentPage
    {
        public NewsItemPage()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            this.InitializeComponent();
        }
    }
}

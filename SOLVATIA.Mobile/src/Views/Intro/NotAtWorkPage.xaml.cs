/*
 * Xamarin.Forms page whose whole content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Intro
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class NotAtWorkPage : ContentPage
  {
    public NotAtWorkPage()
    {
      // Builds the XAML-declared controls, so it must run before any of them are used.
      this.InitializeComponent();
    }
  }
}

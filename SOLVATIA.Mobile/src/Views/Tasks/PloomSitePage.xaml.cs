/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML; its constructor just
 * builds that markup.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
#pragma warning disable SA1118 // Parameter should not span multiple lines

using SOLVATIA.Mobile.Localization.Extensions;
using SOLVATIA.Mobile.ViewModels;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Common;

namespace SOLVATIA.Mobile.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PloomSitePage : ContentPage
    {
        public PloomSitePage()
        {
            // Named XAML elements exist only after this call, so any code that uses them must come
            // after it.
            InitializeComponent();
        }
    }
}

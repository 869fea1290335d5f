using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// WebView that fills the space it is given; a platform renderer may hide the system bars.
    /// </summary>
    public class FullScreenWebView : WebView
    {
    }
}

using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// WebView of the survey page; it adds nothing to WebView (Source and Cookies are its own).
    /// </summary>
    public class FullScreenWebView : WebView
    {
    }
}

using SOLVATIA.Common.Dto;
using System;
using System.Net;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutputPointsPage : ContentPage
	{
		public OutputPointsPage()
		{
			InitializeComponent();
		}
		private void AddCookie(OutputPointsResultDataDto data)
        {
            // Without a cookie, the page keeps its bound URL.
            if (data == null || data.Cookie == null)
            {
                return;
            }
            var cookies = new CookieContainer();
            var uri = new Uri(data.IframeUrl, UriKind.RelativeOrAbsolute);
            var cookie =  new Cookie()
            {
                Name = data.Cookie.Name,
                Value = data.Cookie.Value
            };
            cookies.Add(uri, cookie);
            wabViewComponent.Cookies = cookies;

            // Cookies are assigned before Source so the first request already carries the session
            // cookie; this replaces the bound OutputPointsURL.
            wabViewComponent.Source = new UrlWebViewSource { Url = uri.ToString() };
        }
	}
}

/*
 * Loads a web page in the web view with a session cookie that the bound view model supplies
 * through its AddCookieAction, which the page re-attaches whenever the binding context changes.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.ViewModels.Points;
using System;
using System.Net;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutputPointsPage : ContentPage
	{
		private OutputPointsPageViewModel viewModel;

		public OutputPointsPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Follows the view model's AddCookieAction, so the web page opens with the session cookie.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			// Detaching from the previous view model first means a replaced view model no longer
			// drives this page.
			if (viewModel != null)
			{
				viewModel.AddCookieAction -= AddCookie;
			}

			base.OnBindingContextChanged();

			// A binding context of any other type leaves viewModel null, so no handler is
			// attached.
			viewModel = BindingContext as OutputPointsPageViewModel;
			if (viewModel != null)
			{
				viewModel.AddCookieAction += AddCookie;
			}
		}

		private void AddCookie(OutputPointsResultDataDto data)
        {
            // Without cookie data the method returns early and the web view's source is left
            // unchanged.
            if (data == null || data.Cookie == null)
            {
                return;
            }
            var cookies = new CookieContainer();
            var uri = new Uri(data.IframeUrl, UriKind.RelativeOrAbsolute);
            var cookie =  new System.Net.Cookie()
            {
                Name = data.Cookie.Name,
                Value = data.Cookie.Value
            };
            cookies.Add(uri, cookie);
            // Cookies are assigned before Source is set.
            wabViewComponent.Cookies = cookies;

            wabViewComponent.Source = new UrlWebViewSource { Url = uri.ToString() };
        }
	}
}

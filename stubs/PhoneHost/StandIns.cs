// Stands in for the phone-side parts of the replaced libraries' platform code (Rg.Plugins.Popup,
// Xamarin.CommunityToolkit, ZXing.Net.Mobile, Acr.UserDialogs renderers): what PhoneHost reads from
// and sends to the stand-ins under stubs/.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PhoneHost
{
    static class StandIns
    {
        /// <summary>True for a Rg.Plugins.Popup page.</summary>
        public static bool IsPopup(Page page)
        {
            return page is Rg.Plugins.Popup.Pages.PopupPage;
        }

        /// <summary>The phone's back button on the top popup.</summary>
        public static void PopupBack(Page page)
        {
            if (!page.SendBackButtonPressed())
            {
                _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
        }

        /// <summary>A tap outside the top popup.</summary>
        public static void PopupBackground(Page page)
        {
            ((Rg.Plugins.Popup.Pages.PopupPage)page).SendBackgroundClick();
        }

        /// <summary>The TouchEffect command attached to an element.</summary>
        public static bool TouchCommand(Element element, out ICommand command, out object parameter)
        {
            command = null;
            parameter = null;
            if (element is BindableObject b)
            {
                command = Xamarin.CommunityToolkit.Effects.TouchEffect.GetCommand(b);
                parameter = Xamarin.CommunityToolkit.Effects.TouchEffect.GetCommandParameter(b);
            }
            return command != null;
        }

        /// <summary>Text for the stand-ins' own views (scanner, barcode image).</summary>
        public static bool Describe(Element element, out string text)
        {
            text = null;
            switch (element)
            {
                case ZXing.Net.Mobile.Forms.ZXingScannerView scanner:
                    text = $"[scanner{(scanner.IsScanning ? "" : " off")}]";
                    return true;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode:
                    text = $"[qr: {barcode.BarcodeValue}]";
                    return true;
            }
            return false;
        }

        /// <summary>The camera reads a code: fed to the first visible scanner.</summary>
        public static bool Scan(Screen s, string code)
        {
            foreach (var line in s.Lines)
            {
                if (line.Layer == s.TopLayer && line.Element is ZXing.Net.Mobile.Forms.ZXingScannerView scanner)
                {
                    scanner.RaiseScanResult(new ZXing.Result(code, null, null, ZXing.BarcodeFormat.QR_CODE));
                    return true;
                }
            }
            return false;
        }

        /// <summary>The loading indicator's title, null when hidden.</summary>
        public static string LoadingTitle()
        {
            return Acr.UserDialogs.UserDialogs.Instance.LoadingTitle;
        }

        /// <summary>Hooks toasts to the phone; returns the unhook.</summary>
        public static Action HookToasts(Action<string> shown)
        {
            Xamarin.CommunityToolkit.Extensions.ToastExtensions.ToastShown += shown;
            return () => Xamarin.CommunityToolkit.Extensions.ToastExtensions.ToastShown -= shown;
        }
    }
}

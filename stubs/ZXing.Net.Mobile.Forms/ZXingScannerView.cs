// Stand-in for ZXing.Net.Mobile.Forms (ZXing.Net.Mobile.Forms.ZXingScannerView): the camera view
// that reports scanned codes. There is no camera here: the phone host hands a decoded code to
// RaiseScanResult, which reports it like a camera read would.
using System;
using ZXing.Mobile;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>A camera preview that decodes barcodes while scanning and analyzing.</summary>
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView),
                null, defaultValueCreator: b => MobileBarcodeScanningOptions.Default);

        /// <summary>Raised with each code read while scanning and analyzing (on the caller's thread).</summary>
        public event Action<Result> OnScanResult;

        /// <summary>Whether the camera runs.</summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>Whether frames are decoded.</summary>
        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        /// <summary>The last code read.</summary>
        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        /// <summary>
        /// The camera read <paramref name="result"/>: when scanning and analyzing and the format
        /// is one of <see cref="MobileBarcodeScanningOptions.PossibleFormats"/> (or any, when that
        /// is empty), sets <see cref="Result"/> and raises <see cref="OnScanResult"/>. Answers
        /// whether the read was reported.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }
            if (!IsScanning || !IsAnalyzing)
            {
                return false;
            }
            var formats = Options?.PossibleFormats;
            if (formats != null && formats.Count > 0 && !formats.Contains(result.BarcodeFormat))
            {
                return false;
            }
            Result = result;
            OnScanResult?.Invoke(result);
            return true;
        }
    }
}

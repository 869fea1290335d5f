// Stand-in for ZXing.Net.Mobile (ZXing.Mobile.MobileBarcodeScanningOptions): what the camera
// scanner looks for.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    /// <summary>Options of a scan; <see cref="PossibleFormats"/> empty means any format.</summary>
    public class MobileBarcodeScanningOptions
    {
        /// <summary>A fresh instance with the default settings on each call.</summary>
        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();

        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

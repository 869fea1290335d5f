// Stand-in for ZXing.Net.Mobile.Forms (ZXing.Net.Mobile.Forms.ZXingBarcodeImageView): an image
// showing a barcode of a value. The encoding is done by the real ZXing.Net writer; its bit matrix
// is written out here as an uncompressed 24-bit BMP.
using System;
using System.IO;
using ZXing.Common;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>An <see cref="Image"/> whose source is the barcode of <see cref="BarcodeValue"/>.</summary>
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView),
                BarcodeFormat.QR_CODE, propertyChanged: OnBarcodeChanged);

        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView),
                null, propertyChanged: OnBarcodeChanged);

        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
                null, propertyChanged: OnBarcodeChanged, defaultValueCreator: b => new EncodingOptions { Width = 300, Height = 300 });

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        /// <summary>The encoded text.</summary>
        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        static void OnBarcodeChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((ZXingBarcodeImageView)bindable).Regenerate();

        void Regenerate()
        {
            var value = BarcodeValue;
            if (string.IsNullOrEmpty(value))
            {
                Source = null;
                return;
            }
            var options = BarcodeOptions ?? new EncodingOptions();
            var matrix = new MultiFormatWriter().encode(value, BarcodeFormat, Math.Max(0, options.Width), Math.Max(0, options.Height), options.Hints);
            var bitmap = ToBitmap(matrix);
            // The image is encoded here as BMP bytes set as the Image's Source. The
            // ZXing.Net.Mobile.Forms control instead draws the barcode through platform renderers
            // into a native image view.
            Source = ImageSource.FromStream(() => new MemoryStream(bitmap, false));
        }

        /// <summary>Black for set bits, white for the rest; rows bottom-up, padded to 4 bytes.</summary>
        static byte[] ToBitmap(BitMatrix matrix)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            int stride = (width * 3 + 3) & ~3;
            int pixelBytes = stride * height;
            const int headerSize = 14 + 40;
            var data = new byte[headerSize + pixelBytes];

            void Write16(int offset, int value) { data[offset] = (byte)value; data[offset + 1] = (byte)(value >> 8); }
            void Write32(int offset, int value) { Write16(offset, value); Write16(offset + 2, value >> 16); }

            data[0] = (byte)'B';
            data[1] = (byte)'M';
            Write32(2, data.Length);
            Write32(10, headerSize);
            Write32(14, 40);
            Write32(18, width);
            Write32(22, height);
            Write16(26, 1);
            Write16(28, 24);
            Write32(34, pixelBytes);
            Write32(38, 2835);
            Write32(42, 2835);

            for (int y = 0; y < height; y++)
            {
                int row = headerSize + (height - 1 - y) * stride;
                for (int x = 0; x < width; x++)
                {
                    byte shade = matrix[x, y] ? (byte)0 : (byte)255;
                    int p = row + x * 3;
                    data[p] = data[p + 1] = data[p + 2] = shade;
                }
            }
            return data;
        }
    }
}

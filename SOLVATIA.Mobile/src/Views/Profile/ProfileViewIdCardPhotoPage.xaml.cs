/*
 * Loads the page's XAML layout and, in a size-change handler, sets the photo view's requested
 * height to three quarters of its width.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileViewIdCardPhotoPage : ContentPage
    {
        public ProfileViewIdCardPhotoPage()
        {
            InitializeComponent();
        }

        void OnImageSizeChanged(object sender, EventArgs e)
        {
            var width = PhotoCaptured.Width;

            // For width 400: 400 - 400/4 = 300, giving a 4:3 shape.
            PhotoCaptured.HeightRequest = width - (width/4);
        }
    }
}

/*
 * Code-behind for a XAML page that shows a photo and keeps the image square by setting its
 * requested height to its current width whenever its size changes.
 */
namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    using System;
    using SOLVATIA.Mobile.Services;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoViewPage : ContentPage
    {
        #region CONSTRUCTOR

        public PhotoViewPage()
        {
            InitializeComponent();
        }

        #endregion

        #region PRIVATE METHODS

        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            double imageSize = photoImage.Width;
            // Copying the laid-out width into HeightRequest makes the image square; for example, a
            // 360-unit-wide image is requested 360 units high.
            photoImage.HeightRequest = imageSize;
           
        }
        #endregion
    }
}

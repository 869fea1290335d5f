/*
 * Code-behind for a compiled XAML page that keeps its photo image square by matching the requested
 * height to the width the image is laid out at.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoViewTaskPage : ContentPage
    {
        public PhotoViewTaskPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs after each resize, using the laid-out width; for example, a 320-wide image gets a
        /// height request of 320.
        /// </summary>
        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            double width = photoImage.Width;
            photoImage.HeightRequest = width;
        }
    }
}

/*
 * Lets the user capture or pick one INN photo, which is optimised, saved through IImageService and
 * handed back to the previous page under the ViewInnPhoto key together with the Contact. The
 * Contact must arrive through OnNavigatedTo before a command runs, since it is only forwarded.
 * Both commands funnel into MakeCameraActionAsync, guarded by the inherited IsRunning flag.
 */
using System;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Enums;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using SOLVATIA.Mobile.Extensions;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileStartInnPhotoPageViewModel : ViewModelBase
    {
        #region Private fields

        private readonly IImageService imageService;

        #endregion Private fields

        #region Properties

        public Contact Contact { get; private set; }

        #endregion Properties

        #region Commands

        public IAsyncCommand PickPhotoCommand { get; }

        public IAsyncCommand TakePhotoCommand { get; }

        #endregion Commands

        #region Constructors

        public ProfileStartInnPhotoPageViewModel(IImageService imageService) : base()
        {
            this.imageService = imageService;
            TakePhotoCommand = new AsyncCommand(() => MakeCameraActionAsync(CameraActionType.Capture));
            PickPhotoCommand = new AsyncCommand(() => MakeCameraActionAsync(CameraActionType.Pick));
        }

        #endregion Constructors

        #region INavigationAware implementation

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("Contact", out Contact contact))
            {
                // Set only when the key is present; otherwise the previous value stays, which is
                // null for a fresh instance.
                Contact = contact;
            }
        }

        #endregion INavigationAware implementation

        #region Functions

        /// <summary>
        /// The permission check runs before IsRunning is set, so a denied permission shows the
        /// settings popup and returns without a loading indicator.
        /// </summary>
        protected async Task MakeCameraActionAsync(CameraActionType cameraActionType)
        {
            // validate toast operation
            if (IsRunning)
            {
                return;
            }

            // validate permissions
            if (!await ValidateCameraPermissionsAsync())
            {
                return;
            }

            try
            {
                // start progress indicators
                IsRunning = true;
                ShowLoading();

                // set IsInForeground flag
                GlobalSettings.IsInForeground = true;

                // press take photo button
                FileResult result = null;
                switch (cameraActionType)
                {
                    case CameraActionType.Capture:
                        result = await MediaPicker.CapturePhotoAsync();
                        break;

                    case CameraActionType.Pick:
                        result = await MediaPicker.PickPhotoAsync();
                        break;

                    // Leaving here still runs the finally block.
                    default: return;
                }

                // Nothing is saved when the picker returns no file.
                if (result is null || string.IsNullOrEmpty(result.FullPath))
                {
                    return;
                }

                // optimize image
                var bytes = await imageService.OptimizeImageAsync(result.FullPath, quality: 80);

                // save photo
                var path = await imageService.SaveByteArrayAsync(bytes.ToArray());

                // go to photo view
                var p = new NavigationParameters { { "ViewInnPhoto", new NavigationParameters { { "Contact", Contact }, { "FilePath", path } } } };
                // Unlike the ID card flow no side type is sent; the nested parameters go back
                // under ViewInnPhoto for the page returned to to forward.
                await NavigationService.TryNavigateModallyBackAsync(p, useModalNavigationPage: false);
            }
            catch (Exception e)
            {
                // Errors are only logged; the finally block hides the loading indicator and clears
                // IsRunning either way.
                Logger.Report(e);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        #endregion Functions
    }
}

/*
 * Lets the user capture or pick a photo of one side of an ID card, shrinks it and stores it
 * through IImageService, then goes back to the previous page with the stored file path.
 * OnNavigatedTo must run first to receive the Contact and the side; both are only forwarded with
 * the photo. Both commands share MakeCameraActionAsync, which is guarded by the inherited
 * IsRunning flag so taps during a running action are ignored.
 */
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Enums;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using SOLVATIA.Mobile.Extensions;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileStartIdCardPhotoPageViewModel : ViewModelBase
    {
        #region Private fields

        private readonly IImageService imageService;
        /// <summary>
        /// Which side of the card this page collects; it is received through navigation and passed
        /// on unchanged with the saved photo.
        /// </summary>
        private IdCardSideType sideType;

        #endregion Private fields

        #region Properties

        public Contact Contact { get; private set; }

        public IdCardSideType SideType
        {
            get => sideType; set => SetProperty(ref sideType, value);
        }

        #endregion Properties

        #region Commands

        public IAsyncCommand PickPhotoCommand { get; }

        public IAsyncCommand TakePhotoCommand { get; }

        #endregion Commands

        #region Constructors

        public ProfileStartIdCardPhotoPageViewModel(IImageService imageService) : base()
        {
            this.imageService = imageService;
            // Both commands run the same routine; only the picker call differs.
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
                Contact = contact;
            }

            // A missing key leaves SideType at its previous value, which for a new instance is the
            // enum default.
            if (parameters.TryGetValue("IdCardSideType", out IdCardSideType idCardSideType))
            {
                SideType = idCardSideType;
            }
        }

        #endregion INavigationAware implementation

        #region Functions

        /// <summary>
        /// Permissions are checked before IsRunning is set, so a denied camera permission shows the
        /// settings popup and ends without showing the loading indicator.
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

                    // Any other action type leaves through the finally block, so the loading
                    // indicator is still hidden and IsRunning cleared.
                    default: return;
                }

                // A null result or empty path, for example when the picker is dismissed, ends the
                // action with nothing saved.
                if (result is null || string.IsNullOrEmpty(result.FullPath))
                {
                    return;
                }

                // optimize image
                var bytes = await imageService.OptimizeImageAsync(result.FullPath, quality: 80);

                // save photo
                var path = await imageService.SaveByteArrayAsync(bytes.ToArray());

                // go to photo view
                var p = new NavigationParameters { { "ViewIdCardPhoto", new NavigationParameters { { "Contact", Contact }, { "FilePath", path }, { "IdCardSideType", SideType } } } };
                // The nested parameters travel under one key; ProfileViewIdCardPhotoPageViewModel
                // unwraps ViewIdCardPhoto and opens a fresh view page with Contact, FilePath and
                // IdCardSideType.
                await NavigationService.TryNavigateModallyBackAsync(p, useModalNavigationPage: false);
            }
            catch (Exception e)
            {
                // Failures in the picker, the optimisation or the saving are logged and swallowed,
                // and the user stays on this page.
                Logger.Report(e);
            }
            finally
            {
                // end progress indicators
                HideLoading();
                IsRunning = false;
            }
        }

        #endregion Functions
    }
}

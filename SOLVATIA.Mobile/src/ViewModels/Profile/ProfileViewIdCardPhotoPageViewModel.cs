/*
 * Shows the stored photo of one ID card side and lets the user retake it, pick another or accept
 * it. OnNavigatedTo either forwards routing keys elsewhere or fills SideType, Contact and
 * ImageSource from the parameters. Accepting stores the file path in GlobalSettings and moves on:
 * after the front side it opens the start page for the back side, after the back side it opens the
 * INN number page. Retaking or picking replaces ImageSource in place rather than navigating, and
 * every action shares the inherited IsRunning flag.
 */
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Enums;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using SOLVATIA.Mobile.Extensions;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileViewIdCardPhotoPageViewModel : ViewModelBase
    {
        #region Private fields

        private readonly IImageService imageService;

        /// <summary>
        /// Only ever built here by ImageSource.FromFile, which is what lets ApplyAsync cast it to
        /// FileImageSource to read the path back.
        /// </summary>
        private ImageSource imageSource;
        private IdCardSideType sideType;

        #endregion Private fields

        #region Properties

        public Contact Contact { get; private set; }

        public ImageSource ImageSource
        {
            get => imageSource; set => SetProperty(ref imageSource, value);
        }

        public IdCardSideType SideType
        {
            get => sideType; set => SetProperty(ref sideType, value);
        }

        #endregion Properties

        #region Commands

        public IAsyncCommand PickPhotoCommand { get; }

        public IAsyncCommand ApplyCommand { get; }

        public IAsyncCommand EditPhotoCommand { get; }

        #endregion Commands

        #region Constructors

        public ProfileViewIdCardPhotoPageViewModel(IImageService imageService) : base()
        {
            this.imageService = imageService;
            PickPhotoCommand = new AsyncCommand(() => MakeCameraActionAsync(CameraActionType.Pick));
            ApplyCommand = new AsyncCommand(ApplyAsync);
            // Edit captures with the camera while Pick opens the gallery; both update the shown
            // photo in place.
            EditPhotoCommand = new AsyncCommand(() => MakeCameraActionAsync(CameraActionType.Capture));
        }

        #endregion Constructors

        #region INavigationAware implementation

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // return from full photo
            if (parameters.TryGetValue("ViewIdCardPhoto", out NavigationParameters viewParameters))
            {
                // A page above went back with ViewIdCardPhoto; a new view page is opened with the
                // inner parameters instead of updating this one, and the navigation is started
                // without being awaited.
                NavigationService.TryNavigateModallyAsync("ProfileViewIdCardPhotoPage", viewParameters, false);
                return;
            }

            // back to main profile
            if (parameters.TryGetValue("SaveProfileData", out NavigationParameters profileParameters))
            {
                var p = new NavigationParameters { { "SaveProfileData", profileParameters } };
                // Re-wrapping keeps SaveProfileData intact as it passes back down the stack one
                // page at a time.
                NavigationService.TryNavigateModallyBackAsync(p, useModalNavigationPage: false);
                return;
            }

            // set front or back
            if (parameters.TryGetValue("IdCardSideType", out IdCardSideType idCardSideType))
            {
                SideType = idCardSideType;
            }

            // set contact param
            if (parameters.TryGetValue("Contact", out Contact contact))
            {
                Contact = contact;
            }

            // set photo param
            if (parameters.TryGetValue("FilePath", out string filePath))
            {
                // A file path yields a FileImageSource; without this key ImageSource stays null
                // and ApplyAsync does nothing.
                ImageSource = ImageSource.FromFile(filePath);
            }
        }

        #endregion INavigationAware implementation

        #region Functions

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

                    default: return;
                }

                if (result is null || string.IsNullOrEmpty(result.FullPath))
                {
                    return;
                }

                // optimize image
                var bytes = await imageService.OptimizeImageAsync(result.FullPath, quality: 80);

                // save photo
                var path = await imageService.SaveByteArrayAsync(bytes.ToArray());

                // Only the displayed image changes here; GlobalSettings is updated when the user
                // applies it.
                ImageSource = ImageSource.FromFile(path);
            }
            catch (Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                // end progress indicators
                HideLoading();
                IsRunning = false;
            }
        }

        protected async Task ApplyAsync()
        {
            if (IsRunning)
            {
                return;
            }

            // start progress indicators
            IsRunning = true;

            // A null or non-file ImageSource means there is no photo to apply, so the flag is
            // released and nothing else happens.
            var imageSource = ImageSource as FileImageSource;
            if (imageSource is null)
            {
                IsRunning = false;
                return;
            }

            var p = new NavigationParameters { { "Contact", Contact } };

            // Any SideType other than Front or Back stores nothing and navigates nowhere.
            switch (SideType)
            {
                case IdCardSideType.Front:
                    GlobalSettings.PassportFrontPhotoPath = imageSource.File;
                    // The next start page collects the back side, with the same Contact.
                    p.Add("IdCardSideType", IdCardSideType.Back);
                    await NavigationService.TryNavigateModallyAsync("ProfileStartIdCardPhotoPage", p, useModalNavigationPage: false);
                    break;

                case IdCardSideType.Back:
                    GlobalSettings.PassportBackPhotoPath = imageSource.File;
                    // Both sides are stored by now, so SideType is not sent on.
                    await NavigationService.TryNavigateModallyAsync("ProfileEditInnNumberPage", p, useModalNavigationPage: false);
                    break;
            }

            // end progress indicators
            IsRunning = false;
        }

        #endregion Functions
    }
}

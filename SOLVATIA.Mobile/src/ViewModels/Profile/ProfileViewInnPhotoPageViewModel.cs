/*
 * Lets the user pick or capture a photo, runs it through the image service's optimizer, shows the
 * result, and on apply stores its file path in global settings before opening the number-edit page
 * modally with the current contact. Navigation parameters supply the contact and an initial image.
 * A returning "SaveProfileData" parameter is instead passed one modal step back. The shared
 * IsRunning flag keeps the photo and apply commands from running at the same time.
 */
using SOLVATIA.Mobile.Helpers;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Models.Enums;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using SOLVATIA.Mobile.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
	public class ProfileViewInnPhotoPageViewModel : ViewModelBase
	{
		#region -- Private helpers --

		readonly IImageService imageService;

		#endregion

		#region -- Public properties --

		ImageSource imageSource;
		public ImageSource ImageSource
		{
			get => imageSource;
			set => SetProperty(ref imageSource, value);
		}

		public Contact Contact
		{
			get;
			private set;
		}

		#endregion

		#region -- Public ICommand Properties --

		public IAsyncCommand PickPhotoCommand { get; }
		public IAsyncCommand ApplyCommand { get; }
		public IAsyncCommand EditPhotoCommand { get; }

		#endregion

		#region -- Constructor --

		public ProfileViewInnPhotoPageViewModel(
			IImageService imageService)
		{
			this.imageService = imageService;
			PickPhotoCommand = new AsyncCommand(() => MakeCameraActionAsync(CameraActionType.Pick));
			ApplyCommand = new AsyncCommand(ApplyAsync);
			EditPhotoCommand = new AsyncCommand(() => MakeCameraActionAsync(CameraActionType.Capture));
		}

		#endregion

		#region -- Overrides --

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// When a later page comes back with SaveProfileData, this page hands it one modal
			// level back without awaiting, and skips the contact and image setup.
			if (parameters.TryGetValue("SaveProfileData", out NavigationParameters innerParameters))
			{
				var param = new NavigationParameters();
				param.Add("SaveProfileData", innerParameters);
				_ = NavigationService.TryNavigateModallyBackAsync(param);
				
				return;
			}

			if (parameters.TryGetValue("Contact", out Contact contact))
			{
				Contact = contact;
			}

			if (parameters.TryGetValue("FilePath", out string filePath))
			{
				ImageSource = ImageSource.FromFile(filePath);
			}
		}

		#endregion

		#region -- Protected helpers --

		protected async Task MakeCameraActionAsync(CameraActionType cameraActionType)
		{
			// Checked before the permission prompt so that repeated taps are ignored while a
			// command is busy.
			if (IsRunning) return;

			if (!await ValidateCameraPermissionsAsync()) return;

			try
			{
				IsRunning = true;
				base.ShowLoading();

				GlobalSettings.IsInForeground = true;
				FileResult file = null;
				switch (cameraActionType)
				{
					case CameraActionType.Pick:
						file = await MediaPicker.PickPhotoAsync();
						break;
					case CameraActionType.Capture:
						file = await MediaPicker.CapturePhotoAsync();
						break;
					default:
						return;
				}
				
				// A cancelled picker gives a null file; returning here still runs the finally
				// block, so loading is hidden and IsRunning is cleared.
				if (file == null || string.IsNullOrEmpty(file.FullPath)) return;

				var pickedData = await imageService.OptimizeImageAsync(file.FullPath, 80);
				var localPath = await imageService.SaveByteArrayAsync(pickedData.ToArray());

				// The shown image points at the path returned by the save, not at the picked file.
				ImageSource = ImageSource.FromFile(localPath);
			}
			catch (Exception ex)
			{
				// Errors are only reported, so the image shown before the attempt stays.
				Logger.Report(ex);
				return;
			}
			finally
			{
				HideLoading();
				IsRunning = false;
			}
		}

		protected async Task ApplyAsync()
		{
			if (IsRunning || ImageSource == null) return;

			try
			{
				IsRunning = true;
				ShowLoading();
				
				// Only a file-backed source has a path to store; any other ImageSource ends apply
				// without navigating.
				if (!(ImageSource is FileImageSource fileSource)) return;

				GlobalSettings.InnPhotoPath = fileSource.File;

				var p = new NavigationParameters { { "Contact", Contact }, };

				await NavigationService.TryNavigateModallyAsync("ProfileEditInnNumberPage", p);
			}
			finally
			{
				HideLoading();
				IsRunning = false;
			}
		}

		#endregion
	}
}

/*
 * Collects and registers a device code for a periodic task. OnNavigatedTo stores the task,
 * CheckingTextForCorrectnessCommand checks the typed code and upper-cases it, and CompleteCommand
 * checks it again before calling ApiService.RegisterDevice and showing an error or success popup.
 * The success popup's button sends CLOSE_DIALOG, which the subscription made in OnAppearing turns
 * into modal back navigation, so the page closes only while it is visible. The intro screen flag
 * comes from IntroLaunchSettings and NextCommand clears it, while IsRunning blocks a second
 * completion from starting during the first.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using SOLVATIA.Mobile.Extensions;
using Rg.Plugins.Popup.Pages;
using Prism.Commands;
using System.Text.RegularExpressions;
using Prism.Logging;

namespace SOLVATIA.Mobile.ViewModels.Tasks
{
    public class PloomDeviceViewModel : ViewModelBase
    {
        #region -- Public properties --

		private string title;
		public string Title
		{
			get => title;
			set => SetProperty(ref title, value);
		}

		private bool isFirstLaunchPloomDevicePage;
        public bool IsFirstLaunchPloomDevicePage
        {
            get { return isFirstLaunchPloomDevicePage; }
            set { SetProperty(ref isFirstLaunchPloomDevicePage, value); }
        }

		public PeriodicTask PeriodicTask { get; set; }

		private string currentCode;
		public string CurrentCode
		{
			get => currentCode;
			set => SetProperty(ref currentCode, value); 
		}

		private bool isCorrectCode;
		public bool IsCorrectCode
		{ 
			get => isCorrectCode; 
			set => SetProperty(ref isCorrectCode, value); 
		}

		#endregion

		#region -- Commands --

        public ICommand NextCommand { get; }
        public IAsyncCommand CompleteCommand { get; }
		public IAsyncCommand CheckingTextForCorrectnessCommand { get; }

		#endregion

		#region -- Constructor --

		public PloomDeviceViewModel()
		{
			// Starts true so that no error state shows before the user has typed anything.
			IsCorrectCode = true;
			IsFirstLaunchPloomDevicePage = IntroLaunchSettings.IsFirstLaunchPloomDevicePage;

			NextCommand = new Command(() => Next());
			CompleteCommand = new AsyncCommand(CompleteAsync);
			CheckingTextForCorrectnessCommand = new AsyncCommand(CheckingTextForCorrectness);
		}

		#endregion


		#region -- Overrided methods --

		public override void OnAppearing()
		{
			base.OnAppearing();

			// The handler exists only while the page is visible, because OnDisappearing removes it
			// by message name; the success popup's button is what sends this message.
			MessagingService.Instance.Subscribe(MessageConstants.CLOSE_DIALOG, async (sender) =>
			{
				await NavigationService.TryNavigateModallyBackAsync();
			});
		}

		public override void OnDisappearing()
		{
			MessagingService.Instance.Unsubscribe(MessageConstants.CLOSE_DIALOG);

			base.OnDisappearing();
		}

		#endregion


		#region --  Private methods --

		async Task CheckingTextForCorrectness()
		{
			// Allows only ASCII letters and digits, and because of the star an empty string
			// matches. For example, "ab12" passes and becomes "AB12", while "ab-12" sets
			// IsCorrectCode to false and leaves the text as typed.
			var rgx = new Regex("^[a-zA-Z0-9]*$");

			if(!rgx.IsMatch(CurrentCode))
			{
				IsCorrectCode = false;
				return;
			}

			IsCorrectCode = true;
			// Upper-casing happens only after the check passes; assigning CurrentCode raises a
			// property change for the bound entry.
			CurrentCode = CurrentCode.ToUpper();
		}

		private void Next()
        {
            // The chained assignment writes false both to the persisted setting and to the bound
            // property, so the intro is hidden now and on later launches.
            IntroLaunchSettings.IsFirstLaunchPloomDevicePage = IsFirstLaunchPloomDevicePage = false;
        }

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// PeriodicTask is replaced only when the parameter is present; otherwise the earlier
			// value stays.
			if(parameters.TryGetValue(ParameterKey.PeriodicTask, out PeriodicTask task))
				PeriodicTask = task;
		}

		private async Task CompleteAsync()
        {
			// Later taps return at once while a completion is in progress; every exit path below
			// sets IsRunning back to false.
			if (IsRunning)
				return;
			else
				IsRunning = true;

			// The code is rejected if it is null or empty, shorter than 12 characters, or contains
			// anything but letters and digits. For example, "ABC123" fails on length and
			// "abcdef123456" passes; lower case is accepted here and is not upper-cased in this
			// method.
			if(string.IsNullOrEmpty(CurrentCode) || CurrentCode.Length < 12 || !Regex.IsMatch(CurrentCode, "^[a-zA-Z0-9]*$"))
            {
				BottomPopup popup = new BottomPopup(new PopupParameters
				{
					ImageSource = "ic_error_emoji.png",
					ContentTitle = Translation.EnteredCodeIncorrect,
					ContentMessage = Translation.UseNumbersAndLatinLetters,
					ButtonTitle = Translation.ReturnTitle,
					ButtonCommand = new DelegateCommand(()=> { PopupNavigation.Instance.PopAsync(true); })
				});

				await PopupNavigation.Instance.PushAsync(popup);

				IsRunning = false;

				return;
			}

			// Uses the Id of the task taken from the navigation parameters, and treats a null or
			// empty response as a failed registration.
			var response = await ApiService.RegisterDevice(PeriodicTask.Id, CurrentCode);

			if (string.IsNullOrEmpty(response))
			{
				BottomPopup popup = new BottomPopup(new PopupParameters
				{
					ImageSource = "ic_error_emoji.png",
					ContentTitle = Translation.OopsTitle,
					ContentMessage = Translation.SmthWentWrongMessage,
					ButtonTitle = Translation.VerifyTitle,
					ButtonCommand = new DelegateCommand(() => { PopupNavigation.Instance.PopAsync(true); })
				});

				await PopupNavigation.Instance.PushAsync(popup);

				IsRunning = false;

				return;
			}

			BottomPopup successPopup = new BottomPopup(new PopupParameters
			{
				ImageSource = "emoji_super.png",
				ContentTitle = Translation.GoodJobTitle,
				ContentMessage = $"{Translation.YourCodeHasBeenSent1Pt}{System.Environment.NewLine}{Translation.YourCodeHasBeenSent2Pt}",
				ButtonTitle = Translation.ThanksTitle,
				ButtonCommand = new DelegateCommand(() => 
				{ 
					PopupNavigation.Instance.PopAsync(true); 
					// After closing the popup, the button sends CLOSE_DIALOG, which the
					// OnAppearing handler turns into modal back navigation.
					MessagingService.Instance.SendMessage(MessageConstants.CLOSE_DIALOG);
				})
			});

			await PopupNavigation.Instance.PushAsync(successPopup);

			IsRunning = false;
		}
		#endregion
	}
}

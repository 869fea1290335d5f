/*
 * Lets the user edit a contact's InnNumber. OnNavigatedTo keeps the "Contact" navigation parameter
 * and shows its InnNumber. SendCommand validates the text, writes it onto that same contact object
 * and navigates modally back with it under "SaveProfileData"; if the check fails, it shows a popup
 * instead.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Validations;
using SOLVATIA.Mobile.Validations.Rules;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileEditInnNumberPageViewModel : ViewModelBase
    {
        private ValidatableObject<string> innNumber;

        public ValidatableObject<string> InnNumber
        {
            get => innNumber;
            set => SetProperty(ref innNumber, value);
        }

        /// <summary>
        /// Set in OnNavigatedTo and written to by SendAsync, so a contact must arrive before
        /// SendCommand runs.
        /// </summary>
        private Contact Contact { get; set; }

        public IAsyncCommand SendCommand { get; set; }

        public ProfileEditInnNumberPageViewModel()
        : base()
        {
            InnNumber = new ValidatableObject<string>();

            SendCommand = new AsyncCommand(SendAsync);

            AddValidations();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("Contact", out Contact contact))
            {
                Contact = contact;
                InnNumber.Value = Contact.InnNumber;
            }
        }

        protected async Task SendAsync()
        {
            if (IsRunning)
                return;

            // The text is saved as typed. Only the length rule ignores non-digits, so a value with
            // separators reaches the contact unchanged.
            if (!InnNumber.Validate())
            {
                await ShowCheckTinPopupAsync();
                return;
            }

            // IsRunning is set only after validation, so a failed check does not block the next
            // tap.
            IsRunning = true;

            Contact.InnNumber = InnNumber.Value;
            var navigationParams = new NavigationParameters
            {
                { "SaveProfileData", new NavigationParameters
                    {
                        { "Contact", Contact }
                    }
                }
            };

            await NavigationService.TryNavigateModallyBackAsync(navigationParams);

            IsRunning = false;
        }

        protected async Task ShowCheckTinPopupAsync()
        {
            PopupParameters parameters = new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.OopsTitle,
                ContentMessage = Translation.CheckTinMessage1Pt + System.Environment.NewLine + Translation.CheckTinMessage2Pt,
                ButtonTitle = Translation.VerifyTitle,
                ButtonCommand = new DelegateCommand(() => PopupNavigation.Instance.PopAsync())
            };

            BottomPopup popup = new BottomPopup(parameters);

            await PopupNavigation.Instance.PushAsync(popup);
        }

        protected void AddValidations()
        {
            // The first rule rejects null or empty text and has its own message, separate from the
            // length rule's.
            InnNumber.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) => !string.IsNullOrEmpty(x),
                ValidationMessage = Translation.TinNumberMustBeFilledMessage
            });

            InnNumber.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) =>
                {
                    // Every non-digit is removed before counting: "12 34-56" becomes "123456",
                    // length 6, which passes only if Constants.TinLength is 6.
                    var normalizedInn = Regex.Replace(x ?? string.Empty, @"[^0-9]", "");
                    return normalizedInn?.Length == Constants.TinLength;
                },
                ValidationMessage = Translation.NotFullTinMessage
            });
        }
    }
}

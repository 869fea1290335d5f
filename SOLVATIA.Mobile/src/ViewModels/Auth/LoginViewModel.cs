using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Interfaces.Auth;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Validations;
using SOLVATIA.Mobile.Validations.Rules;
using Prism;
using Prism.Ioc;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.ViewModels.Auth
{
    /// <summary>
    /// Sign-in with the phone number (after the +380 prefix) and the password. On success it opens
    /// the next start step: the user agreement, a new PIN or the PIN check.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        #region Variables

        private const string PhonePrefix = "+380";

        private readonly IAuthorizationService authorizationService;

        private ValidatableObject<string> username;
        private ValidatableObject<string> password;
        private bool isValid;
        private List<string> errors;

        #endregion

        #region Properties

        /// <summary>
        /// The masked phone text, e.g. "(67) 123 45 67"; only its digits are sent.
        /// </summary>
        public ValidatableObject<string> Username
        {
            get => username;
            set => SetProperty(ref username, value);
        }

        public ValidatableObject<string> Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        /// <summary>
        /// False after a failed check or sign-in; the page then colours the fields and shows the
        /// first of Errors.
        /// </summary>
        public bool IsValid
        {
            get => isValid;
            set => SetProperty(ref isValid, value);
        }

        public List<string> Errors
        {
            get => errors;
            set => SetProperty(ref errors, value);
        }

        #endregion

        #region Commands

        public IAsyncCommand LoginCommand { get; }
        public IAsyncCommand PasswordFilledCommand { get; }
        public IAsyncCommand ForgotPasswordCommand { get; }
        public IAsyncCommand CallCommand { get; }

        #endregion

        #region Constructors

        public LoginViewModel(IAuthorizationService authorizationService)
            : base()
        {
            this.authorizationService = authorizationService;

            Username = new ValidatableObject<string>();
            Password = new ValidatableObject<string>();
            IsValid = true;
            Errors = new List<string>();

            LoginCommand = new AsyncCommand(LoginAsync, allowsMultipleExecutions: false);
            PasswordFilledCommand = new AsyncCommand(LoginAsync, allowsMultipleExecutions: false);
            ForgotPasswordCommand = new AsyncCommand(ForgotPasswordAsync, allowsMultipleExecutions: false);
            CallCommand = new AsyncCommand(CallAsync, allowsMultipleExecutions: false);

            AddValidations();
        }

        #endregion

        private static string GetDigits(string value)
        {
            return Regex.Replace(value ?? string.Empty, @"[^0-9]", "");
        }

        private void AddValidations()
        {
            Username.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) => GetDigits(x).Length > 0,
                ValidationMessage = Translation.FillAllFieldsMessage
            });

            Username.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) => GetDigits(x).Length == Constants.NumberLength,
                ValidationMessage = Translation.CheckData
            });

            Password.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) => !string.IsNullOrEmpty(x),
                ValidationMessage = Translation.FillAllFieldsMessage
            });
        }

        /// <summary>
        /// Checks both fields and collects their messages, the phone's first.
        /// </summary>
        private bool Validate()
        {
            var isUsernameValid = Username.Validate();
            var isPasswordValid = Password.Validate();

            Errors = Username.Errors.Concat(Password.Errors).ToList();
            IsValid = isUsernameValid && isPasswordValid;

            return IsValid;
        }

        private async Task LoginAsync()
        {
            if (IsRunning)
            {
                return;
            }

            // Nothing is sent while a field is empty or the phone is short.
            if (!Validate())
            {
                return;
            }

            if (!ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                var user = await authorizationService.LoginAsync(PhonePrefix + GetDigits(Username.Value), Password.Value);
                if (user == null)
                {
                    Errors = new List<string> { Translation.CheckData };
                    IsValid = false;
                    return;
                }

                // The rules count as confirmed when this device stored it or the server's contact
                // says so (e.g. confirmed on an earlier install).
                if (!IntroLaunchSettings.IsParticipationRulesConfirmed)
                {
                    var contact = await ApiService.GetContactAsync(false);
                    if (contact?.IsParticipationRulesConfirmed != true)
                    {
                        await NavigationService.NavigateAsync("/NavigationPage/UserAgreementPage");
                        return;
                    }

                    IntroLaunchSettings.IsParticipationRulesConfirmed = true;
                }

                if (string.IsNullOrEmpty(user.PinCode))
                {
                    await NavigationService.NavigateAsync("/NavigationPage/NewPinCodePage");
                    return;
                }

                await NavigationService.NavigateAsync("/NavigationPage/PinCodePage");
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        /// <summary>
        /// Opens the SMS app with the recovery request; the new password comes back by SMS.
        /// </summary>
        private async Task ForgotPasswordAsync()
        {
            try
            {
                await Sms.ComposeAsync(new SmsMessage(Constants.RecoveryMessage, Constants.RecoveryPhoneNumber));
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
        }

        private Task CallAsync()
        {
            // The second action copies the number and shows a toast, so the user still gets the
            // number when calling does not happen.
            TryInvokeAction(() =>
            {
                PrismApplicationBase.Current.Container.Resolve<ICallPhoneNumberService>().CallPhoneNumber(Constants.OurPhoneNumber);
            }, () =>
            {
                Clipboard.SetTextAsync(Constants.OurPhoneNumber);

                MessagingService.Instance.SendMessage(MessageConstants.TOAST_MESSAGE, new Tuple<string, bool>(Translation.ContactPhoneCopied, true));
            });

            return Task.CompletedTask;
        }
    }
}

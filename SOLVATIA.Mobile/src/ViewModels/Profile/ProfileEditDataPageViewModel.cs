/*
 * Lets the user edit a contact's last, first and middle name, birthday and gender, each held in a
 * ValidatableObject that the view binds to. OnNavigatedTo fills these fields from a "Contact"
 * navigation parameter, and SetGenderCommand changes the gender from a string. SaveDataCommand
 * trims the names and runs Validate; on failure it shows a popup, otherwise it fetches the contact
 * from ApiService, copies the five fields onto it and navigates modally back. IsRunning blocks a
 * second save while one is running, and IsNameValid, set during Validate, chooses the popup's
 * message.
 */
using System;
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
    public class ProfileEditDataPageViewModel : ViewModelBase
    {
        private ValidatableObject<string> firstName;
        private ValidatableObject<string> lastName;
        private ValidatableObject<string> middleName;
        private ValidatableObject<DateTime?> birthday;
        private ValidatableObject<GenderType> gender;

        public ValidatableObject<string> FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }

        public ValidatableObject<string> LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        public ValidatableObject<string> MiddleName
        {
            get => middleName;
            set => SetProperty(ref middleName, value);
        }

        public ValidatableObject<DateTime?> Birthday
        {
            get => birthday;
            set => SetProperty(ref birthday, value);
        }

        public ValidatableObject<GenderType> Gender
        {
            get => gender;
            set => SetProperty(ref gender, value);
        }

        /// <summary>
        /// Reset to true at the start of every Validate and set to false only when ValidateName
        /// runs and a name fails its check.
        /// </summary>
        public bool IsNameValid { get; private set; }

        public IAsyncCommand SaveDataCommand { get; }
        public IAsyncCommand<string> SetGenderCommand { get; }

        public ProfileEditDataPageViewModel()
        : base()
        {
            LastName = new ValidatableObject<string>();
            FirstName = new ValidatableObject<string>();
            MiddleName = new ValidatableObject<string>();
            Birthday = new ValidatableObject<DateTime?>();
            Gender = new ValidatableObject<GenderType>();

            IsNameValid = true;

            SaveDataCommand = new AsyncCommand(SaveDataAsync);
            SetGenderCommand = new AsyncCommand<string>(SetGenderAsync);

            AddValidations();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without a "Contact" parameter the fields keep their values. An empty name is not
            // copied: Value stays as it was and only IsValid becomes false. A present name's
            // validity is judged on the raw contact value, not on the formatted one.
            if (parameters.TryGetValue("Contact", out Contact contact))
            {
                if (!string.IsNullOrEmpty(contact.LastName))
                {
                    LastName.Value = contact.LastName.FormatName();
                    LastName.IsValid = contact.LastName.ValidateName();
                }
                else
                    LastName.IsValid = false;

                if (!string.IsNullOrEmpty(contact.FirstName))
                {
                    FirstName.Value = contact.FirstName.FormatName();
                    FirstName.IsValid = contact.FirstName.ValidateName();
                }
                else
                    FirstName.IsValid = false;

                if (!string.IsNullOrEmpty(contact.MiddleName))
                {
                    MiddleName.Value = contact.MiddleName.FormatName();
                    MiddleName.IsValid = contact.MiddleName.ValidateName();
                }
                else
                    MiddleName.IsValid = false;

                // Null birthday and GenderType.None are copied too; their rules in AddValidations
                // reject them only at save time.
                Birthday.Value = contact.Birthday;
                Gender.Value = contact.Gender;
            }
        }

        protected async Task SaveDataAsync()
        {
            if (IsRunning)
                return;

            // Trimming first makes a name of only spaces, such as "   ", become "" so it fails the
            // non-empty rule.
            LastName.Value = LastName.Value?.Trim();
            FirstName.Value = FirstName.Value?.Trim();
            MiddleName.Value = MiddleName.Value?.Trim();

            if (!Validate())
            {
                await ShowEnterFieldsPopupAsync();
                return;
            }

            try
            {
                // IsRunning is set only after validation passes, so a save that ends at the popup
                // does not block the next tap.
                IsRunning = true;
                ShowLoading();
                // The contact is fetched again rather than kept from OnNavigatedTo, and only the
                // five edited fields are overwritten on it.
                Contact contact = await ApiService.GetContactAsync(false);
                contact.FirstName = FirstName.Value;
                contact.LastName = LastName.Value;
                contact.MiddleName = MiddleName.Value;
                contact.Birthday = Birthday.Value;
                contact.Gender = Gender.Value;

                // The contact is nested inside a "ProfileChanged" parameter set rather than passed
                // directly.
                INavigationParameters navigationParams = new NavigationParameters
            {
                { "ProfileChanged", new NavigationParameters { { "Contact", contact } } }
                };

                await NavigationService.TryNavigateModallyBackAsync(navigationParams);
            }
            catch (Exception ex)
            {
                // Failures are only logged, with no message to the user, and finally still clears
                // loading and IsRunning.
                Logger.Report(ex);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        protected Task SetGenderAsync(string gender)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings; text that
            // does not parse leaves Gender unchanged.
            if (Enum.TryParse(gender, out GenderType genderType))
                Gender.Value = genderType;

            return Task.CompletedTask;
        }

        /// <summary>
        /// All five field results are stored first, so every field is checked and marked even after
        /// one fails. ValidateName runs last and only when all five passed, because &amp;&amp;
        /// stops early. With an empty first name, IsNameValid stays true and the popup asks to fill
        /// all fields. With every field filled but a name rejected, IsNameValid becomes false and
        /// the popup asks to check the data.
        /// </summary>
        protected Boolean Validate()
        {
            IsNameValid = true;

            bool isFirstNameValid = FirstName.Validate();
            bool isLastNameValid = LastName.Validate();
            bool isMiddleNameValid = MiddleName.Validate();
            bool isBirthdayValid = Birthday.Validate();
            bool isGenderValid = Gender.Validate();

            return isFirstNameValid && isLastNameValid && isMiddleNameValid && isBirthdayValid && isGenderValid && ValidateName();
        }

        protected bool ValidateName()
        {
            bool isLastNameValid = LastName.Value.ValidateName();
            bool isFirstNameValid = FirstName.Value.ValidateName();
            bool isMiddleNameValid = MiddleName.Value.ValidateName();

            // ANDing with the current IsValid lets the name check mark a field invalid but never
            // clear a failure from its own rules.
            FirstName.IsValid = FirstName.IsValid && isFirstNameValid;
            LastName.IsValid = LastName.IsValid && isLastNameValid;
            MiddleName.IsValid = MiddleName.IsValid && isMiddleNameValid;

            IsNameValid = isLastNameValid && isFirstNameValid && isMiddleNameValid;

            return IsNameValid;
        }

        protected async Task ShowEnterFieldsPopupAsync()
        {
            // The message depends on IsNameValid as the last Validate left it, so this has to run
            // after Validate.
            PopupParameters parameters = new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.OopsTitle,
                ContentMessage = IsNameValid
                ? Translation.FillAllFieldsMessage
                : Translation.CheckData,
                ButtonTitle = Translation.GoBackTitle,
                ButtonCommand = new AsyncCommand(() => PopupNavigation.Instance.PopAsync())
            };

            BottomPopup popup = new BottomPopup(parameters);

            await PopupNavigation.Instance.PushAsync(popup);
        }

        protected void AddValidations()
        {
            FirstName.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) => !string.IsNullOrEmpty(x)
            });

            LastName.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) => !string.IsNullOrEmpty(x)
            });

            MiddleName.Validations.Add(new ConditionRule<string>
            {
                Condition = (x) => !string.IsNullOrEmpty(x)
            });

            // DateTime.MinValue is rejected along with null, so a default date does not count as a
            // birthday.
            Birthday.Validations.Add(new ConditionRule<DateTime?>
            {
                Condition = (x) => x != null && x != DateTime.MinValue
            });

            Gender.Validations.Add(new ConditionRule<GenderType>
            {
                Condition = (x) => x != GenderType.None
            });
        }
    }
}

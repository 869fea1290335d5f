/*
 * Shows a contact before saving and uploads the document photos whose local paths are held in
 * GlobalSettings. SaveAsync first makes the user confirm the data through a popup. It then uploads
 * either the Inn photo or both passport sides as private blobs named from the account username,
 * writes the returned URLs and a NotVerified status onto the contact, and sends a partial update.
 * On success it goes back with PopupParameters, which ProfilePageViewModel turns into its
 * full-page popup. Any failure shows a retry popup. IsRunning keeps the save and the profile edit
 * from running over each other.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services.Auth;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileSaveDataPageViewModel : ViewModelBase
    {
        private bool isFieldsCompleted;
        private bool isDataValid;
        private Contact contact;

        public bool IsFieldsCompleted
        {
            get { return isFieldsCompleted; }
            set { SetProperty(ref isFieldsCompleted, value); }
        }

        public bool IsDataValid
        {
            get { return isDataValid; }
            set { SetProperty(ref isDataValid, value); }
        }

        public Contact Contact
        {
            get { return contact; }
            set { SetProperty(ref contact, value); }
        }

        public IAsyncCommand SaveCommand { get; }

        public IAsyncCommand EditProfileDataCommand { get; }

        public IAsyncCommand EditInnCommand { get; }

        public ICommand ChangeIsValidCommand { get; }

        public ProfileSaveDataPageViewModel() : base()
        {
            SaveCommand = new AsyncCommand(SaveAsync);
            // The command toggles the flag instead of setting it, so each invocation flips the
            // confirmation that SaveAsync checks.
            ChangeIsValidCommand = new DelegateCommand(() =>
            {
                IsDataValid = !IsDataValid;
            });
            EditInnCommand = new AsyncCommand(EditInnAsync);
            EditProfileDataCommand = new AsyncCommand(EditProfileDataAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // IsFieldsCompleted is recomputed only when a contact arrives here, not on later
            // changes to Contact.
            if (parameters.TryGetValue(nameof(Contact), out Contact contact))
            {
                Contact = contact;
                IsFieldsCompleted = contact.IsFilled();
            }
        }

        protected async Task SaveAsync()
        {
            // A null contact means no Contact parameter was received, so there is nothing to save.
            if (IsRunning || Contact == null)
            {
                return;
            }

            // Without confirmation the save stops here. The popup's confirm button sets
            // IsDataValid and calls SaveAsync again, which then passes this check.
            if (!IsDataValid)
            {
                await ShowValidationPopupAsync();
                return;
            }

            // Connectivity is checked only after confirmation, so an offline user still sees the
            // confirmation popup first.
            if (!ValidateInternetConnection())
            {
                return;
            }

            try
            {
                // IsRunning and the loading indicator are set inside try, so finally resets them
                // on every exit, including the early returns below.
                IsRunning = true;
                ShowLoading();

                // The account supplies the username that begins every uploaded file name.
                var account = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

                // The Inn photo takes priority. When its path is set, only it is uploaded and the
                // method returns, even if both passport paths are also set.
                if (!string.IsNullOrEmpty(GlobalSettings.InnPhotoPath))
                {
                    string innPhotoUrl = string.Empty;
                    using (var fs = new FileStream(GlobalSettings.InnPhotoPath, FileMode.Open, FileAccess.Read))
                    using (var reader = new StreamReader(fs))
                    {
                        // A path ending in ".jpg" keeps ".jpg", while a path without an extension
                        // gets Constants.DefaultPhotoExtension. The name is username + InnPrefix +
                        // extension, so repeated saves by one user produce the same name.
                        string fileExtention = Path.HasExtension(GlobalSettings.InnPhotoPath) ? Path.GetExtension(GlobalSettings.InnPhotoPath) : Constants.DefaultPhotoExtension;
                        string fileName = account.Username + Constants.InnPrefix + fileExtention;
                        // The StreamReader is used only for its BaseStream. The upload is awaited
                        // inside both using blocks, so the file stays open until it finishes.
                        innPhotoUrl = await ApiService.UploadFileToBlob(new BlobFileDto
                        {
                            File = reader.BaseStream,
                            Name = fileName,
                            IsPrivate = true,
                        });
                    }

                    // An empty URL counts as a failed upload. Contact is not yet modified, and the
                    // path stays set for the next attempt.
                    if (string.IsNullOrEmpty(innPhotoUrl))
                    {
                        await ShowFailedPopupAsync();
                        return;
                    }

                    // Contact is changed in place before the update is known to succeed, so after
                    // a 0 result the object still holds the new URL and status.
                    Contact.VerificationStatus = VerificationStatusType.NotVerified;
                    Contact.InnFileUrl = innPhotoUrl;

                    // The object names the fields to send in the update; only these members of
                    // Contact are sent. The service answers 0 when the update failed.
                    var c = new { Contact.Gender, Contact.FirstName, Contact.LastName, Contact.MiddleName,
                        Contact.InnNumber, Contact.Birthday, Contact.VerificationStatus, Contact.InnFileUrl };
                    if (await ApiService.UpdateContactAsync(Contact, c) == 0)
                    {
                        await ShowFailedPopupAsync();
                        return;
                    }

                    await DataSaveSuccessAsync(isInn: true);
                    // The path is cleared only after the success navigation. If the update fails or
                    // navigation throws, the path remains and the next save uploads again.
                    GlobalSettings.InnPhotoPath = null;

                    return;
                }

                // Passport photos are sent only as a pair. If just one side's path is set, neither
                // is uploaded and the flow falls through to the validation popup.
                if (!string.IsNullOrEmpty(GlobalSettings.PassportFrontPhotoPath) && !string.IsNullOrEmpty(GlobalSettings.PassportBackPhotoPath))
                {
                    string passportFile1Url = string.Empty;
                    using (var fs = new FileStream(GlobalSettings.PassportFrontPhotoPath, FileMode.Open, FileAccess.Read))
                    using (var reader = new StreamReader(fs))
                    {
                        string fileExtention = Path.HasExtension(GlobalSettings.PassportFrontPhotoPath) ? Path.GetExtension(GlobalSettings.PassportFrontPhotoPath) : Constants.DefaultPhotoExtension;
                        string fileName = account.Username + Constants.IdCardFrontPrefix + fileExtention;
                        passportFile1Url = await ApiService.UploadFileToBlob(new BlobFileDto
                        {
                            File = reader.BaseStream,
                            Name = fileName,
                            IsPrivate = true,
                        });

                        // The front URL is written to the contact right after its upload, before
                        // the back side is tried, and is set again below once both succeed.
                        Contact.PassportFile1Url = passportFile1Url;
                    }

                    string passportFile2Url = string.Empty;
                    using (var fs = new FileStream(GlobalSettings.PassportBackPhotoPath, FileMode.Open, FileAccess.Read))
                    using (var reader = new StreamReader(fs))
                    {
                        string fileExtention = Path.HasExtension(GlobalSettings.PassportBackPhotoPath) ? Path.GetExtension(GlobalSettings.PassportBackPhotoPath) : Constants.DefaultPhotoExtension;
                        string fileName = account.Username + Constants.IdCardBackPrefix + fileExtention;
                        passportFile2Url = await ApiService.UploadFileToBlob(new BlobFileDto
                        {
                            File = reader.BaseStream,
                            Name = fileName,
                            IsPrivate = true,
                        });
                    }

                    // If either URL is empty the save stops, and both paths stay set, so the next
                    // attempt uploads both sides again.
                    if (string.IsNullOrEmpty(passportFile1Url) || string.IsNullOrEmpty(passportFile2Url))
                    {
                        await ShowFailedPopupAsync();
                        return;
                    }

                    Contact.VerificationStatus = VerificationStatusType.NotVerified;
                    Contact.PassportFile1Url = passportFile1Url;
                    Contact.PassportFile2Url = passportFile2Url;

                    // Unlike the Inn branch, this field set carries both passport URLs and leaves
                    // out InnFileUrl.
                    var c = new { Contact.Gender, Contact.FirstName, Contact.LastName, Contact.MiddleName, Contact.InnNumber,
                        Contact.Birthday, Contact.VerificationStatus, Contact.PassportFile1Url, Contact.PassportFile2Url };
                    if (await ApiService.UpdateContactAsync(Contact, c) == 0)
                    {
                        await ShowFailedPopupAsync();
                        return;
                    }

                    // With isInn false, DataSaveSuccessAsync picks the id card title and message;
                    // both passport paths are cleared only after it returns.
                    await DataSaveSuccessAsync(isInn: false);
                    GlobalSettings.PassportFrontPhotoPath = null;
                    GlobalSettings.PassportBackPhotoPath = null;

                    return;
                }

                // Reached when there is no Inn path and not both passport paths. The confirmation
                // popup shows even though IsDataValid is already true.
                await ShowValidationPopupAsync();
            }
            catch (Exception ex)
            {
                // Any exception, including a missing photo file, cancels outstanding requests and
                // shows the failure popup.
                CancelNetworkRequests();
                Logger.Report(ex);
                await ShowFailedPopupAsync();
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        protected string GetSuccessMessage(bool isInn)
        {
            // An incomplete contact gets the generic saved message. Only a filled contact gets a
            // document-specific message, chosen by isInn.
            if (!Contact.IsFilled())
            {
                return Translation.ProfileSaveSuccessMessage;
            }

            if (isInn)
            {
                return Translation.TinOnVerificationMessage;
            }

            return Translation.IdCardOnVerificationMessage;
        }

        protected async Task DataSaveSuccessAsync(bool isInn)
        {
            string content = GetSuccessMessage(isInn);

            var popupParameters = new PopupParameters
            {
                ImageSource = "ic_good_job_emoji.png",
                PageTitle = isInn ? Translation.TinTitle : Translation.IdCardTitle,
                ContentTitle = Translation.GreatTitle,
                ContentMessage = content,
                ButtonTitle = Translation.ThanksTitle,
                ButtonCommand = new AsyncCommand(async () =>
                {
                    // The leading "/" makes this an absolute Prism navigation, which rebuilds the
                    // stack as the tabbed home page with the profile tab selected.
                    string path = "/NavigationPage/TabbedHomePage?selectedTab=ProfilePage/";
                    await NavigationService.NavigateAsync(path);
                })
            };

            // The key equals nameof(PopupParameters), which ProfilePageViewModel.OnNavigatedTo
            // checks before any other key.
            var p = new NavigationParameters
            {
                { "PopupParameters", popupParameters }
            };

            await NavigationService.TryNavigateModallyBackAsync(p, useModalNavigationPage: false);
        }

        protected async Task ShowValidationPopupAsync()
        {
            // The confirm button sets IsDataValid before it closes the popup and reruns SaveAsync,
            // so the rerun skips this popup.
            var popupView = new BottomPopup(new PopupParameters
            {
                ImageSource = "emoji_question.png",
                ContentTitle = Translation.HaveQuestionTitle,
                ContentMessage = $"{Translation.ConfirmDataValidQuestion1Pt}{Environment.NewLine}" +
                $"{Translation.ConfirmDataValidQuestion2Pt}",
                ButtonTitle = Translation.ConfirmTitle,
                ButtonCommand = new DelegateCommand(async () =>
                    {
                        IsDataValid = true;
                        await PopupNavigation.Instance.PopAsync();
                        await SaveAsync();
                    }),
            });
            await PopupNavigation.Instance.PushAsync(popupView);
        }

        /// <summary>
        /// Reads IsRunning without setting it, so it returns early while a save or profile edit is
        /// in progress.
        /// </summary>
        protected async Task EditInnAsync()
        {
            if (IsRunning)
            {
                return;
            }

            var parameters = new NavigationParameters
            {
                { nameof(Contact), Contact }
            };

            await NavigationService.TryNavigateModallyAsync("ProfileSelectDocumentPage", parameters, useModalNavigationPage: false);
        }

        protected async Task EditProfileDataAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            var parameters = new NavigationParameters
            {
                { nameof(Contact), Contact }
            };

            await NavigationService.TryNavigateModallyAsync("ProfileEditPage", parameters, useModalNavigationPage: false);
            IsRunning = false;
        }

        private async Task ShowFailedPopupAsync()
        {
            // One command serves as both the retry button and the close action. It only dismisses
            // the popup, so the user retries by saving again.
            var tryAgainCommand = new DelegateCommand(async () =>
            {
                await PopupNavigation.Instance.PopAsync();
            });

            var popupView = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.OopsTitle,
                ContentMessage = Translation.ErrorSendPhotoMessage,
                ButtonTitle = Translation.TryAgainTitile,
                ButtonCommand = tryAgainCommand,
                CloseCommand = tryAgainCommand,
            });
            await PopupNavigation.Instance.PushAsync(popupView);
        }
    }
}

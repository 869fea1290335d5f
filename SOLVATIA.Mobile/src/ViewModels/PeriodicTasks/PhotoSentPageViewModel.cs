/*
 * Fills a result screen from a TwoButtonsPopupParameters object passed in by navigation. Each
 * property setter goes through SetProperty, so bound views refresh when OnNavigatedTo copies the
 * values in. The buttons have no logic of their own here: both commands come from the caller, so
 * pressing one runs the caller's code, such as the photo list's upload retry or its navigation
 * home. OnNavigatedTo either forwards a "PhotoSent" message further down the modal stack or loads
 * the texts and commands and then decides whether the second button is visible.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using Prism.Commands;
using Prism.Navigation;
using System.Windows.Input;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    /// <summary>
    /// Generic result screen filled from TwoButtonsPopupParameters; it is reused for both the
    /// success and the error outcome.
    /// </summary>
    public class PhotoSentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Not read from the parameters; it is derived from the second command at the end of
        /// OnNavigatedTo.
        /// </summary>
        private bool isShowButton;
        private string iconSource;
        private string pageTitle;
        private string contentTitle;
        private string contentMessage;
        private string firstButtonTitle;
        private string secondButtonTitle;
        private ICommand firstButtonCommand;
        private ICommand secondButtonCommand;

        public bool IsShowButton
        {
            get => isShowButton;
            set => SetProperty(ref isShowButton, value);
        }
        public string IconSource
        {
            get => iconSource;
            set => SetProperty(ref iconSource, value);
        }
        public string PageTitle
        {
            get => pageTitle;
            set => SetProperty(ref pageTitle, value);
        }
        public string ContentTitle
        {
            get => contentTitle;
            set => SetProperty(ref contentTitle, value);
        }
        public string ContentMessage
        {
            get => contentMessage;
            set => SetProperty(ref contentMessage, value);
        }
        public string FirstButtonTitle
        {
            get => firstButtonTitle;
            set => SetProperty(ref firstButtonTitle, value);
        }
        public string SecondButtonTitle
        {
            get => secondButtonTitle;
            set => SetProperty(ref secondButtonTitle, value);
        }
        public ICommand FirstButtonCommand
        {
            get => firstButtonCommand;
            set => SetProperty(ref firstButtonCommand, value);
        }
        public ICommand SecondButtonCommand
        {
            get => secondButtonCommand;
            set => SetProperty(ref secondButtonCommand, value);
        }

        public PhotoSentPageViewModel() : base()
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A failure page left under a retry that succeeded closes too, handing "PhotoSent"
            // down the modal photo stack.
            if (parameters.ContainsKey("PhotoSent"))
            {
                // Fire-and-forget because this navigation callback is synchronous; return skips
                // filling a page that is closing.
                _ = NavigationService.TryNavigateModallyBackAsync(parameters, false);
                return;
            }

            // Without this key the properties keep whatever an earlier navigation set on this
            // instance, and visibility is still recomputed below from that state.
            if (parameters.TryGetValue("TwoButtonsPopupParameters", out TwoButtonsPopupParameters twoButtonsPopupParams))
            {
                PageTitle = twoButtonsPopupParams.PageTitle;
                IconSource = twoButtonsPopupParams.ImageSource;
                ContentTitle = twoButtonsPopupParams.ContentTitle;
                ContentMessage = twoButtonsPopupParams.ContentMessage;
                FirstButtonTitle = twoButtonsPopupParams.MainButtonTitle;
                FirstButtonCommand = twoButtonsPopupParams.MainButtonCommand;
                // The secondary title and command are copied even when null, so an earlier error
                // fill is cleared when the success fill arrives.
                SecondButtonTitle = twoButtonsPopupParams.SecondaryButtonTitle;
                SecondButtonCommand = twoButtonsPopupParams.SecondaryButtonCommand;
            }

            // The second button shows only when a secondary command was given; the success case
            // leaves it out.
            IsShowButton = SecondButtonCommand != null;
        }
    }
}

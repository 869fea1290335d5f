/*
 * Keeps the icon, titles, message and button command of a full-page popup as bindable properties
 * and fills them on each navigation to the page. OnNavigatedTo takes a PopupParameters model from
 * the navigation parameters, copies its texts into the properties, and then picks the command for
 * the single button: either the one supplied or a default that goes back.
 */
using SOLVATIA.Mobile.Models;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Popups
{
    /// <summary>
    /// Backs a full-page popup whose texts and button action come from a PopupParameters navigation
    /// value.
    /// </summary>
    public class FullPagePopupViewModel : ViewModelBase
    {
        #region --Private Fields--

        private string iconSource;

        private string pageTitle;

        private string contentTitle;

        private string contentMessage;

        private string buttonTitle;

        private ICommand buttonCommand;

        #endregion

        #region --Public Properties--

        public string IconSource
        {
            get { return iconSource; }
            set { SetProperty(ref iconSource, value); }
        }
        public string PageTitle
        {
            get { return pageTitle; }
            set { SetProperty(ref pageTitle, value); }
        }

        public string ContentTitle
        {
            get { return contentTitle; }
            set { SetProperty(ref contentTitle, value); }
        }

        public string ContentMessage
        {
            get { return contentMessage; }
            set { SetProperty(ref contentMessage, value); }
        }

        public string ButtonTitle
        {
            get { return buttonTitle; }
            set { SetProperty(ref buttonTitle, value); }
        }

        public ICommand ButtonCommand { get => buttonCommand; set => SetProperty(ref buttonCommand, value); }

        #endregion

        #region --Constructors--

        public FullPagePopupViewModel()
        {

        }

        #endregion

        #region --Overrides--

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The model must be stored under the key "PopupParameters", the type's own name,
            // because a value under any other key is not read.
            var parametersModel = parameters.GetValue<PopupParameters>(nameof(PopupParameters));
            // When no parameters model is passed, every text and the button command keep their
            // previous values.
            if (parametersModel == null) return;

            PageTitle = parametersModel.PageTitle;
            // The model's ImageSource feeds IconSource, so the icon has a different name on each
            // side.
            IconSource = parametersModel.ImageSource;
            ContentTitle = parametersModel.ContentTitle;
            ContentMessage = parametersModel.ContentMessage;
            ButtonTitle = parametersModel.ButtonTitle;

            // When no button command is given, the button closes the modal and passes the same
            // parameters back.
            if (parametersModel.ButtonCommand == null)
            {
                // The default command goes back modally, so the popup is expected to have been
                // opened as a modal page. The full incoming parameters reach the previous page,
                // not only the model.
                ButtonCommand = new AsyncCommand(() => NavigationService.GoBackAsync(parameters, useModalNavigation: true));
                return;
            }

            // A supplied command replaces any earlier one, including a default set on a previous
            // navigation.
            ButtonCommand = parametersModel.ButtonCommand;
        }

        #endregion
    }
}

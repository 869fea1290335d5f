/*
 * Settings for a two-button popup: texts, image, titles and commands for the main and secondary
 * buttons, and two close commands.
 */
using System.Windows.Input;

namespace SOLVATIA.Mobile.Models
{
    public class TwoButtonsPopupParameters
    {
        #region -- Public properties --

        public string PageTitle { get; set; }

        public string ImageSource { get; set; }

        public string ContentTitle { get; set; }

        public string ContentMessage { get; set; }

        public string MainButtonTitle { get; set; }

        public string SecondaryButtonTitle { get; set; }

        public ICommand MainButtonCommand { get; set; }

        public ICommand SecondaryButtonCommand { get; set; }

        /// <summary>
        /// No constructor sets defaults, so every member starts null until it is assigned.
        /// </summary>
        public ICommand CloseCommand { get; set; }
        public ICommand OnCloseCommand { get; set; }
        #endregion
    }
}

/*
 * Settings bag for a one-button popup: page and content texts, image, button title and command,
 * close command and a background-click flag.
 */
#region -- Using --

using System.Windows.Input;
#endregion

namespace SOLVATIA.Mobile.Models
{
    public class PopupParameters
    {
        #region -- Public properties --

        public string PageTitle { get; set; }

        public string ImageSource { get; set; }

        public string ContentTitle { get; set; }
        
        public string ContentMessage { get; set; }

        public string ButtonTitle { get; set; }

        public bool CloseWhenBackgroundIsClicked { get; set; }

        public ICommand ButtonCommand { get; set; }

        public ICommand CloseCommand { get; set; }
        #endregion


        #region -- Constructors --
        /// <summary>
        /// Only CloseWhenBackgroundIsClicked gets a default, true, so background clicks close the
        /// popup unless a caller sets it false.
        /// </summary>
        public PopupParameters()
        {
            CloseWhenBackgroundIsClicked = true;
        }
        #endregion
    }
}

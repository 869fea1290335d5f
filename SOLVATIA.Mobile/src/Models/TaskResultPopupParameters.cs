/*
 * Image, title and whole contact and POS point counts for a task result popup.
 */
#region -- Using --
#endregion

namespace SOLVATIA.Mobile.Models
{
    public class TaskResultPopupParameters
    {
        #region -- Public properties --
        public string ImageSource { get; set; }

        public string Title { get; set; }

        public int ContactPoints { get; set; }

        public int PosPoints { get; set; }
        #endregion
    }
}

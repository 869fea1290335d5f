/*
 * Menu entry that pairs a title and an image source with an ICommand to run.
 */
using System.Windows.Input;

namespace SOLVATIA.Mobile.Models
{
    public class MenuItem
    {
        #region -- Public properties --

        public string Title { get; set; }

        public string ImageSource { get; set; }

        public ICommand Command { get; set; }

        #endregion
    }
}

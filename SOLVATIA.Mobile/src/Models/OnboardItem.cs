/*
 * Holds a heading, a caption and an image string for one onboarding item.
 */
namespace SOLVATIA.Mobile.Models
{
    public class OnboardItem
    {
        #region -- Public properties --

        public string Heading { get; set; }

        public string Caption { get; set; }

        public string Image { get; set; }

        #endregion
    }
}

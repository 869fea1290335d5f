using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Tables;

namespace SOLVATIA.Mobile.Extensions
{
    public static class ContactExtensions
    {
        /// <summary>
        /// True when the personal data of the profile is complete: last, first and middle name,
        /// birthday and gender. Documents are not part of it: the profile's save page enables
        /// saving on this result and uploads the document photos only then.
        /// </summary>
        public static bool IsFilled(this Contact contact)
        {
            return !string.IsNullOrWhiteSpace(contact.LastName)
                && !string.IsNullOrWhiteSpace(contact.FirstName)
                && !string.IsNullOrWhiteSpace(contact.MiddleName)
                && contact.Birthday != null
                && contact.Gender != GenderType.None;
        }
    }
}

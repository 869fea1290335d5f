using System.Text.RegularExpressions;

namespace SOLVATIA.Mobile.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cyrillic (Ukrainian and Russian) or Latin letters, in parts joined by one apostrophe or
        /// hyphen, for example "Ivan", "Mar'yana" or "Petrenko-Kovalenko".
        /// </summary>
        private static readonly Regex NamePattern = new Regex(@"^[a-zA-Zа-яА-ЯёЁіІїЇєЄґҐ]+(['’ʼ-][a-zA-Zа-яА-ЯёЁіІїЇєЄґҐ]+)*$");

        /// <summary>
        /// Trims the name and makes its first letter upper case.
        /// </summary>
        public static string FormatName(this string name)
        {
            var trimmed = name?.Trim();
            if (string.IsNullOrEmpty(trimmed))
            {
                return trimmed;
            }

            return char.ToUpperInvariant(trimmed[0]) + trimmed.Substring(1);
        }

        /// <summary>
        /// True when the name is not empty and holds only letters, apostrophes and hyphens (see
        /// NamePattern).
        /// </summary>
        public static bool ValidateName(this string name)
        {
            return !string.IsNullOrEmpty(name) && NamePattern.IsMatch(name);
        }
    }
}

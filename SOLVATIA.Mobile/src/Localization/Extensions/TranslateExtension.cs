using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Localization.Extensions
{
    /// <summary>
    /// XAML markup extension that looks up Text as a key in Translation. A key with no entry is
    /// shown as the key itself.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        /// <summary>
        /// The service provider is not used, so code can call this with null.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Translation.ResourceManager.GetString(Text, LocalizationResourceManager.Instance.CurrentCulture) ?? Text;
        }
    }
}

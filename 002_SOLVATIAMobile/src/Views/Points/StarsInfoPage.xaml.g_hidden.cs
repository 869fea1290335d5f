namespace SOLVATIA.Mobile.Views.Points
{
    using global::System;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Points\\StarsInfoPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class StarsInfoPage : global::Xamarin.Forms.ContentPage {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ContentPage starsPage;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.CollectionView collectionView;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.CollectionView monthlyCollectionView;
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(StarsInfoPage));
            // Each lookup returns null if the XAML has no element with that name.
            this.starsPage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "starsPage");
            this.collectionView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>(this, "collectionView");
            this.monthlyCollectionView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>(this, "monthlyCollectionView");
        }
        
        private global::Xamarin.Forms.DataTemplate CreateDateHeaderTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                var label = new global::Xamarin.Forms.Label {
                    Padding = new global::Xamarin.Forms.Thickness(10d, 5d),
                    FontAttributes = global::Xamarin.Forms.FontAttributes.Bold,
                    FontSize = 20d
                };
                // The header shows CreatedAt formatted by the converter with "d MMMM", so a date
                // such as the fifth of March shows as day then month name, with no year.
                label.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding(
                    "CreatedAt",
                    converter: (global::Xamarin.Forms.IValueConverter)this.FindStaticResource("PointsHistoryDateTimeConverter"),
                    converterParameter: "d MMMM"));
                // The colour is read from resources each time the template creates a label; if the
                // resource is not a Color, the cast throws.
                label.TextColor = (global::Xamarin.Forms.Color)this.FindStaticResource("BlackColor");
                return label;
            });
        }
        
        /// <summary>
        /// Looks the key up in the page's own resources first, then in the application's, so a
        /// page-level entry overrides an app-wide one with the same key.
        /// </summary>
        private object FindStaticResource(string key) {
            object value;
            if (this.Resources != null && this.Resources.TryGetValue(key, out value)) {
                return value;
            }
            if (global::Xamarin.Forms.Application.Current != null && global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // A missing key throws rather than returning null, so a misspelt resource name fails
            // when the template is built instead of showing a blank or default value.
            throw new global::System.Collections.Generic.KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}

namespace SOLVATIA.Mobile.Views.Profile
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ProfileIntroPage : global::Xamarin.Forms.ContentPage
	{
		
		public ProfileIntroPage()
		{
			// Builds the XAML layout; Prism autowires the bound view model.
			this.InitializeComponent();
		}
	}
}

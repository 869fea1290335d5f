namespace SOLVATIA.Mobile.Views.Profile
{
    /// <summary>
    /// Same form as ProfileEditPage, whose constructor builds it. Autowiring looks up the view
    /// model by this page's own type, so it binds ProfileEditDataPageViewModel.
    /// </summary>
    public partial class ProfileEditDataPage : ProfileEditPage
    {
        public ProfileEditDataPage() : base()
        {
        }
    }
}

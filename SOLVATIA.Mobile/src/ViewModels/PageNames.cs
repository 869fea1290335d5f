namespace SOLVATIA.Mobile.ViewModels
{
    /// <summary>
    /// Names of the pages as registered for navigation.
    /// </summary>
    public static class PageNames
    {
        public const string TabbedHomePage = "TabbedHomePage";
        public const string NewsPage = "NewsPage";
        public const string NewsItemPage = "NewsItemPage";
        public const string HoroscopePage = "HoroscopePage";
        public const string CalendarPage = "CalendarPage";
        public const string ChangePinCodePage = "ChangePinCodePage";
    }
}

using SOLVATIA.Common.Enums;

namespace SOLVATIA.Mobile.Extensions
{
    public static class NotificationEventTypeExtensions
    {
        /// <summary>
        /// The part of the navigation URI that follows "/NavigationPage/TabbedHomePage" for this
        /// event: the tab to select, and for a survey the page to open over it. Empty for links
        /// and unknown events, so the home tabs open as they are.
        /// </summary>
        public static string GetPageUri(this NotificationEventType eventType)
        {
            switch (eventType)
            {
                case NotificationEventType.TaskStart:
                case NotificationEventType.TaskEnd:
                    return "?selectedTab=TasksPage";
                case NotificationEventType.TaskVerified:
                case NotificationEventType.TaskNotVerified:
                    return "?selectedTab=ReceivedPointsPage";
                case NotificationEventType.SurveyStart:
                    return "?selectedTab=TasksPage/SurveyIntroPage";
                case NotificationEventType.ITNsuccessfulverification:
                case NotificationEventType.ITNunsuccessfulverification:
                    return "?selectedTab=ProfilePage";
                default:
                    return string.Empty;
            }
        }
    }
}

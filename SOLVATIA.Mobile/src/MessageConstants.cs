/*
 * Defines string keys for app messages. Every value spells its own constant name, so senders and
 * receivers agree on a key by exact text.
 */
namespace SOLVATIA.Mobile
{
    public static class MessageConstants
    {
        public const string AUTHORIZATION_SUCCESS = "AUTHORIZATION_SUCCESS";
        public const string LOGOUT_SUCCESS = "LOGOUT_SUCCESS";
        public const string SCANNING_RETRY = "SCANNING_RETRY";
        public const string SHOW_KEYBOARD = "SHOW_KEYBOARD";
        public const string INTERNET_VALIDATION_FAILED = "INTERNET_VALIDATION_FAILED";
        public const string TASK_REPORT_EMPTY = "TASK_REPORT_EMPTY";
        public const string TOAST_MESSAGE = "TOAST_MESSAGE";
        public const string OOSCHECK_ISALLAVAILABLE_CHANGED = "OOSCHECK_ISALLAVAILABLE_CHANGED";
        public const string PUSH_EVENT_RECEIVED = "PUSH_EVENT_RECEIVED";
        /// <summary>
        /// These two are static readonly, not const. Callers read them at run time, and they cannot
        /// appear where a constant is required, such as a switch case label.
        /// </summary>
        public static readonly string CLOSE_DIALOG = "CLOSE_DIALOG";
        public static readonly string PUSH_NOTIFICATION_RESULT = "PUSH_NOTIFICATION_RESULT";

        public const string UpdateWebView = "UpdateWebView";
    }
}

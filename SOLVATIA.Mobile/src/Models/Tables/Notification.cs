/*
 * Notification row for a contact: title, message, read state, an optional button with its name and
 * redirect link, event and notification types, and an optional scheduled time.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;
using SQLite;
using System;

namespace SOLVATIA.Mobile.Models.Tables
{
    #region -- Using --
    #endregion

    public class Notification : BaseModel
    {
        #region -- Public properties --

        public string Title { get; set; }

        public string Message { get; set; }

        public string ContactId { get; set; }

        public bool IsRead { get; set; }

        public string ButtonName { get; set; }

        /// <summary>
        /// IsButtonVisible is nullable, so null stays apart from an explicit false.
        /// </summary>
        public bool? IsButtonVisible { get; set; }

        public string RedirectLink { get; set; }

        public NotificationEventType EventType { get; set; }

        public NotificationType NotificationType { get; set; }

        public DateTime? ScheduledTime { get; set; }

        #endregion
    }
}

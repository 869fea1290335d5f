/*
 * Push-notification registration details: ETag, id, handle, tags, expiry time and push variables.
 * Tags and PushVariables have no initializer, so they stay null until set.
 */
using System;
using System.Collections.Generic;

namespace SOLVATIA.Common.Dto
{
    public class NotificationRegistrationDescriptionDto
    {
        public string ETag { get; set; }

        public string RegistrationId { get; set; }

        public string Handle { get; set; }

        public ICollection<string> Tags { get; set; }

        public DateTime? ExpirationTime { get; set; }

        public IDictionary<string, string> PushVariables { get; set; }
    }
}

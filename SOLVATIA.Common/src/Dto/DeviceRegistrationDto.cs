/*
 * Device token, platform and tags for registering a device.
 */
using System.Collections.Generic;

namespace SOLVATIA.Common.Dto
{
    public class DeviceRegistrationDto
    {
        public string Platform { get; set; }

        public string DeviceToken { get; set; }

        public ICollection<string> Tags { get; set; }

        /// <summary>
        /// Tags starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public DeviceRegistrationDto()
        {
            Tags = new List<string>();
        }
    }
}

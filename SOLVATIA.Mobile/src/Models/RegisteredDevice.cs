/*
 * Device record that ties a serial number to a task report and a contact, with a status code,
 * version and timestamps.
 */
using SOLVATIA.Common.Enums;
using System;

namespace SOLVATIA.Mobile.Models
{
    public class RegisteredDevice
    {
        #region -- Public properties --

        public string Id { get; set; }

        public string TaskReportId { get; set; }

        public string ContactId { get; set; }

        public string SerialNumber { get; set; }

        public DeviceStatusCodeType DeviceStatusCode { get; set; }

        public string Version { get; set; }

        public DateTimeOffset? CreatedAt { get; set; }

        public DateTimeOffset? UpdatedAt { get; set; }

        /// <summary>
        /// Deleted defaults to false; a device can stay in the data with this flag set.
        /// </summary>
        public bool Deleted { get; set; }
        #endregion
    }
}

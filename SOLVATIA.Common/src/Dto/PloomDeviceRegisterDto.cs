/*
 * Device code registration for a periodic task, mapped to the camelCase JSON names
 * "periodicTaskId" and "deviceCode".
 */
using Newtonsoft.Json;

namespace SOLVATIA.Common.Dto
{
    public class PloomDeviceRegisterDto
    {
        [JsonProperty(PropertyName = "periodicTaskId")]
        public string PeriodicTaskId { get; set; }

        [JsonProperty(PropertyName = "deviceCode")]
        public string DeviceCode { get; set; }
    }
}

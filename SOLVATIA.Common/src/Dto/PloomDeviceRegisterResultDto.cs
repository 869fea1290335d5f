using Newtonsoft.Json;

namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Task report id, read from the JSON "taskReportId" field.
    /// </summary>
    public class PloomDeviceRegisterResultDto
    {
        [JsonProperty(PropertyName = "taskReportId")]
        public string TaskReportId { get; set; }
    }
}

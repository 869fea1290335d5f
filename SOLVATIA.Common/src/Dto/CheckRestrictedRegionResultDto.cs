/*
 * Result of a region check, read from the JSON "accessAllowed" field.
 */
using Newtonsoft.Json;

namespace SOLVATIA.Common.Dto
{
    public class CheckRestrictedRegionResultDto
    {
        [JsonProperty("accessAllowed")]
        public bool AccessAllowed { get; set; }
    }
}

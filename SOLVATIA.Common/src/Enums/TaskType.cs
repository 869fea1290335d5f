/*
 * Task kinds, serialized by name. Values run consecutively from 108550000, so a new member needs a
 * value not already in use.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum TaskType
    {
        None = 0,
        Photo = 108550000,
        Scanning = 108550001,
        PlannedScanning = 108550002,
        OOSCheck = 108550003,
        PloomSite = 108550004,
        PloomDevice = 108550005,
        PloomSiteEcom = 108550006,
        PloomPhoneSite = 108550007,
        PloomPhoneSiteDevice = 108550008
    }
}

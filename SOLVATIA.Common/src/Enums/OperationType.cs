/*
 * Accrual or write-off, serialized by name, with None as 0.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum OperationType
    {
        None = 0,
        Accrual = 1,
        WriteOff = 2
    }
}

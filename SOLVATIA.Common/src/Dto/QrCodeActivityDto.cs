using System.Collections.Generic;

namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Periodic task id with the scanned QR code strings.
    /// </summary>
    public class QrCodeActivityDto 
    {
        public string PeriodicTaskId { get; set; }

        public ICollection<string> QrCodeItems { get; set; }
    }
}

using System.Collections.Generic;

namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Periodic task id with the URLs of its uploaded photos.
    /// </summary>
    public class PhotoActivityDto
    {
        public string PeriodicTaskId { get; set; }

        public ICollection<string> PhotoUrlItems { get; set; }
    }
}

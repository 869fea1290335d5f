/*
 * Out-of-stock check for a periodic task, listing the SKU availability items.
 */
using System.Collections.Generic;

namespace SOLVATIA.Common.Dto
{
    public class OOSCheckActivityDto
    {
        public string PeriodicTaskId { get; set; }

        public ICollection<OOSCheckActivityBrandItemDto> BrandList { get; set; }
    }
}

/*
 * Availability of one SKU; null means availability was not reported.
 */
namespace SOLVATIA.Common.Dto
{
    public class OOSCheckActivityBrandItemDto
    {
        public string SkuId { get; set; }

        public bool? IsAvailable { get; set; }
    }
}

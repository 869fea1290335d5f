/*
 * Latitude and longitude of a point whose region is checked.
 */
namespace SOLVATIA.Common.Dto
{
    public class CheckRestrictedRegionDto
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}

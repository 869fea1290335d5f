/*
 * Centre point and radius for a nearest point-of-sale query.
 */
namespace SOLVATIA.Common.Dto
{
    public class NearestPosDto
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Radius { get; set; }
    }
}

using System;

namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Point of sale as returned by the backend, with its address and coordinates. Also kept as
    /// JSON in the app's settings as the selected point of sale.
    /// </summary>
    public class PosDto
    {
        public string Id { get; set; }

        public DateTimeOffset? CreatedAt { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Street { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}

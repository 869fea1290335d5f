namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Iframe URL, contact id, JWT and cookie returned for a points request.
    /// </summary>
    public class OutputPointsResultDataDto
    {
        public string IframeUrl { get; set; }

        public string ContactId { get; set; }
        
        public string JwtToken { get; set; }

        public Cookie Cookie { get; set; }
    }
}

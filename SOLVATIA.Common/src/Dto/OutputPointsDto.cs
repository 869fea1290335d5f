namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Contact id and a website flag for a points request.
    /// </summary>
    public class OutputPointsDto
    {
        public string ContactId { get; set; }

        public bool WebSite { get; set; }
    }
}

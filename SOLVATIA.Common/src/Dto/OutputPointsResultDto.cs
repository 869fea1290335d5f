namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Status, messages and data wrapper for a points response.
    /// </summary>
    public class OutputPointsResultDto
    {
        public int Status { get; set; }

        public string Messages { get; set; }

        public OutputPointsResultDataDto Data { get; set; }
    }
}

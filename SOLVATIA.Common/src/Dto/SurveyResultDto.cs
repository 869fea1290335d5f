namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Status, messages and data wrapper for a survey response.
    /// </summary>
    public class SurveyResultDto
    {
        public int Status { get; set; }

        public string Messages { get; set; }

        public SurveyResultDataDto Data { get; set; }
    }
}

namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Contact id for a survey request.
    /// </summary>
    public class SurveyDto
    {
        public string ContactId { get; set; }
    }
}

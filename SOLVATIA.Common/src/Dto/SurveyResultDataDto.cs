namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Iframe URL and cookie for opening a survey.
    /// </summary>
    public class SurveyResultDataDto
    {
        public string IframeUrl { get; set; }

        public Cookie Cookie { get; set; }
    }
}

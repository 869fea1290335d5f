namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Id of the task report, also inherited by PhotoActivityResultDto.
    /// </summary>
    public class QrCodeActivityResultDto
    {
        public string TaskReportId { get; set; }
    }
}

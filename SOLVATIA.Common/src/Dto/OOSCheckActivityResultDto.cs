namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Id of the task report created by an out-of-stock check.
    /// </summary>
    public class OOSCheckActivityResultDto
    {
        public string TaskReportId { get; set; }
    }
}

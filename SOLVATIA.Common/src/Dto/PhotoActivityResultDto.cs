namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Adds nothing and inherits TaskReportId from QrCodeActivityResultDto.
    /// </summary>
    public class PhotoActivityResultDto : QrCodeActivityResultDto
    {
    }
}

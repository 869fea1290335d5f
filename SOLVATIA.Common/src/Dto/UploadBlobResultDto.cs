namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// URL of an uploaded blob file.
    /// </summary>
    public class UploadBlobResultDto
    {
        public string FileUrl { get; set; }
    }
}

using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Services
{
    /// <summary>
    /// Field-service endpoints: nearest points of sale, activity reports, file upload, web view
    /// links, push registration and the region check. Kept in the Services namespace, next to its
    /// implementation ApiService.
    /// </summary>
    public interface IApiService
    {
        Task<ICollection<PosDto>> FindNearestPosItemsAsync(double latitude, double longitude, double radius);

        Task<ICollection<ContactResultDto>> GetPosContactItemsAsync(string posId);

        Task<QrCodeActivityResultDto> CreateQrCodeReportAsync(string periodicTaskId, ICollection<string> qrCodeItems);

        Task<OOSCheckActivityResultDto> CreateOOSCheckReportAsync(string periodicTaskId, ICollection<BrandItem> collection);

        Task<string> CreatePhotoReportAsync(string periodicTaskId, ICollection<string> photoUrlItems);

        Task<UploadBlobResultDto> UploadFileToBlob(BlobFileDto blobFile);

        Task<OutputPointsResultDto> GetOutputPointsResultAsync(OutputPointsDto outputPointsDto);

        Task<SurveyResultDto> GetSurveyResultAsync(SurveyDto surveyDto);

        Task<NotificationRegistrationDescriptionDto> RegisterNotificationHubAsync(string platfrom, params string[] tags);

        Task UnregisterNotificationHubAsync();

        Task<CheckRestrictedRegionResultDto> CheckRestrictedRegionAsync(CheckRestrictedRegionDto checkRestrictedRegion);
    }
}

/*
 * Declares what screens ask of the data layer, in simpler shapes than the two backend interfaces.
 * Cached reads take a forceRefresh flag that defaults to false, and updates pass the whole entity
 * plus a delta object and get back an int. Several methods match IODataService or IApiService by
 * name but differ in their results or arguments, so an implementation has to adapt between them.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using System.Collections.Generic;
using System.Threading.Tasks;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.Interfaces
{
    /// <summary>
    /// The app's data service: reads through the local SQLite cache where a table exists, and
    /// otherwise calls the backend through IApiService and IODataService.
    /// </summary>
    public interface IJTIApiService
    {
        /// <summary>
        /// Neither IODataService nor IApiService declares an onboarding call.
        /// </summary>
        Task<ICollection<OnboardItem>> GetOnboardItems();

        /// <summary>
        /// Returns one Setting, where IODataService returns a collection of them.
        /// </summary>
        Task<Setting> GetSettingAsync(bool forceRefresh = false);

        Task<ICollection<TaskType>> GetTaskTypeItemsAsync(bool forceRefresh = false);

        Task<ICollection<Brand>> GetBrandItemsAsync(bool forceRefresh = false);

        Task<ICollection<Notification>> GetNotificationItemsAsync(bool forceRefresh = false);

        Task<int> UpdateNotificationAsync(Notification notification, object delta);

        Task<int> GetUnreadNotificationCountAsync(bool forceRefresh = false);

        Task<ICollection<PeriodicTask>> GetPeriodicTaskItemsAsync(bool forceRefresh = false);

        Task<int> UpdatePeriodicTaskAsync(PeriodicTask periodicTask, object delta);

        Task<ICollection<Point>> GetPointItemsAsync(bool forceRefresh = false);

        Task<ICollection<TaskReport>> GetTaskReportItemsAsync();

        Task<TaskReport> GetTaskReportAsync(string id);

        Task<ICollection<TaskReportFile>> GetTaskReportFileItemsAsync(string taskReportId);

        /// <summary>
        /// These three return a string or a bool, where IApiService returns result DTOs for the
        /// same calls.
        /// </summary>
        Task<string> CreateQrCodeReportAsync(string periodicTaskId, ICollection<string> qrCodeItems);

        Task<string> CreateOOSCheckReportAsync(string periodicTaskId, ICollection<BrandItem> collection);

        Task<bool> CreatePhotoReportAsync(string periodicTaskId, ICollection<string> photoUrlItems);

        Task<string> UploadFileToBlob(BlobFileDto blobFile);

        /// <summary>
        /// Returns a Contact table row, where IODataService returns a ContactResultDto.
        /// </summary>
        Task<Contact> GetContactAsync(bool forceRefresh = false);

        Task<ICollection<PosDto>> GetContactPosItemsAsync();

        Task<int> UpdateContactAsync(Contact contact, object delta);

        Task<ICollection<PosDto>> FindNearestPosItemsAsync(double latitude, double longitude, double radius);

        Task<ICollection<ContactResultDto>> GetPosContactItemsAsync(string posId);

        /// <summary>
        /// Takes no request, while IApiService's version needs an OutputPointsDto; the same holds
        /// for the survey result below.
        /// </summary>
        Task<OutputPointsResultDataDto> GetOutputPointsResultAsync();

        Task<SurveyResultDataDto> GetSurveyResultAsync();

        Task UnregisterAsync();

        Task<ICollection<Liga>> GetLigasAsync();

        Task<ICollection<StarPoint>> GetStarPointsAsync();

        Task<ICollection<NewsDto>> GetNewsAsync(NewsCategoryType categoryType);

        Task ReadNewsAsync(string id);

        Task<string> GetPloomSiteUrlAsync();

        Task<string> RegisterDevice(string periodicTaskId, string deviceCode);

        Task<ICollection<RegisteredDevice>> GetRegisteredDevices();

        /// <summary>
        /// Returns a bool, where IApiService returns a CheckRestrictedRegionResultDto.
        /// </summary>
        Task<bool> CheckRestrictedRegionAsync(CheckRestrictedRegionDto checkRestrictedRegion);
    }
}

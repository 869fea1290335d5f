/*
 * Lists what the backend's OData side can read or change. Each update names the record by id,
 * sends a delta object and returns no result, unlike IJTIApiService, which takes the entity and
 * returns an int. Reads here take no forceRefresh flag.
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
    /// Backend list, detail and update endpoints, without any local caching.
    /// </summary>
    public interface IODataService
    {
        Task<ICollection<TaskType>> GetTaskTypeItemsAsync();

        Task<ICollection<Brand>> GetBrandItemsAsync();

        /// <summary>
        /// Returns every Setting; IJTIApiService exposes just one.
        /// </summary>
        Task<ICollection<Setting>> GetSettingItemsAsync();

        Task<ICollection<Notification>> GetNotificationItemsAsync();

        Task UpdateNotificationAsync(string id, object delta);

        Task<ICollection<PeriodicTask>> GetPeriodicTaskItemsAsync();

        Task<PeriodicTask> GetPeriodicTaskAsync(string id);

        /// <summary>
        /// Fetches the plans for many periodic tasks in one call, by their ids.
        /// </summary>
        Task<ICollection<PeriodicTaskPlan>> GetPeriodicTaskPlanItemsAsync(ICollection<string> idItems);

        Task UpdatePeriodicTaskAsync(string id, object delta);

        Task<ICollection<Point>> GetPointItemsAsync();

        Task<ICollection<TaskReport>> GetTaskReportItemsAsync();

        Task<TaskReport> GetTaskReportAsync(string id);

        Task<ICollection<TaskReportFile>> GetTaskReportFileItemsAsync(string taskReportId);

        Task<ICollection<PosDto>> GetContactPosItemsAsync();

        Task<ContactResultDto> GetContactAsync();

        Task UpdateContactAsync(string id, object delta);

        Task<ICollection<Liga>> GetLigasAsync();

        /// <summary>
        /// Ligas and star points can be read whole or by id; the star point lookup by id still
        /// returns a collection.
        /// </summary>
        Task<Liga> GetLigaByIdAsync(string id);

        Task<ICollection<StarPoint>> GetStarPointsAsync();

        Task<ICollection<StarPoint>> GetStarPointByIdAsync(string id);

        Task<ICollection<NewsDto>> GetNewsAsync(NewsCategoryType categoryType);

        Task ReadNewsAsync(string newsId);

        Task<string> GetPloomSiteUrlAsync();

        /// <summary>
        /// Same signature as in IJTIApiService.
        /// </summary>
        Task<string> RegisterDevice(string periodicTaskId, string deviceCode);

        Task<ICollection<RegisteredDevice>> GetRegisteredDevices();
    }
}

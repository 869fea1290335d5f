/*
 * Wraps the backend REST API for tasks, brands, settings, notifications, periodic tasks, points,
 * task reports, contacts, Liga, StarPoint, news and device registration, using InvokeApiAsync from
 * BaseApiService for each request. Calls scoped to the user first read the stored account through
 * AccountProvider and throw UnauthorizedAccessException when none exists. Some calls also need the
 * PosDto held as JSON in GlobalSettings.CurrentPos. Paged list endpoints are read with skip/top
 * loops that keep requesting until a page comes back null or empty.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services.Auth;
using SOLVATIA.Common;
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using Newtonsoft.Json.Linq;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Brand = SOLVATIA.Mobile.Models.Tables.Brand;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.Services
{
    public class ODataService : BaseApiService, IODataService
    {
        public ODataService() : base()
        {
            // Every request from this service resolves against this base address.
            ApplicationUri = ServerUri("https://app-backend.example/");
        }

        #region Tasks

        public Task<ICollection<TaskType>> GetTaskTypeItemsAsync()
        {
            // Task types come back in one request with no paging.
            return InvokeApiAsync<ICollection<TaskType>>(@"api/task-type", HttpMethod.Get);
        }

        #endregion

        #region Brands

        public async Task<ICollection<Brand>> GetBrandItemsAsync()
        {
            string query = "api/brand";
            var brands = new List<Brand>();

            // Paging works by setting skip to the number of brands already collected. With a
            // server returning 3 items and then none, the requests are skip=0 and then skip=3.
            // Every listing ends with one extra request that returns an empty page, and a null
            // page ends the loop too.
            bool loadMore = true;

            while (loadMore)
            {
                loadMore = false;
                string uri = $"{query}?&skip={brands.Count}&top={Constants.PageCount}";
                var partialResults = await InvokeApiAsync<ICollection<Brand>>(uri, HttpMethod.Get);

                // A page is accepted only when it is non-null and non-empty; any non-empty page,
                // even one shorter than PageCount, triggers another request.
                if (partialResults != null && partialResults.Count > 0)
                {
                    brands.AddRange(partialResults);
                    loadMore = true;
                }
            }

            return brands;
        }

        #endregion

        #region Settings

        public Task<ICollection<Setting>> GetSettingItemsAsync()
        {
            // Only the first settings record is requested, through $top=1.
            return InvokeApiAsync<ICollection<Setting>>(@"api/settings?$top=1", HttpMethod.Get);
        }

        #endregion

        #region Notifications

        public async Task<ICollection<Notification>> GetNotificationItemsAsync()
        {
            var mobilUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            // Same guard as every user-scoped call here: without a stored account the request is
            // never sent.
            if (mobilUser == null)
            {
                throw new System.UnauthorizedAccessException("No stored user!");
            }

            // The date window spans one month back from the current UTC time, each bound formatted
            // as date, a literal T, time and a trailing Z.
            var dtTo = DateTime.UtcNow;
            var timeTo = dtTo.ToString("HH:mm:ss");
            var dateTo = dtTo.ToString("yyyy-MM-dd");

            var dtFrom = DateTime.UtcNow.AddMonths(-1);
            var timeFrom = dtFrom.ToString("HH:mm:ss");
            var dateFrom = dtFrom.ToString("yyyy-MM-dd");

            // The user's Id is sent as ContactId; the paging loop below appends skip and top with
            // & because this query already has a ?.
            string query = $"api/notification?ContactId={mobilUser.Id}&startDate={dateTo}T{timeTo}Z&endDate={dateFrom}T{timeFrom}Z";
            var notifications = new List<Notification>();

            bool loadMore = true;

            while (loadMore)
            {
                loadMore = false;
                string uri = $"{query}&skip={notifications.Count}&top={Constants.PageCount}";
                var partialResults = await InvokeApiAsync<ICollection<Notification>>(uri, HttpMethod.Get);

                if (partialResults != null && partialResults.Count > 0)
                {
                    notifications.AddRange(partialResults);
                    loadMore = true;
                }
            }

            return notifications;
        }

        public async Task UpdateNotificationAsync(string id, object delta)
        {
            // The delta object is sent as the PATCH body; the response is read as a plain object
            // and discarded.
            await InvokeApiAsync<object, object>("api/notification/" + id, HttpMethod.Patch, delta, true);
        }

        #endregion

        #region PeriodicTasks

        public async Task<ICollection<PeriodicTask>> GetPeriodicTaskItemsAsync()
        {
            var mobilUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            if (mobilUser == null)
            {
                throw new System.UnauthorizedAccessException("No stored user!");
            }

            // Needs a PosDto stored as JSON in GlobalSettings.CurrentPos; its Id filters the tasks
            // alongside the user's ContactId.
            PosDto currentPosDto = Newtonsoft.Json.JsonConvert.DeserializeObject<PosDto>(GlobalSettings.CurrentPos);

            // Same one-month UTC window as notifications, sent as StartDate and EndDate.
            var dtTo = DateTime.UtcNow;
            var timeTo = dtTo.ToString("HH:mm:ss");
            var dateTo = dtTo.ToString("yyyy-MM-dd");

            var dtFrom = DateTime.UtcNow.AddMonths(-1);
            var timeFrom = dtFrom.ToString("HH:mm:ss");
            var dateFrom = dtFrom.ToString("yyyy-MM-dd");

            string query = $"api/periodic-task?ContactId={mobilUser.Id}&PosId={currentPosDto.Id}&StartDate={dateTo}T{timeTo}Z&EndDate={dateFrom}T{timeFrom}Z";
            var periodicTasks = new List<PeriodicTask>();

            bool loadMore = true;

            while (loadMore)
            {
                loadMore = false;
                string uri = $"{query}&skip={periodicTasks.Count}&top={Constants.PageCount}";
                var partialResults = await InvokeApiAsync<ICollection<PeriodicTask>>(uri, HttpMethod.Get);

                if (partialResults != null && partialResults.Count > 0)
                {
                    periodicTasks.AddRange(partialResults);
                    loadMore = true;
                }
            }

            return periodicTasks;
        }

        public Task<PeriodicTask> GetPeriodicTaskAsync(string id)
        {
            return InvokeApiAsync<PeriodicTask>("api/periodic-task/" + id, HttpMethod.Get);
        }

        public async Task<ICollection<PeriodicTaskPlan>> GetPeriodicTaskPlanItemsAsync(ICollection<string> idItems)
        {
            var periodicTaskPlans = new List<PeriodicTaskPlan>();

            // One request per id, awaited sequentially, so n ids mean n round trips. Null
            // responses are skipped, and an empty id collection yields an empty list.
            foreach (var id in idItems)
            {
                var periodicTaskPlansPage = await InvokeApiAsync<ICollection<PeriodicTaskPlan>>("api/periodic-task-plan?idItems=" + id, HttpMethod.Get);

                if (periodicTaskPlansPage != null)
                {
                    periodicTaskPlans.AddRange(periodicTaskPlansPage);
                }
            }

            return periodicTaskPlans;
        }

        public async Task UpdatePeriodicTaskAsync(string id, object delta)
        {
            await InvokeApiAsync<object, object>("api/periodic-task/" + id, HttpMethod.Patch, delta, true);
        }

        #endregion

        #region Points

        public async Task<ICollection<Point>> GetPointItemsAsync()
        {
            var mobilUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            if (mobilUser == null)
            {
                throw new System.UnauthorizedAccessException("No stored user!");
            }

            // Points are filtered by the stored user's Id and paged the same way as brands.
            string query = $"api/point?ContactId={mobilUser.Id}";
            var points = new List<Point>();

            bool loadMore = true;

            while (loadMore)
            {
                loadMore = false;
                string uri = $"{query}&skip={points.Count}&top={Constants.PageCount}";
                var partialResults = await InvokeApiAsync<ICollection<Point>>(uri, HttpMethod.Get);

                if (partialResults != null && partialResults.Count > 0)
                {
                    points.AddRange(partialResults);
                    loadMore = true;
                }
            }

            return points;
        }

        #endregion

        #region TaskReport

        public async Task<ICollection<TaskReport>> GetTaskReportItemsAsync()
        {
            var mobilUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            if (mobilUser == null)
            {
                throw new System.UnauthorizedAccessException("No stored user!");
            }

            // Task reports use the same user filter and paging loop as points.
            string query = $"api/task-Report?ContactId={mobilUser.Id}";
            var taskReports = new List<TaskReport>();

            bool loadMore = true;

            while (loadMore)
            {
                loadMore = false;
                string uri = $"{query}&skip={taskReports.Count}&top={Constants.PageCount}";
                var partialResults = await InvokeApiAsync<ICollection<TaskReport>>(uri, HttpMethod.Get);

                if (partialResults != null && partialResults.Count > 0)
                {
                    taskReports.AddRange(partialResults);
                    loadMore = true;
                }
            }

            return taskReports;
        }

        public Task<TaskReport> GetTaskReportAsync(string id)
        {
            return InvokeApiAsync<TaskReport>("api/task-report/" + id, HttpMethod.Get);
        }

        public Task<ICollection<TaskReportFile>> GetTaskReportFileItemsAsync(string taskReportId)
        {
            // Files for one report are fetched in a single unpaged request filtered by
            // TaskReportId.
            string query = $"api/task-report-file?TaskReportId={taskReportId}";
            return InvokeApiAsync<ICollection<TaskReportFile>>(query, HttpMethod.Get);
        }

        #endregion

        #region Contacts

        public async Task<ICollection<PosDto>> GetContactPosItemsAsync()
        {
            var mobilUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            if (mobilUser == null)
            {
                throw new System.UnauthorizedAccessException("No stored user!");
            }

            // Returns the PosDto items linked to the stored user in one unpaged request; unlike
            // GetNewsAsync, a null result is not replaced with an empty list.
            return await InvokeApiAsync<ICollection<PosDto>>($"{Constants.GetContactPosApiEndpoint}?contactId={mobilUser.Id}", HttpMethod.Get);

        }

        public async Task<ContactResultDto> GetContactAsync()
        {
            var mobilUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            if (mobilUser == null)
            {
                throw new System.UnauthorizedAccessException("No stored user!");
            }

            // The contact record is addressed by the stored user's Id in the path.
            return await InvokeApiAsync<ContactResultDto>($"api/contact/{mobilUser.Id}", HttpMethod.Get);
        }

        public async Task UpdateContactAsync(string id, object delta)
        {
            // Contact changes go out as a PATCH of the delta object, like the notification and
            // periodic-task updates.
            await InvokeApiAsync<object, object>("api/contact/" + id, HttpMethod.Patch, delta, true);
        }

        #endregion

        #region Liga

        public async Task<ICollection<Liga>> GetLigasAsync()
        {
            // Liga and StarPoint lists are each fetched in one unpaged request.
            return await InvokeApiAsync<ICollection<Liga>>("api/Liga", HttpMethod.Get);
        }

        public async Task<Liga> GetLigaByIdAsync(string id)
        {
            return await InvokeApiAsync<Liga>("api/Liga/" + id, HttpMethod.Get);
        }

        #endregion

        #region StarPoint

        public async Task<ICollection<StarPoint>> GetStarPointsAsync()
        {
            return await InvokeApiAsync<ICollection<StarPoint>>("api/star-point", HttpMethod.Get);
        }

        public async Task<ICollection<StarPoint>> GetStarPointByIdAsync(string id)
        {
            return await InvokeApiAsync<ICollection<StarPoint>>("api/star-point/" + id, HttpMethod.Get);
        }

        #endregion

        #region News

        public async Task<ICollection<NewsDto>> GetNewsAsync(NewsCategoryType categoryType)
        {
            // The enum is sent as its integer value, and a null response becomes an empty list so
            // callers can enumerate without a null check.
            var result = await InvokeApiAsync<ICollection<NewsDto>>($"api/contact/news?category={Convert.ToInt32(categoryType)}", HttpMethod.Get);
            return result ?? new List<NewsDto>();
        }

        public async Task ReadNewsAsync(string newsId)
        {
            // Marks the news item as read by POSTing with only the news id in the path.
            await InvokeApiAsync<object>($"api/contact/news/read/{newsId}", HttpMethod.Post);
        }

        #endregion

        #region Task

        public async Task<string> GetPloomSiteUrlAsync()
        {
            var mobilUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            if (mobilUser == null)
            {
                throw new System.UnauthorizedAccessException("No stored user!");
            }

            // The source id sent is the Number of the PosDto stored in GlobalSettings.CurrentPos,
            // not its Id.
            PosDto currentPosDto = Newtonsoft.Json.JsonConvert.DeserializeObject<PosDto>(GlobalSettings.CurrentPos);
            // The cast makes null bind to the InvokeApiAsync overload whose body parameter is
            // HttpContent; that call's result is returned directly as the string.
            return await InvokeApiAsync($"api/contact/task/ploomSiteUrl?sourceId={currentPosDto.Number}", HttpMethod.Get, (HttpContent)null, true);
        }

        #endregion

        #region RegisterDevice

        public async Task<string> RegisterDevice(string periodicTaskId, string deviceCode)
        {
            var body = new PloomDeviceRegisterDto { PeriodicTaskId = periodicTaskId, DeviceCode = deviceCode };
            // Posts the periodic task id and device code, and returns only the TaskReportId from
            // the response.
            var result = await InvokeApiAsync<PloomDeviceRegisterResultDto, PloomDeviceRegisterDto>(@"api/activity/ploomDevice", HttpMethod.Post, body, true);
            return result.TaskReportId;
        }

        public async Task<ICollection<RegisteredDevice>> GetRegisteredDevices()
        {
            var query = "api/registered-device";
            var registeredDevice = new List<RegisteredDevice>();

            bool loadMore = true;

            while (loadMore)
            {
                loadMore = false;
                // Registered devices are paged like brands but without a user filter in the query.
                string uri = $"{query}?skip={registeredDevice.Count}&top={Constants.PageCount}";

                var partialResults = await InvokeApiAsync<ICollection<RegisteredDevice>>(uri, HttpMethod.Get);

                if (partialResults != null && partialResults.Count > 0)
                {
                    registeredDevice.AddRange(partialResults);
                    loadMore = true;
                }
            }

            return registeredDevice;
        }

        #endregion
    }
}

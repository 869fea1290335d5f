/*
 * Gives the app one entry point for its data: list reads come from a local database table when it
 * has rows and otherwise from the OData service, with the fetched rows then stored locally.
 * Single-record reads, report creation, uploads and notification-hub registration go straight to
 * the remote services. Each cached Get...ItemsAsync method passes a private GetRemote... fetcher
 * to GetAllFromStoreOrRemoteAsync, which decides between store and remote. Nearly every method
 * catches any exception, hands it to the logger and returns null, 0 or false, so callers must
 * check for those values; the update methods throw ArgumentNullException on a null argument before
 * that handling applies.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.Services
{
    /// <summary>
    /// Reads use the TaskType, Notification, PeriodicTask and other tables through
    /// SQLiteDatabaseService.Current, so that database must be open before any cached method runs.
    /// </summary>
    public class SOLVATIAApiService : IJTIApiService
    {
        /// <summary>
        /// Used for action endpoints: report creation, blob upload, nearest-point search, points
        /// and survey results, region checks and notification-hub registration.
        /// </summary>
        private readonly IApiService api;
        /// <summary>
        /// Used for entity queries and delta updates; every cached list read gets its remote rows
        /// from here.
        /// </summary>
        private readonly IODataService odata;
        /// <summary>
        /// Receives every exception the methods swallow, so failures show up only through this
        /// logger and the null, 0 or false results.
        /// </summary>
        private readonly ILogger logger;

        public SOLVATIAApiService(IApiService api, IODataService odata, ILogger logger)
        {
            this.api = api;
            this.odata = odata;
            this.logger = logger;
        }

        /// <summary>
        /// Returns a fixed list of three pages built in memory, with no remote or database call;
        /// only the first page sets a caption.
        /// </summary>
        public Task<ICollection<OnboardItem>> GetOnboardItems()
        {
            // Task.FromResult wraps the list in a task that is already complete, so this method
            // fits the async interface without any real awaiting.
            return Task.FromResult<ICollection<OnboardItem>>(new List<OnboardItem>
            {
                new OnboardItem
                {
                    // The texts are read from Translation each time the method is called, so they
                    // follow the current culture at that moment.
                    Heading = Translation.HiTitle,
                    Caption = Translation.HiDescriptionTitle,
                    Image = "emoji_onboarding_1.png",
                },
                new OnboardItem
                {
                    Heading = Translation.PerformTaskAndCollectPointsTitle,
                    Image = "emoji_onboarding_2.png",
                },
                new OnboardItem
                {
                    Heading = Translation.ChangePointsToMoneyTitle,
                    Image = "emoji_onboarding_3.png",
                },
            });
        }

        /// <summary>
        /// Returns the first stored Setting row, or null when both the table and the remote fetch
        /// give nothing or the fetch fails.
        /// </summary>
        public async Task<Setting> GetSettingAsync(bool forceRefresh = false)
        {
            // The null-conditional guards against the helper returning null after a failed fetch;
            // FirstOrDefault then covers an empty list.
            return (await GetAllFromStoreOrRemoteAsync(GetRemoteSettingItemsAsync, forceRefresh))?.FirstOrDefault();
        }

        /// <summary>
        /// Returns null on any failure, which tells GetAllFromStoreOrRemoteAsync not to touch the
        /// cached Setting rows.
        /// </summary>
        private async Task<ICollection<Setting>> GetRemoteSettingItemsAsync()
        {
            try
            {
                var result = await odata.GetSettingItemsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// A non-empty TaskType table is returned without a remote call unless forceRefresh is set;
        /// GetRemotePeriodicTaskItemsAsync depends on this table being filled.
        /// </summary>
        public async Task<ICollection<TaskType>> GetTaskTypeItemsAsync(bool forceRefresh = false)
        {
            return await GetAllFromStoreOrRemoteAsync(GetRemoteTaskTypeItemsAsync, forceRefresh);
        }

        private async Task<ICollection<TaskType>> GetRemoteTaskTypeItemsAsync()
        {
            try
            {
                var result = await odata.GetTaskTypeItemsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        public async Task<ICollection<Brand>> GetBrandItemsAsync(bool forceRefresh = false)
        {
            return await GetAllFromStoreOrRemoteAsync(GetRemoteBrandItemsAsync, forceRefresh);
        }

        private async Task<ICollection<Brand>> GetRemoteBrandItemsAsync()
        {
            try
            {
                var result = await odata.GetBrandItemsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Same cache-first behaviour as the other list reads, so read flags changed on the server
        /// show up only after a forced refresh.
        /// </summary>
        public async Task<ICollection<Notification>> GetNotificationItemsAsync(bool forceRefresh = false)
        {
            return await GetAllFromStoreOrRemoteAsync(GetRemoteNotificationItemsAsync, forceRefresh);
        }

        private async Task<ICollection<Notification>> GetRemoteNotificationItemsAsync()
        {
            try
            {
                var result = await odata.GetNotificationItemsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Sends the delta to the server first and then writes the whole notification object to the
        /// local table. It returns the number of local rows changed, or 0 when either step fails.
        /// </summary>
        public async Task<int> UpdateNotificationAsync(Notification notification, object delta)
        {
            // This check sits outside the try block, so a null argument reaches the caller as an
            // exception instead of being logged.
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }
            try
            {
                // If the remote update throws, the local update below is skipped, so the cache
                // never shows a change the server rejected.
                await odata.UpdateNotificationAsync(notification.Id, delta);
                // The caller is expected to have already applied the change to the notification
                // object; only the delta goes to the server, while the full object is stored
                // locally.
                var affected = await SQLiteDatabaseService.Current.UpdateAsync(notification);
                return affected;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return 0;
        }

        /// <summary>
        /// Counts cached notifications whose IsRead is false. For example, five items of which two
        /// are read give 3; a null or empty list gives 0.
        /// </summary>
        public async Task<int> GetUnreadNotificationCountAsync(bool forceRefresh = false)
        {
            var items = await GetNotificationItemsAsync(forceRefresh);
            if (items == null || items.Count == 0)
            {
                return 0;
            }
            var result = items
                .Where(x => !x.IsRead)
                .Count();
            return result;
        }

        /// <summary>
        /// Loads periodic tasks through the cache and then reloads the plan rows for the plans
        /// those tasks refer to, so the plan table matches the current task list.
        /// </summary>
        public async Task<ICollection<PeriodicTask>> GetPeriodicTaskItemsAsync(bool forceRefresh = false)
        {
            var items = await GetAllFromStoreOrRemoteAsync(GetRemotePeriodicTaskItemsAsync, forceRefresh);
            // A failed fetch with nothing cached gives null, and then the plan table is left
            // unchanged.
            if (items == null)
            {
                return null;
            }
            // Builds a list of distinct, non-empty plan ids. For example, tasks with PlanId values
            // a, a, b and null produce the list a, b. The plans that come back are not used here;
            // the call only refreshes their table.
            await GetPeriodicTaskPlanItemsAsync(items
                .Where(x => !string.IsNullOrEmpty(x.PlanId))
                .GroupBy(x => x.PlanId)
                .Select(x => x.Key)
                .ToList());
            // The tasks are returned whether or not the plan refresh succeeded, because that
            // helper logs its own failures.
            return items;
        }

        /// <summary>
        /// Fetches tasks from OData and adjusts the status of expired scanning tasks before they
        /// are cached.
        /// </summary>
        private async Task<ICollection<PeriodicTask>> GetRemotePeriodicTaskItemsAsync()
        {
            try
            {
                var items = await odata.GetPeriodicTaskItemsAsync();
                // Task types come from the local table, not from the server. If
                // GetTaskTypeItemsAsync has not filled it yet, every lookup below returns null and
                // no status is changed.
                var taskTypeItems = await SQLiteDatabaseService.Current.Table<TaskType>().ToListAsync();
                // The lambda changes each task object itself and returns it, so the list that is
                // built holds the same objects, some with an updated PeriodicStatus.
                items = items.Select(x =>
                {
                    var taskType = taskTypeItems.FirstOrDefault(t => t.Id == x.TaskTypeId);
                    // An expired QR task with no report files is reset to Created. Tasks that already
                    // have files, and non-QR tasks, keep their server status.
                    if (taskType?.Type == Common.Enums.TaskType.Scanning && x.EndDate < DateTime.UtcNow && !x.HasTaskReportFiles)
                    {
                        // в кабинете QR-анкета, которая была просрочена отображается как "Выполняется", а не "Просрочена"
                        x.PeriodicStatus = PeriodicTaskStatusType.Created;
                    }
                    return x;
                }).ToList();
                return items;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Always asks the server, bypassing the cache, and then writes the one fresh row into the
        /// local PeriodicTask table so later cached reads see it.
        /// </summary>
        public async Task<PeriodicTask> GetPeriodicTaskAsync(string id)
        {
            try
            {
                var item = await odata.GetPeriodicTaskAsync(id);
                // A null result is not stored and is returned as is; an exception also ends in
                // null after being logged.
                if (item != null)
                {
                    await SQLiteDatabaseService.Current.InsertOrReplaceAsync<PeriodicTask>(item);
                }
                return item;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Called with a list of plan ids; the forced refresh means cached plans are never used as
        /// the answer here.
        /// </summary>
        private async Task<ICollection<PeriodicTaskPlan>> GetPeriodicTaskPlanItemsAsync(ICollection<string> idItems)
        {
            // Always forces a refresh, so each successful fetch replaces the whole plan table with
            // only the requested plans. If the id list is empty, the table is still cleared.
            return await GetAllFromStoreOrRemoteAsync(() => GetRemotePeriodicTaskPlanItemsAsync(idItems), true);
        }

        private async Task<ICollection<PeriodicTaskPlan>> GetRemotePeriodicTaskPlanItemsAsync(ICollection<string> idItems)
        {
            try
            {
                var result = await odata.GetPeriodicTaskPlanItemsAsync(idItems);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Follows the same order as UpdateNotificationAsync: server delta first, then the local
        /// row, returning the local row count or 0 on failure.
        /// </summary>
        public async Task<int> UpdatePeriodicTaskAsync(PeriodicTask periodicTask, object delta)
        {
            if (periodicTask == null)
            {
                throw new ArgumentNullException(nameof(periodicTask));
            }
            try
            {
                await odata.UpdatePeriodicTaskAsync(periodicTask.Id, delta);
                var affected = await SQLiteDatabaseService.Current.UpdateAsync(periodicTask);
                return affected;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return 0;
        }

        /// <summary>
        /// Cache-first read of Point rows; the table is refilled from OData only when it is empty
        /// or forceRefresh is set.
        /// </summary>
        public async Task<ICollection<Point>> GetPointItemsAsync(bool forceRefresh = false)
        {
            return await GetAllFromStoreOrRemoteAsync(GetRemotePointItemsAsync, forceRefresh);
        }

        private async Task<ICollection<Point>> GetRemotePointItemsAsync()
        {
            try
            {
                var result = await odata.GetPointItemsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Unlike the other list reads, task reports are not cached; each call goes to the server
        /// and nothing is stored.
        /// </summary>
        public async Task<ICollection<TaskReport>> GetTaskReportItemsAsync()
        {
            return await GetRemoteTaskReportItemsAsync();
        }

        private async Task<ICollection<TaskReport>> GetRemoteTaskReportItemsAsync()
        {
            try
            {
                var result = await odata.GetTaskReportItemsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Uncached single-report read; returns null when the server has no match or the call
        /// fails.
        /// </summary>
        public async Task<TaskReport> GetTaskReportAsync(string id)
        {
            try
            {
                var result = await odata.GetTaskReportAsync(id);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Fetches the files for one task report straight from the server, with no local storage.
        /// </summary>
        public async Task<ICollection<TaskReportFile>> GetTaskReportFileItemsAsync(string taskReportId)
        {
            try
            {
                var result = await odata.GetTaskReportFileItemsAsync(taskReportId);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Sends the scanned codes for a task and returns the created report id, or null when the
        /// response or its id is missing or the call fails.
        /// </summary>
        public async Task<string> CreateQrCodeReportAsync(string periodicTaskId, ICollection<string> qrCodeItems)
        {
            try
            {
                var result = await api.CreateQrCodeReportAsync(periodicTaskId, qrCodeItems);
                return result?.TaskReportId;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Same pattern as the QR report: the returned id is the only part of the response the
        /// caller gets.
        /// </summary>
        public async Task<string> CreateOOSCheckReportAsync(string periodicTaskId, ICollection<BrandItem> collection)
        {
            try
            {
                var result = await api.CreateOOSCheckReportAsync(periodicTaskId, collection);
                return result?.TaskReportId;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Reduces the result to a flag: a non-empty report id gives true, while an empty or null
        /// id, or a failure, gives false.
        /// </summary>
        public async Task<bool> CreatePhotoReportAsync(string periodicTaskId, ICollection<string> photoUrlItems)
        {
            try
            {
                var taskReportId = await api.CreatePhotoReportAsync(periodicTaskId, photoUrlItems);
                var result = !string.IsNullOrEmpty(taskReportId);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return false;
        }

        /// <summary>
        /// Uploads one file and returns its URL, or null when the upload fails or the response has
        /// no URL; photo reports need these URLs.
        /// </summary>
        public async Task<string> UploadFileToBlob(BlobFileDto blobFile)
        {
            try
            {
                var result = await api.UploadFileToBlob(blobFile);
                return result?.FileUrl;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the single cached contact; the helper works on lists, so the contact is kept as
        /// a one-row table.
        /// </summary>
        public async Task<Contact> GetContactAsync(bool forceRefresh = false)
        {
            var items = await GetAllFromStoreOrRemoteAsync<Contact>(GetRemoteContactAsync, forceRefresh);
            return items?.FirstOrDefault();
        }

        /// <summary>
        /// Copies the remote record field by field into the local Contact table type and wraps it
        /// in a one-item list for the cache helper.
        /// </summary>
        private async Task<ICollection<Contact>> GetRemoteContactAsync()
        {
            try
            {
                // A null result makes the property reads below throw; the catch turns that into a
                // logged null, and then no contact is cached.
                var result = await odata.GetContactAsync();
                var contact = new Contact
                {
                    Id = result.Id,
                    CreatedAt = result.CreatedAt,
                    FirstName = result.FirstName,
                    MiddleName = result.MiddleName,
                    LastName = result.LastName,
                    InnNumber = result.InnNumber,
                    VerificationStatus = result.VerificationStatus,
                    Gender = result.Gender,
                    PassportNumber = result.PassportNumber,
                    Birthday = result.Birthday,
                    AvailableBalanceTotal = result.AvailableBalanceTotal,
                    ParticipantProgramCode = result.ParticipantProgramCode,
                    IsPersonalUsageDataConfirmed = result.IsPersonalUsageDataConfirmed,
                    IsParticipationRulesConfirmed = result.IsParticipationRulesConfirmed,
                    InnFileUrl = result.InnFileUrl,
                    PassportFile1Url = result.PassportFile1Url,
                    PassportFile2Url = result.PassportFile2Url,
                    PosId = result.PosId,
                    IsAdmin = result.IsAdmin,
                    MobAppVersion = result.MobAppVersion,
                    LastLoginDate = result.LastLoginDate,
                    MobAppPlatform = result.MobAppPlatform,
                    DeclinedParticipationProgram = result.DeclinedParticipationProgram,
                    DeclineParticipationReasoncode = result.DeclineParticipationReasoncode,
                    LigaStatusLeverRating = result.LigaStatusLeverRating,
                    LigaStatusId = result.LigaStatusId,
                    StarsAmountCurrentQuarter = result.StarsAmountCurrentQuarter,
                    StarsAmountPreviousQuarter = result.StarsAmountPreviousQuarter,
                };
                // The league type is copied only when the nested league object came back;
                // otherwise LigaStatusType keeps its default value.
                if (result.Liga != null)
                {
                    contact.LigaStatusType = result.Liga.Type;
                }
                return new List<Contact>() { contact };
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Uncached read of the contact's points of sale.
        /// </summary>
        public async Task<ICollection<PosDto>> GetContactPosItemsAsync()
        {
            try
            {
                var result = await odata.GetContactPosItemsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Same server-then-local order as the other updates; the stored contact row is replaced
        /// only after OData accepts the delta.
        /// </summary>
        public async Task<int> UpdateContactAsync(Contact contact, object delta)
        {
            if (contact == null)
            {
                throw new ArgumentNullException(nameof(contact));
            }
            try
            {
                await odata.UpdateContactAsync(contact.Id, delta);
                var affected = await SQLiteDatabaseService.Current.UpdateAsync(contact);
                return affected;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return 0;
        }

        /// <summary>
        /// Sends the coordinates and radius unchanged to the API and returns its list, or null on
        /// failure.
        /// </summary>
        public async Task<ICollection<PosDto>> FindNearestPosItemsAsync(double latitude, double longitude, double radius)
        {
            try
            {
                var result = await api.FindNearestPosItemsAsync(latitude, longitude, radius);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        public async Task<ICollection<ContactResultDto>> GetPosContactItemsAsync(string posId)
        {
            try
            {
                var result = await api.GetPosContactItemsAsync(posId);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Uses the cached contact (no forced refresh) to get the id for the request.
        /// </summary>
        public async Task<OutputPointsResultDataDto> GetOutputPointsResultAsync()
        {
            try
            {
                var contact = await GetContactAsync();
                if (contact == null)
                {
                    // This exception is thrown inside the try block, so it is logged and the
                    // method returns null; callers never see it.
                    throw new InvalidOperationException("Contact not found");
                }
                var message = new OutputPointsDto
                {
                    ContactId = contact.Id,
                };
                var result = await api.GetOutputPointsResultAsync(message);
                // Only the Data part of the response is returned; a null response gives null.
                return result?.Data;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Same shape as GetOutputPointsResultAsync: a missing contact or a failed call is logged
        /// and gives null.
        /// </summary>
        public async Task<SurveyResultDataDto> GetSurveyResultAsync()
        {
            try
            {
                var contact = await GetContactAsync();
                if (contact == null)
                {
                    throw new InvalidOperationException("Contact not found");
                }
                var message = new SurveyDto
                {
                    ContactId = contact.Id,
                };
                var result = await api.GetSurveyResultAsync(message);
                return result?.Data;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Central cache rule: a non-empty local table is returned as is, otherwise the fetcher
        /// runs and whatever it returns is stored. An empty table counts as a miss, so each call
        /// tries the server again until rows exist.
        /// </summary>
        private async Task<ICollection<T>> GetAllFromStoreOrRemoteAsync<T>(Func<Task<ICollection<T>>> fetch, bool forceRefresh = false) where T : new()
        {
            try
            {
                // A forced refresh skips the local rows and replaces them only once the fetch has
                // succeeded. If it fails and returns null, the cached rows stay for the next call.
                var localData = forceRefresh ? null : await SQLiteDatabaseService.Current.Table<T>().ToListAsync();
                // A table with zero rows falls through to the fetch; only a populated table
                // short-circuits.
                if (localData != null && localData.Count > 0)
                {
                    return localData;
                }
                // The fetchers catch their own errors and return null, so the code below sees a
                // failure as null, not as an exception.
                var remoteData = await fetch();
                if (remoteData != null)
                {
                    // Without forceRefresh the table was already empty here, so no delete is
                    // needed before the insert.
                    if (forceRefresh)
                    {
                        await SQLiteDatabaseService.Current.DeleteAllAsync<T>();
                    }
                    // Rows whose keys already exist are replaced, so a repeated fetch does not
                    // create duplicates. An empty list inserts nothing; after a forced refresh
                    // that leaves the table empty.
                    await SQLiteDatabaseService.Current.InsertOrReplaceRangeAsync(remoteData);
                }
                // Returns the fetched collection itself, not a fresh read from the table, even
                // when it is empty.
                return remoteData;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Registers with the notification hub for the given platform and tags and stores the
        /// returned id in NotificationSettings.
        /// </summary>
        public async Task RegisterAsync(string platfrom, params string[] tags)
        {
            try
            {
                var registrationItem = await api.RegisterNotificationHubAsync(platfrom, tags);
                // A response without a registration object stores null; if the call throws, the
                // stored id is left unchanged.
                NotificationSettings.NHRegistrationId = registrationItem?.RegistrationId;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
        }

        /// <summary>
        /// Removes the hub registration on the server and then always clears the stored id.
        /// </summary>
        public async Task UnregisterAsync()
        {
            try
            {
                await api.UnregisterNotificationHubAsync();
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            // This runs after the try/catch, so the local id is cleared even when the server call
            // failed.
            NotificationSettings.NHRegistrationId = string.Empty;
        }

        /// <summary>
        /// Uncached read of all leagues; a failure gives null.
        /// </summary>
        public async Task<ICollection<Liga>> GetLigasAsync()
        {
            try
            {
                var result = await odata.GetLigasAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Uncached single-league read by id.
        /// </summary>
        public async Task<Liga> GetLigaByIdAsync(string id)
        {
            try
            {
                var result = await odata.GetLigaByIdAsync(id);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        public async Task<ICollection<StarPoint>> GetStarPointsAsync()
        {
            try
            {
                var result = await odata.GetStarPointsAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns a collection even though it looks up by one id; null means the call failed.
        /// </summary>
        public async Task<ICollection<StarPoint>> GetStarPointByIdAsync(string id)
        {
            try
            {
                var result = await odata.GetStarPointByIdAsync(id);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Reads news for one category directly from OData, with no caching.
        /// </summary>
        public async Task<ICollection<NewsDto>> GetNewsAsync(NewsCategoryType categoryType)
        {
            try
            {
                var result = await odata.GetNewsAsync(categoryType);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Marks a news item as read on the server; a failure is only logged and no result is
        /// returned.
        /// </summary>
        public async Task ReadNewsAsync(string id)
        {
            try
            {
                await odata.ReadNewsAsync(id);
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
        }

        public async Task<string> GetPloomSiteUrlAsync()
        {
            try
            {
                var result = await odata.GetPloomSiteUrlAsync();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the server's string result for the device registration, or null on failure.
        /// </summary>
        public async Task<string> RegisterDevice(string periodicTaskId, string deviceCode)
        {
            try
            {
                var result = await odata.RegisterDevice(periodicTaskId, deviceCode);
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Uncached read of the registered devices.
        /// </summary>
        public async Task<ICollection<RegisteredDevice>> GetRegisteredDevices()
        {
            try
            {
                var result = await odata.GetRegisteredDevices();
                return result;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Sends the region check and returns whether access is allowed.
        /// </summary>
        public async Task<bool> CheckRestrictedRegionAsync(CheckRestrictedRegionDto checkRestrictedRegion)
        {
            try
            {
                var result = await api.CheckRestrictedRegionAsync(checkRestrictedRegion);
                // A null response makes this property read throw; the catch then returns false, so
                // any failure counts as access denied.
                return result.AccessAllowed;
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
            return false;
        }
    }
}

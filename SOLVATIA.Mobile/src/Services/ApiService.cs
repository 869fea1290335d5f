/*
 * Wraps the field-service server's endpoints as typed calls. Each method builds a request DTO from
 * its arguments and passes it, with an endpoint from Constants and an HTTP verb, to the
 * InvokeApiAsync overloads inherited from BaseApiService. Those overloads attach the stored bearer
 * token, send the request and deserialize the JSON reply. Most methods return the base call's task
 * directly; only the photo report and the blob upload await it so they can post-process the
 * result. Notification registration works through NotificationSettings: registering reads the
 * stored device token, and unregistering reads and then clears the stored registration id.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services.Auth;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Services
{
    public class ApiService : BaseApiService, IApiService
    {
        public ApiService()
        {
            // The SOLVATIA_API_URL environment variable can override this base address, and every
            // relative endpoint below is resolved against it.
            ApplicationUri = ServerUri("https://field-service-api.example/");
        }

        public Task<ICollection<PosDto>> FindNearestPosItemsAsync(double latitude, double longitude, double radius)
        {
            // Coordinates and radius go in a JSON body of a POST, not as query parameters.
            var nearestPos = new NearestPosDto { Latitude = latitude, Longitude = longitude, Radius = radius };
            return InvokeApiAsync<ICollection<PosDto>, NearestPosDto>(Constants.GetNearestPosApiEndpoint, HttpMethod.Post, nearestPos);
        }

        public Task<ICollection<ContactResultDto>> GetPosContactItemsAsync(string posId)
        {
            // The POS id is appended as the last path segment of a GET, which sends no body.
            return InvokeApiAsync<ICollection<ContactResultDto>>($"{Constants.GetPosContactsApiEndpoint}/{posId}", HttpMethod.Get);
        }

        public Task<QrCodeActivityResultDto> CreateQrCodeReportAsync(string periodicTaskId, ICollection<string> qrCodeItems)
        {
            var qrCodeActivity = new QrCodeActivityDto { PeriodicTaskId = periodicTaskId, QrCodeItems = qrCodeItems };
            return InvokeApiAsync<QrCodeActivityResultDto, QrCodeActivityDto>(Constants.CreateQrCodeReportApiEndpoint, HttpMethod.Post, qrCodeActivity);
        }

        public Task<OOSCheckActivityResultDto> CreateOOSCheckReportAsync(string periodicTaskId, ICollection<BrandItem> collection)
        {
            // Each brand item becomes one SKU entry whose availability is the inverse of
            // IsUnvailable, so an item with IsUnvailable false is sent as IsAvailable true.
            var oosCheckActivity = new OOSCheckActivityDto
            {
                PeriodicTaskId = periodicTaskId,
                BrandList = collection.Select(x => new OOSCheckActivityBrandItemDto
                {
                    SkuId = x.Id,
                    IsAvailable = !x.IsUnvailable,
                }).ToList()
            };

            return InvokeApiAsync<OOSCheckActivityResultDto, OOSCheckActivityDto>(Constants.CreateOOSCheckReportApiEndpoint, HttpMethod.Post, oosCheckActivity);
        }

        public async Task<string> CreatePhotoReportAsync(string periodicTaskId, ICollection<string> photoUrlItems)
        {
            var photoActivity = new PhotoActivityDto { PeriodicTaskId = periodicTaskId, PhotoUrlItems = photoUrlItems };
            var photoActivityResult = await InvokeApiAsync<PhotoActivityResultDto, PhotoActivityDto>(Constants.CreatePhotoReportApiEndpoint, HttpMethod.Post, photoActivity);
            // A null reply and a reply without a report id both yield string.Empty, so callers
            // only need to test for empty, not null.
            return string.IsNullOrEmpty(photoActivityResult?.TaskReportId) ? string.Empty : photoActivityResult.TaskReportId;
        }
        public async Task<UploadBlobResultDto> UploadFileToBlob(BlobFileDto blobFile)
        {
            // The form has three parts: the file stream under "File" with the blob name as its
            // file name, the name again as "Name", and IsPrivate as the text "True" or "False".
            // The untyped overload is used because the body is multipart rather than JSON, so the
            // reply is deserialized here. Disposing the form also disposes its parts.
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StreamContent(blobFile.File),
                "File",
                blobFile.Name);
                content.Add(new StringContent(blobFile.Name), "Name");
                content.Add(new StringContent(blobFile.IsPrivate.ToString()), "IsPrivate");
                return JsonConvert.DeserializeObject<UploadBlobResultDto>(await InvokeApiAsync(Constants.UploadBlobApiEndpoint, HttpMethod.Post, content));
            }
        }



        public Task<OutputPointsResultDto> GetOutputPointsResultAsync(OutputPointsDto outputPointsDto)
        {
            return InvokeApiAsync<OutputPointsResultDto, OutputPointsDto>(Constants.GetOutputPointURLApiEndpoint, HttpMethod.Post, outputPointsDto);
        }

        public Task<SurveyResultDto> GetSurveyResultAsync(SurveyDto surveyDto)
        {
            return InvokeApiAsync<SurveyResultDto, SurveyDto>(Constants.GetSurveyURLApiEndpoint, HttpMethod.Post, surveyDto);
        }

        public Task<NotificationRegistrationDescriptionDto> RegisterNotificationHubAsync(string platfrom, params string[] tags)
        {
            // The device token is read from NotificationSettings at call time, so it must be
            // stored before registering.
            var deviceRegistrationDto = new DeviceRegistrationDto
            {
                Platform = platfrom,
                DeviceToken = NotificationSettings.DeviceToken,
                Tags = tags
            };
            return InvokeApiAsync<NotificationRegistrationDescriptionDto, DeviceRegistrationDto>(Constants.NHRegisterApi, HttpMethod.Post, deviceRegistrationDto);
        }

        public Task UnregisterNotificationHubAsync()
        {
            // Without a stored registration id there is nothing to delete on the server, so a
            // completed task is returned and no request is made.
            if (string.IsNullOrEmpty(NotificationSettings.NHRegistrationId))
                //No Task to perform
                return Task.CompletedTask;

            string api = Constants.NHRegisterApi + "/" + NotificationSettings.NHRegistrationId;
            // The stored id is cleared before the DELETE is sent, so it stays empty even if the
            // request then fails.
            NotificationSettings.NHRegistrationId = string.Empty;

            return InvokeApiAsync(api, HttpMethod.Delete);
        }

        public Task<CheckRestrictedRegionResultDto> CheckRestrictedRegionAsync(CheckRestrictedRegionDto checkRestrictedRegion)
        {
            return InvokeApiAsync<CheckRestrictedRegionResultDto, CheckRestrictedRegionDto>(Constants.CheckRestrictedRegionApiEndpoint, HttpMethod.Post, checkRestrictedRegion);
        }
    }
}

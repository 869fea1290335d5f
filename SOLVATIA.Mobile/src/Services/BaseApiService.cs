/*
 * Base class that holds the server address and the shared request path. The raw InvokeApiAsync
 * sends a request through an AuthenticationDelegatingHandler with the stored bearer token and
 * returns the reply body as text. The other overloads build on it, serializing a body to JSON or
 * deserializing the reply. Derived services must set ApplicationUri before any call, because every
 * endpoint is resolved against it.
 */
using SOLVATIA.Mobile.Services.Auth;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Services
{
    public class BaseApiService
    {
        public Uri ApplicationUri { get; protected set; }

        public BaseApiService()
        {
        }

        /// <summary>
        /// The server's address. The environment variable SOLVATIA_API_URL, when set, points every
        /// server the app calls at that one address, e.g. a local development server.
        /// </summary>
        protected static Uri ServerUri(string defaultAddress)
        {
            return new Uri(Environment.GetEnvironmentVariable("SOLVATIA_API_URL") ?? defaultAddress);
        }

        public async Task<string> InvokeApiAsync(string uriPathAndQuery
            , HttpMethod method
            , HttpContent content = null, bool handleUnauthorized = true)
        {
            // A new client and handler are created for each call and disposed with it.
            // handleUnauthorized is passed down to decide whether a 401 triggers a token refresh.
            using (var httpClient = new HttpClient(new AuthenticationDelegatingHandler(handleUnauthorized)))
            {
                var user = await AccountProvider.RetrieveAccountFromSecureStoreAsync();
                // With no stored account, or an empty token, the request goes out without an
                // Authorization header.
                if (!string.IsNullOrEmpty(user?.AccessToken))
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Constants.BearerSchemeType, user.AccessToken);

                var request = new HttpRequestMessage() { RequestUri = new Uri(ApplicationUri, uriPathAndQuery), Method = method, };
                if (content != null)
                    request.Content = content;

                var response = await httpClient.SendAsync(request);
                // Any non-success status throws HttpRequestException here, including a 401 that
                // the refresh could not recover.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        public async Task<T> InvokeApiAsync<T>(string api, HttpMethod method) where T : class
        {
            return JsonConvert.DeserializeObject<T>(await InvokeApiAsync(api, method));
        }

        public async Task<T> InvokeApiAsync<T, U>(string api, HttpMethod method, U content, bool handleUnauthorized = true) where T : class where U : class
        {
            // Dates are written in ISO format and converted to UTC, and null properties are left
            // out of the body.
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore
            };

            var httpContent = CreateHttpContent(JsonConvert.SerializeObject(content, jsonSerializerSettings));
            return JsonConvert.DeserializeObject<T>(await InvokeApiAsync(api, method, httpContent, handleUnauthorized));
        }

        public async Task InvokeApiAsync(string api, HttpMethod method, string content)
        {
            var httpContent = CreateHttpContent(content);
            // The reply body is read by the raw call but discarded here.
            await InvokeApiAsync(api, method, httpContent);
        }

        /// <summary>
        /// Null text gives null content, so the request is sent with no body.
        /// </summary>
        private static HttpContent CreateHttpContent(string content)
        {
            HttpContent httpContent = null;
            if (content != null)
            {
                httpContent = new StringContent(content, System.Text.Encoding.UTF8, Constants.ApplicationJsonContentType);
            }

            return httpContent;
        }
    }
}

/*
 * An HTTP message handler that retries a request once after the server answers 401. It refreshes
 * the stored account through the authorization service and resends a copy of the request that
 * carries the new bearer token. The copy is made before the first send because a request message
 * that has been sent cannot be sent again.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Interfaces.Auth;
using SOLVATIA.Mobile.Services.Auth;
using Newtonsoft.Json;
using Prism;
using Prism.Ioc;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Services
{
    public class AuthenticationDelegatingHandler : DelegatingHandler
    {
        bool HandleUnauthorized { get; }

        /// <summary>
        /// A fresh HttpClientHandler becomes the inner handler. Passing false turns off
        /// refresh-and-retry, so 401 responses are returned as they are.
        /// </summary>
        public AuthenticationDelegatingHandler(bool handleUnauthorized = true) : base(new HttpClientHandler())
        {
            HandleUnauthorized = handleUnauthorized;
        }
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Cloning first buffers the body while it can still be read. By this point HttpClient
            // has already merged its default headers into the request, including the old
            // Authorization, so the clone carries them too.
            var clone = await CloneHttpRequestMessageAsync(request);
            var response = await base.SendAsync(request, cancellationToken);

            if (response.StatusCode == HttpStatusCode.Unauthorized && HandleUnauthorized)
            {
                var mobileUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

                var authService = PrismApplicationBase.Current.Container.Resolve<IAuthorizationService>();
                mobileUser = await authService.RefreshAsync(mobileUser);
                // When the refresh yields no account, the original 401 response is returned and
                // the caller sees the failure.
                if (mobileUser != null)
                {
                    // This replaces the expired token that was copied from the original request.
                    clone.Headers.Authorization = new AuthenticationHeaderValue(Constants.BearerSchemeType, mobileUser.AccessToken);
                    response = await base.SendAsync(clone, cancellationToken);
                }
            }

            return response;
        }

        public static async Task<HttpRequestMessage> CloneHttpRequestMessageAsync(HttpRequestMessage req)
        {
            // Builds a new message with the same method, URI, body bytes, content headers,
            // version, properties and headers. The body is copied into memory so the clone can be
            // sent on its own.
            var clone = new HttpRequestMessage(req.Method, req.RequestUri);

            // Copy the request's content (via a MemoryStream) into the cloned object
            var ms = new MemoryStream();
            if (req.Content != null)
            {
                await req.Content.CopyToAsync(ms).ConfigureAwait(false);
                ms.Position = 0;
                clone.Content = new StreamContent(ms);

                // Copy the content headers
                if (req.Content.Headers != null)
                    foreach (var h in req.Content.Headers)
                        clone.Content.Headers.Add(h.Key, h.Value);
            }

            clone.Version = req.Version;

            foreach (var prop in req.Properties)
                clone.Properties.Add(prop);

            foreach (var header in req.Headers)
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);

            return clone;
        }
    }
}

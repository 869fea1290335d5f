/*
 * Signs users in and out against the backend and keeps the stored account's tokens current.
 * LoginAsync first tries to refresh any stored account through RefreshAsync, and posts the
 * credentials only when that yields no user or an expired token. Both success paths store the
 * account and then preload reference data through InitializeDataAsync. RefreshAsync and
 * LogoutAsync catch their own exceptions, so their failures show up as a null result plus a logout
 * rather than as thrown errors.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Interfaces.Auth;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Common.Dto;
using Prism.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Services.Auth
{
    public class AuthorizationService : BaseApiService, IAuthorizationService
    {
        private readonly ILogger logger;
        private readonly IJTIApiService apiService;

        public AuthorizationService(ILogger logger, IJTIApiService apiService) : base()
        {
            this.logger = logger;
            this.apiService = apiService;
            this.ApplicationUri = ServerUri("https://app-backend.example/");
        }

        public async Task<MobileUser> LoginAsync(string username, string password)
        {
            var mobileUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();
            if (mobileUser != null)
            {
                try
                {
                    // RefreshAsync logs out and returns null on its own failures, so mobileUser
                    // can be null here without the catch running.
                    mobileUser = await RefreshAsync(mobileUser);
                }
                catch (Exception ex)
                {
                    await AccountProvider.RemoveAccountFromSecureStoreAsync();
                    logger.Log("Cannot to sigin user " + username);
                    logger.Report(ex);
                    mobileUser = null;
                }
            }

            // A stored account that refreshes to an unexpired token is returned without calling
            // the login endpoint.
            if (mobileUser != null && !mobileUser.IsTokenExpired())
            {
                return mobileUser;
            }

            try
            {
                var body = new LoginDto { Username = username, Password = password };
                var result = await InvokeApiAsync<LoginResultDto, LoginDto>(Constants.AuhLoginEndpoint, HttpMethod.Post, body, false);
                if (result != null)
                {
                    mobileUser = new MobileUser
                    {
                        Id = result.User.Id,
                        Username = result.User.Username,
                        AccessToken = result.AccessToken,
                        RefreshToken = result.RefreshToken
                    };
                    await AccountProvider.StoreAccountInSecureStoreAsync(mobileUser);
                    // If this data load throws, the catch below runs and the account stored just
                    // before is removed again, so the caller gets null.
                    await InitializeDataAsync();
                    return mobileUser;
                }
            }
            catch (Exception ex)
            {
                logger.Log("Cannot to sigin user " + username);
                logger.Report(ex);
            }

            // Reached when the server returned null or any step threw; clears the stored account
            // and resets its settings.
            await AccountProvider.RemoveAccountFromSecureStoreAsync();

            return null;
        }

        public async Task<MobileUser> RefreshAsync(MobileUser user)
        {
            // An empty access token is treated like no user: the session is torn down before
            // returning null.
            if (user == null || string.IsNullOrEmpty(user.AccessToken))
            {
                logger.Log("Cannot to refresh empty user");
                await LogoutAsync();
                return null;
            }

            try
            {
                var body = new RefreshRequestDto { AccessToken = user.AccessToken, RefreshToken = user.RefreshToken };
                var result = await InvokeApiAsync<LoginResultDto, RefreshRequestDto>(Constants.AuhRefreshEndpoint, HttpMethod.Post, body, false);
                user.RefreshToken = result.RefreshToken;
                user.AccessToken = result.AccessToken;
                // Both tokens are replaced from the response and persisted before reference data
                // is reloaded.
                await AccountProvider.StoreAccountInSecureStoreAsync(user);
                await InitializeDataAsync();
                return user;
            }
            catch (Exception ex)
            {
                logger.Log("Cannot to refresh user " + user.Username);
                logger.Report(ex);
                await LogoutAsync();
            }

            return null;
        }

        public async Task LogoutAsync()
        {
            try
            {
                // Unregistering is skipped while offline; the local cleanup still runs.
                if (App.NetworkConnected)
                {
                    await this.apiService.UnregisterAsync();
                }
                // Steps run in order and the first exception skips the rest, so if clearing the
                // database fails the account stays stored and no logout message is sent.
                await SQLiteDatabaseService.Current.DeleteAllAsync();
                await AccountProvider.RemoveAccountFromSecureStoreAsync();
                MessagingService.Instance.SendMessage(MessageConstants.LOGOUT_SUCCESS);
            }
            catch (Exception ex)
            {
                logger.Report(ex);
            }
        }

        public async Task InitializeDataAsync()
        {
            // Each call is awaited in turn with the flag true; an exception stops the remaining
            // loads and propagates to LoginAsync or RefreshAsync.
            await this.apiService.GetSettingAsync(true);
            await this.apiService.GetTaskTypeItemsAsync(true);
            await this.apiService.GetBrandItemsAsync(true);
            await this.apiService.GetContactAsync(true);
        }
    }
}

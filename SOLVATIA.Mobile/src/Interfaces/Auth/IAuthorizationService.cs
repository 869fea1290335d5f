using SOLVATIA.Mobile.Models;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Interfaces.Auth
{
    /// <summary>
    /// Sign-in, token refresh and logout against the backend's auth endpoints.
    /// </summary>
    public interface IAuthorizationService
    {
        Task<MobileUser> LoginAsync(string username, string password);

        Task<MobileUser> RefreshAsync(MobileUser user);

        Task LogoutAsync();
    }
}

using SOLVATIA.Mobile.Models;

namespace SOLVATIA.Mobile.Interfaces.Auth
{
    /// <summary>
    /// The account kept on the device.
    /// </summary>
    public interface IAuthenticateService
    {
        MobileUser Account { get; }

        bool HasAccount { get; }

        bool IsAppDeletedBeforeLogout { get; }
    }
}

// Stand-in for Plugin.Fingerprint (Plugin.Fingerprint.Abstractions): the reader interface, the
// request and the result the app's PIN page uses.
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>A fingerprint reader.</summary>
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync();

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }

    /// <summary>What the biometric prompt shows.</summary>
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        public string CancelTitle { get; set; }
    }

    /// <summary>How an authentication ended.</summary>
    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        Failed,
        Canceled,
        NotAvailable
    }

    /// <summary>The result of an authentication.</summary>
    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        public FingerprintAuthenticationResultStatus Status { get; set; }
    }
}

// Stand-in for Plugin.Fingerprint: biometric authentication. This machine has no fingerprint
// reader, so the reader is never available and no authentication succeeds; the app then falls
// back to PIN entry.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>Access to the device's fingerprint reader.</summary>
    public static class CrossFingerprint
    {
        static readonly Lazy<IFingerprint> current = new Lazy<IFingerprint>(() => new NoReaderFingerprint());

        public static IFingerprint Current => current.Value;
    }

    /// <summary>A device without a fingerprint reader.</summary>
    sealed class NoReaderFingerprint : IFingerprint
    {
        public Task<bool> IsAvailableAsync() => Task.FromResult(false);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            if (authRequestConfig == null)
            {
                throw new ArgumentNullException(nameof(authRequestConfig));
            }
            return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable });
        }
    }
}

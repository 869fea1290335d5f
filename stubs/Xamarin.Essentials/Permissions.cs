// Stand-in for Xamarin.Essentials (Permissions): runtime permissions. Every permission is granted,
// but those that PHONE_PERMISSIONS names (comma-separated, e.g. Camera), and all of them when it
// is deny: their checks and requests answer Denied.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().RequestAsync();

        /// <summary>A permission; the phone's answer comes from PHONE_PERMISSIONS.</summary>
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Answer());

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(Answer());

            PermissionStatus Answer() =>
                (PhoneSettings.Get("PHONE_PERMISSIONS") ?? string.Empty).Split(',').Select(name => name.Trim())
                    .Any(name => string.Equals(name, "deny", StringComparison.OrdinalIgnoreCase) || string.Equals(name, GetType().Name, StringComparison.OrdinalIgnoreCase))
                    ? PermissionStatus.Denied
                    : PermissionStatus.Granted;
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }
}

// Stand-in for Xamarin.Essentials (AppInfo, DeviceInfo, DevicePlatform, DeviceDisplay,
// DisplayInfo): what the app reads about itself and the device. The device is this machine, shown
// as a phone of Xamarin.Forms' runtime platform and display.
using System;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => "1.0.0";

        public static string BuildString => "1";

        /// <summary>Opens the app's page in the system settings.</summary>
        public static void ShowSettingsUI() => PhoneSettings.Announce("settings", "app settings");
    }

    /// <summary>A platform name.</summary>
    public readonly struct DevicePlatform
    {
        readonly string name;

        internal DevicePlatform(string name)
        {
            this.name = name;
        }

        public override string ToString() => name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>Xamarin.Forms' runtime platform (as the phone host sets it), else Unknown.</summary>
        public static DevicePlatform Platform
        {
            get
            {
                try
                {
                    return new DevicePlatform(string.IsNullOrEmpty(Device.RuntimePlatform) ? "Unknown" : Device.RuntimePlatform);
                }
                catch (InvalidOperationException)
                {
                    return new DevicePlatform("Unknown");
                }
            }
        }

        public static string Manufacturer => "PhoneHost";

        public static string Model => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    /// <summary>The main display's metrics.</summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double density)
        {
            Density = density;
        }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The display of Xamarin.Forms' device (as the phone host sets it), else density 1.</summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                try
                {
                    return new DisplayInfo(Device.Info.ScalingFactor);
                }
                catch (InvalidOperationException)
                {
                    return new DisplayInfo(1);
                }
            }
        }
    }
}

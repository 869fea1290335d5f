// Stand-in for Xamarin.Essentials: the exceptions the app catches.
using System;

namespace Xamarin.Essentials
{
    /// <summary>The feature exists but is switched off on the device.</summary>
    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException()
        {
        }

        public FeatureNotEnabledException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The device does not have the feature.</summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }
}

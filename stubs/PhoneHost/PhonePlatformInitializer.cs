// Stands in for the phone's platform project: registers what only the phone can do, here the
// analytics event log, which prints each event instead of sending it.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism;
using Prism.Ioc;
using SOLVATIA.Mobile.Interfaces;

namespace PhoneHost
{
    public class PhonePlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ILogEventService, PhoneLogEventService>();
        }
    }

    /// <summary>Stands in for the phone's analytics: prints "[event] NAME key=value ..." lines.</summary>
    public class PhoneLogEventService : ILogEventService
    {
        public void LogEvent(string name, IDictionary<string, string> properties)
        {
            Console.Error.WriteLine($"[event] {name}{Format(properties)}");
        }

        public void ExceptionEvent(Exception exception, IDictionary<string, string> properties)
        {
            Console.Error.WriteLine($"[exception] {exception}{Format(properties)}");
        }

        private static string Format(IDictionary<string, string> properties) =>
            properties == null ? string.Empty : string.Concat(properties.Select(p => $" {p.Key}={p.Value}"));
    }
}

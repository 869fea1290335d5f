// Stands in for the phone's platform project: registers what only the phone can do, here the
// analytics event log, which prints each event instead of sending it, and plays the push handler
// of an app opened from a push: the setting PHONE_PUSH = eventType[,link] (a NotificationEventType
// name, e.g. TaskStart, Link or ITNsuccessfulverification) is written to NotificationSettings
// (EventType, Link; ShowInnVerificationPopup for the two ITN events) before the app starts.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism;
using Prism.Ioc;
using SOLVATIA.Mobile;
using SOLVATIA.Mobile.Interfaces;

namespace PhoneHost
{
    public class PhonePlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ILogEventService, PhoneLogEventService>();
            OpenFromPush(Environment.GetEnvironmentVariable("PHONE_PUSH"));
        }

        /// <summary>
        /// What the phone's push handler keeps when the user opens the app from a push whose tags
        /// are eventType and link; the app reads it when it reaches the home tabs.
        /// </summary>
        static void OpenFromPush(string push)
        {
            if (string.IsNullOrEmpty(push))
            {
                return;
            }

            var parts = push.Split(',', 2, StringSplitOptions.TrimEntries);
            NotificationSettings.EventType = parts[0];
            NotificationSettings.Link = parts.Length > 1 ? parts[1] : null;
            if (parts[0].StartsWith("ITN", StringComparison.Ordinal))
            {
                NotificationSettings.ShowInnVerificationPopup = parts[0];
            }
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

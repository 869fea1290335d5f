/*
 * Adapts the aggregable logger interface to an injected ILogEventService. Messages and tracked
 * events both go to LogEvent with their properties unchanged, and exceptions go to ExceptionEvent.
 */
using SOLVATIA.Mobile.Interfaces;
using Prism.Logging;
using System;
using System.Collections.Generic;

namespace SOLVATIA.Mobile.Services.Logging
{
    public class FirebaseLoggingService : IAggregableLogger
    {
        private readonly ILogEventService logEventService;

        public FirebaseLoggingService(ILogEventService logEventService)
        {
            this.logEventService = logEventService;
        }

        public void Log(string message, IDictionary<string, string> properties = null)
        {
            logEventService.LogEvent(message, properties);
        }

        public void Report(Exception ex, IDictionary<string, string> properties = null)
        {
            logEventService.ExceptionEvent(ex, properties);
        }

        /// <summary>
        /// TrackEvent and Log are indistinguishable downstream, since both pass their string
        /// straight to LogEvent.
        /// </summary>
        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            logEventService.LogEvent(name, properties);
        }
    }
}

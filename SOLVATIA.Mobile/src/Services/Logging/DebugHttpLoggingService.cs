/*
 * Logger for the aggregable logging pipeline. Its Log, Report and TrackEvent accept a message,
 * exception or event name with optional properties and return without acting on them.
 */
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SOLVATIA.Mobile.Services.Logging
{
    public class DebugHttpLoggingService : IAggregableLogger
    {
        public void Log(string message, IDictionary<string, string> properties)
        {
        }

        public void Report(Exception ex, IDictionary<string, string> properties)
        {
        }

        public void TrackEvent(string name, IDictionary<string, string> properties)
        {
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method and the two below are kept
        /// only in builds that define the DEBUG symbol. In other builds the calls vanish together
        /// with the evaluation of their arguments.
        /// </summary>
        [Conditional("DEBUG")]
        private void PrintException(Exception exception, IDictionary<string, string> properties = null)
        {
            if (properties != null)
            {
                foreach (var key in properties.Keys)
                {
                }
            }
        }

        [Conditional("DEBUG")]
        private void PrintLog(string message, IDictionary<string, string> properties = null)
        {
            if (properties != null)
            {
                foreach (var key in properties.Keys)
                {
                }
            }
        }

        [Conditional("DEBUG")]
        private void PrintEvent(string name, IDictionary<string, string> properties = null)
        {
            if (properties != null)
            {
                foreach (var key in properties.Keys)
                {
                }
            }
        }
    }
}

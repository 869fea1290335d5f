using System;
using System.Collections.Generic;

namespace SOLVATIA.Mobile.Interfaces
{
    /// <summary>
    /// Sends events and exceptions to the analytics service; properties may be null.
    /// </summary>
    public interface ILogEventService
    {
        void LogEvent(string name, IDictionary<string, string> properties);

        void ExceptionEvent(Exception exception, IDictionary<string, string> properties);
    }
}

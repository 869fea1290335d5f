// Stands in for Prism.Plugin.Logging.Abstractions: Prism.Logging.ILogger, IAggregableLogger and
// an aggregate logger.
using System;
using System.Collections.Generic;

namespace Prism.Logging
{
    /// <summary>
    /// Messages, exceptions and events; properties may be null.
    /// </summary>
    public interface ILogger
    {
        void Log(string message, IDictionary<string, string> properties = null);

        void Report(Exception ex, IDictionary<string, string> properties = null);

        void TrackEvent(string name, IDictionary<string, string> properties = null);
    }

    /// <summary>
    /// A logger that an AggregateLogger can hold.
    /// </summary>
    public interface IAggregableLogger : ILogger
    {
    }

    /// <summary>
    /// Hands every call to each logger added, in the order added.
    /// </summary>
    public class AggregateLogger : ILogger
    {
        private readonly List<IAggregableLogger> _loggers = new List<IAggregableLogger>();

        public void AddLoggers(params IAggregableLogger[] loggers)
        {
            _loggers.AddRange(loggers);
        }

        public void Log(string message, IDictionary<string, string> properties = null)
        {
            foreach (var logger in _loggers)
            {
                logger.Log(message, properties);
            }
        }

        public void Report(Exception ex, IDictionary<string, string> properties = null)
        {
            foreach (var logger in _loggers)
            {
                logger.Report(ex, properties);
            }
        }

        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            foreach (var logger in _loggers)
            {
                logger.TrackEvent(name, properties);
            }
        }
    }
}

// Stand-in for Sentry.Serilog, which is not served here: a plain stand-in of the error-tracking service.
// It takes the options that the plug-in sets and sends nothing.
using System;
using System.Collections.Generic;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry
{
    /// <summary>
    /// Options are built and handed to the callback, but the sink drops every event, whereas
    /// Sentry.Serilog sends them to Sentry.
    /// </summary>
    public enum StackTraceMode
    {
        Original,
        Enhanced
    }
}

namespace Sentry.Serilog
{
    public class SentrySerilogOptions
    {
        public string Dsn { get; set; }
        public bool SendDefaultPii { get; set; }
        public StackTraceMode StackTraceMode { get; set; }
        public string Environment { get; set; }
        public string Release { get; set; }
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
        public Dictionary<string, string> DefaultTags { get; } = new Dictionary<string, string>();
    }

    internal class SentrySink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configureOptions)
        {
            configureOptions(new SentrySerilogOptions());
            return loggerConfiguration.Sink(new SentrySink());
        }
    }
}

/*
 * Adds a Serilog configuration shortcut that attaches an IikoSink and passes the optional format
 * provider through. It returns the configuration so further sink calls can be chained.
 */
using System;
using Plugin.App.LogEventSinks;
using Serilog;
using Serilog.Configuration;
using Serilog.Events;

namespace Plugin.App.Extensions
{
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration loggerConfiguration,
            IFormatProvider formatProvider = null)
        {
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}

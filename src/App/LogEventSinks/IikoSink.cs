/*
 * A Serilog sink that forwards each event to iikoFront's plug-in log, rendering the message with
 * the given format provider and passing the exception along. Verbose and Debug go to Debug,
 * Information to Info and Warning to Warn. Error, Fatal and any other level go to Error.
 */
using System;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.App.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            this.formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            var log = Resto.Front.Api.PluginContext.Log;
            var message = logEvent.RenderMessage(formatProvider);

            switch (logEvent.Level)
            {
                case LogEventLevel.Verbose:
                case LogEventLevel.Debug:
                    log.Debug(message, logEvent.Exception);
                    break;
                case LogEventLevel.Information:
                    log.Info(message, logEvent.Exception);
                    break;
                case LogEventLevel.Warning:
                    log.Warn(message, logEvent.Exception);
                    break;
                default:
                    log.Error(message, logEvent.Exception);
                    break;
            }
        }
    }
}

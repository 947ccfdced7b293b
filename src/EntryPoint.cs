/*
 * Plugin entry point: the constructor checks the front application version, initializes
 * PluginContext and starts the plugin. Dispose stops it and disposes the pushed subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();

        public EntryPoint()
        {
            try
            {
                var vrs = PluginContext.Integration.GetApplicationVersion();
                // Version.Parse throws on a malformed string; that exception or the version
                // exception is logged and rethrown, so construction fails.
                if (Version.Parse(vrs) < Version.Parse("7.9.0.0"))
                {
                    var msg = $"The iikoFront:{vrs} version is not suitable for the plugin to work correctly, the minimum version is 7.9.x";
                    throw new Exception(msg);
                }

                PluginContext.Initialize();
                Plugin.Run(subscriptions);
            }
            catch (Exception e)
            {
                Resto.Front.Api.PluginContext.Log.Error(e.Message, e);
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                Plugin.Stop();
            }
            catch (Exception e)
            {
                Resto.Front.Api.PluginContext.Log.Error(e.Message, e);
            }

            // Stack order disposes subscriptions in reverse of the order they were pushed, so the
            // workers, pushed last, go first.
            while (subscriptions.Any())
            {
                var disposable = subscriptions.Pop();
                try
                {
                    disposable.Dispose();
                }
                catch (RemotingException)
                {
                }
            }

            Resto.Front.Api.PluginContext.Log.Info("Plugin stopped.");
        }
    }
}

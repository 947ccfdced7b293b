/*
 * Registers the plugin's handlers and processors on the subscription stack, then the workers;
 * EntryPoint disposes them in reverse of this order.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Plugin.App.Handlers.IikoNotifications;
using Plugin.App.Processors;
using Plugin.App.Workers;

namespace Plugin
{
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new OrderChangedHandler());
            subscriptions.Push(new OrderStorningHandler());
            subscriptions.Push(new PrintCheckProcessor());
            subscriptions.Push(new AtolConfigEditProcessor());
            
            Workers.Initialize(subscriptions);
        }

        public static void Stop()
        {
        }
    }
}

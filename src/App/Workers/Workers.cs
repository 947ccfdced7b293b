/*
 * Starts the background workers and pushes them, grouped in one CompositeDisposable, onto the
 * shared stack so plugin shutdown disposes them together.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.App.Workers
{
    public static class Workers
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable
            {
                new RegisterCheckWorker(true),
            });
        }
    }
}

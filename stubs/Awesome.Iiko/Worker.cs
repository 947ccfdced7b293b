// Stand-in for Awesome.Iiko's worker, which is not served here: calls Elapsed() every interval while it runs.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Iiko.Worker
{
    public abstract class BaseWorker : IDisposable
    {
        private readonly string name;
        private readonly TimeSpan interval;
        private readonly ILogger logger;
        private readonly Timer timer;

        protected BaseWorker(string name, TimeSpan interval, bool isRun, ILogger logger)
        {
            this.name = name;
            this.interval = interval;
            this.logger = logger;
            timer = new Timer(_ => Run(), null, isRun ? interval : Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        public abstract void Elapsed();

        private void Run()
        {
            try
            {
                Elapsed();
            }
            catch (Exception e)
            {
                logger.Error(e, "{Worker} failed: {Error}", name, e.Message);
            }

            try
            {
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}

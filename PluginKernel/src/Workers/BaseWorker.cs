/*
 * Runs a subclass's Elapsed on an Rx timer. The first call comes one period after construction, on
 * a pool thread, and each call's exceptions stay inside Run.
 */
using System;
using System.Reactive.Linq;
using LogManager;

namespace Workers
{
    /// <summary>
    /// Calls Elapsed every period while running; a failure is logged and the next period comes.
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        protected readonly ILogger Logger;
        private readonly IDisposable subscription;

        protected BaseWorker(string name, TimeSpan period, bool isRun)
        {
            Logger = LogDIController.GetLogger(name);
            // With isRun false no timer is made and subscription stays null, which Dispose allows
            // for.
            if (isRun)
                subscription = Observable.Interval(period).Subscribe(_ => Run());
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
                // Catching here keeps one failed call from escaping onto the timer's thread.
                Logger.Error(e, e.Message);
            }
        }

        public void Dispose()
        {
            subscription?.Dispose();
        }
    }
}

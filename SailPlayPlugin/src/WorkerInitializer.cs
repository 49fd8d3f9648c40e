/*
 * Starts the background workers when constructed and holds them in one CompositeDisposable, so
 * disposing this object, as Plugin does through its own subscriptions, disposes both workers.
 */
using Clients.SailPlayClients.Workers;
using LogManager;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SailPlayPlugin.Workers;

namespace SailPlayPlugin
{
    /// <summary>
    /// Запускает все воркеры
    /// </summary>
    class WorkerInitializer : IDisposable, IWorkerInitializer
    {
        private readonly ILogger Logger;
        private CompositeDisposable _subscriptions;

        public WorkerInitializer()
        {
            Logger = LogDIController.GetLogger(nameof(WorkerInitializer));
            
            Initialize();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Initialize()
        {
            // Both workers are created with their run flag set to true, so they start right away.
            _subscriptions = new CompositeDisposable
            {
                new RequestsSaviorWorker(true),
                new UpdateNotificationWorker(isRun: true)
            };
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscriptions?.Dispose();
            }
        }

        /// <summary>
        /// The finalizer passes false and leaves the workers alone.
        /// </summary>
        ~WorkerInitializer() => Dispose(false);
    }
}

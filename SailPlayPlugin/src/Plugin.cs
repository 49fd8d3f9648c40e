/*
 * Wires the plug-in into the iiko Front host. The constructor first makes sure a WPF dispatcher
 * thread exists, then collects the notification subscriptions, handlers and workers into one
 * CompositeDisposable, which Dispose tears down after shutting that thread. Before the payment
 * screen opens, it clears the order's loyalty discount and gifts and runs the action-selector
 * dialog session. For that call only, the window kernel's IOperationService points at the screen's
 * service. Session opening logs whether credentials and payment types resolve, and session closing
 * empties the cache. A failure in the constructor is logged rather than thrown out of it.
 */
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using SailPlayPlugin.Handlers.IikoNotifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Processors.SailPlay;
using Resto.Front.Api.UI;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using SailPlayPlugin.Processors;
using LogManager;
using ConfigManager;
using ConfigManager.Models;
using RegistryManager;
using Newtonsoft.Json;
using Ninject;
using System.Windows.Threading;
using System.Threading;
using System.Windows;
using Handlers.Events.Order;
using Clients.SailPlayClients.Extensions;
using PluginKernel.Extensions;
using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;
using CacheManager;
using System.Runtime.InteropServices;
using SailPlayPlugin.Modules;

    namespace SailPlayPlugin
    {
        [PluginLicenseModuleId(21016318)]
        public sealed class Plugin : IFrontPlugin
        {
            /// <summary>
            /// Name of the registry value the constructor writes the build number under; if access
            /// is denied, that is logged as info and start-up goes on.
            /// </summary>
            private const string PluginVersionRegistryKey = "PluginVersion";
            private readonly ILogger Logger;
            /// <summary>
            /// Owns everything the constructor registers; stays null if the constructor fails
            /// before the assignment, which is why Dispose checks it.
            /// </summary>
            private readonly CompositeDisposable Subscriptions;
            /// <summary>
            /// Static, so it is shared by every Plugin instance in the process; it stays null when
            /// the host already had an Application.
            /// </summary>
            private static Thread UiThread;

            public Plugin()
            {
                Logger = LogDIController.GetLogger("Plugin");
                try
                {
                    Logger.Info("Starting...");
                    // Runs before any subscription, so Application.Current and its dispatcher
                    // exist by the time a handler or the view controller dispatches to them.
                    InitializeUi();

                    var subscriptions = new CompositeDisposable();
                    subscriptions.Add(PluginContext.Notifications.SubscribeOnCafeSessionClosing(OnCafeSessionClosing));
                    subscriptions.Add(PluginContext.Notifications.SubscribeOnCafeSessionOpening(OnCafeSessionOpening));
                    subscriptions.Add(SailPlayPaymentProcessor.Register());
                    subscriptions.Add(new OrderEventsHandler());
                    subscriptions.Add(new NewDeliveryHandler());
                    subscriptions.Add(PluginContext.Notifications.SubscribeOnNavigatingToPaymentScreen(OnNavigatingToPaymentScreen));
                    subscriptions.Add(new CofixConfigEditProcessor());
                    subscriptions.Add(new WorkerInitializer());

                    // Assigned only after every registration above succeeded; if one throws, the
                    // outer catch logs it and this field stays null.
                    Subscriptions = subscriptions;

                    // Null-conditional chain: a missing kernel or config yields null, which
                    // GetValueOrDefault turns into false, so the cheque processor is registered
                    // only when the flag is explicitly true.
                    var isEnabledCheckProcessor = ConfigDIController.Kernel?.Get<ISailPlayConfig>()?.EnabledChequeProcessor;
                    if (isEnabledCheckProcessor.GetValueOrDefault()) Subscriptions.Add(SailPlayChequeTaskProcessor.Register());

                    // Nested so that only a denied registry write is tolerated; any other failure
                    // falls through to the outer catch.
                    try
                    {
                        var registry = RegistryDIController.Kernel.Get<IRegistry>();

                        registry.WriteRegistryValue(PluginVersionRegistryKey, "2.0.0.666243388");
                    }
                    catch (UnauthorizedAccessException e) { Logger?.Info(e.Message); }
                }
                catch (Exception e)
                {
                    Logger?.Error(e, e.Message);
                }
            }

            public void Dispose()
            {
                Logger.Info("SailPlayPlugin. Stop.");
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void OnNavigatingToPaymentScreen(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager)
            {
                // Orders with no positive total and delivery orders get no loyalty dialog; for
                // example, a result sum of 0 returns here.
                if (order.ResultSum <= decimal.Zero)
                    return;

                if (order is IDeliveryOrder)
                    return;

                Logger.Info("Navigating to payment screen");
                try
                {
                    try
                    {
                        // Views and view models resolved during the dialog get this screen's
                        // service; the finally block restores the default binding.
                        WindowDIController.Kernel.Rebind<IOperationService>()
                            .ToMethod(context => operationService);
                        try
                        {
                            // Removes any loyalty discount and gifts already applied, so the
                            // dialog starts from the plain order; an InvalidOperationException
                            // here is logged and the selector is still shown.
                            var editSession = operationService.CreateEditSession();
                            editSession.ClearSailPlayDiscount(order);
                            editSession.ClearSailPlayGifts(order);
                            operationService.SubmitChanges(operationService.GetCredentials(), editSession);
                        }
                        catch (InvalidOperationException e)
                        {
                            Logger.Info(e.Message);
                        }
                        // When no view is open, ShowView runs the whole session loop on the
                        // dispatcher, so this call blocks until the session ends.
                        WindowDIController.ShowActionSelectorView(order.Id, viewManager, operationService);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, e.Message);
                    }
                    finally
                    {
                        // Always runs, even after an error, so no dialog stays open and the kernel
                        // never keeps the screen's operation service after this call; the global
                        // binding keeps WindowDIModule's fallback outside the plug-in context.
                        WindowDIController.GetViewController().CloseSession();
                        WindowDIController.Kernel.Rebind<IOperationService>()
                            .ToMethod(WindowDIModule.GetOperationService);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, e.Message);
                }
            }

            private void OnCafeSessionClosing(IReceiptPrinter receiptPrinter, IViewManager viewManager)
            {
                // Empties the shared cache at session end, so cached data is not carried into the
                // next session.
                var cache = CacheDIController.Kernel.Get<ICache>();
                cache.Clear();

                Logger.Info("Cafe Session Closing.");
            }

            private void OnCafeSessionOpening(IReceiptPrinter receiptPrinter, IViewManager viewManager)
            {
                Logger.Info("Cafe Session Opening.");

                // Each lookup has its own try, so one failure still lets the later checks log
                // their result; nothing in this handler changes state.
                try
                {
                    var credentials = PluginContext.Operations.GetCredentials();
                    if (credentials is null)
                        Logger.Error("Не удалось получить учетку плагина по пинкоду");
                    else
                        Logger.Info("Удалось получить учетку плагина по пинкоду");
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Не удалось получить учетку плагина по пинкоду");
                }

                try
                {
                    var paymentType = PluginContext.Operations.GetSailPlayPaymentType();
                    if (paymentType is null)
                        Logger.Error("Не удалось получить бонусный тип оплаты SailPlay");
                    else
                        Logger.Info("Удалось получить бонусный тип оплаты SailPlay");
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Не удалось получить бонусный тип оплаты SailPlay");
                }

                try
                {
                    var paymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();
                    if (paymentType is null)
                        Logger.Error("Не удалось получить скидочный тип оплаты SailPlay");
                    else
                        Logger.Info("Удалось получить скидочный тип оплаты SailPlay");
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Не удалось получить скидочный тип оплаты SailPlay");
                }

                try
                {
                    // Each payment type is projected to its name and three flags before being
                    // serialised to indented JSON for the log.
                    var paymentTypes = PluginContext.Operations.GetPaymentTypes();

                    var paymentTypesList = paymentTypes.Select(item =>
                    new { Name = item.Name, IsCombinable = item.IsCombinable, IsEnabled = item.IsEnabled, IsHidden = item.IsHidden }
                    );

                    var messgage = paymentTypesList.ToJson(Formatting.Indented);
                    Logger.Info($"Тыпы оплат: {messgage}");
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Не удалось получить типы оплаты");
                }
            }

            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    try
                    {
                        // A failed UI shutdown is logged and does not stop the subscriptions from
                        // being disposed.
                        ShutdownUi();
                        
                    }
                    catch ( Exception e )
                    {
                        Logger.Error(e, e.Message);
                    }
                    if (Subscriptions != null)
                    {
                        try
                        {
                    // An InvalidComObjectException raised while disposing the subscriptions is
                    // swallowed.
                    Subscriptions.Dispose();
                        }
                        catch (InvalidComObjectException) { }
                    }
                }
            }

            /// <summary>
            /// The finalizer passes false, so it neither shuts the UI thread nor disposes the
            /// subscriptions.
            /// </summary>
            ~Plugin() => Dispose(false);

            private static void InitializeUi()
            {
                // A UI thread is created only when the process has no WPF Application; otherwise
                // the existing one is used.
                if (Application.Current == null)
                {
                    using (var uiThreadStartedSignal = new ManualResetEvent(false))
                    {
                        var thread = new Thread(() =>
                        {
                            // OnExplicitShutdown keeps the application alive when its last window
                            // closes, so later dialogs can reuse the same dispatcher.
                            var app = new Application
                            {
                                ShutdownMode = ShutdownMode.OnExplicitShutdown
                            };

                            void OnStartup(object s, StartupEventArgs e)
                            {
                                // Releases the waiting constructor once the dispatcher starts; the
                                // handler removes itself so it runs just once.
                                uiThreadStartedSignal.Set();
                                app.Startup -= OnStartup;
                            }

                            app.Startup += OnStartup;
                            app.Run();
                        });
                        // WPF windows need an STA thread, and the apartment state must be set
                        // before Start.
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                        UiThread = thread;
                        // Blocks until Startup fires, so Application.Current is set before
                        // InitializeUi returns; the signal is disposed only after that.
                        uiThreadStartedSignal.WaitOne();
                    }
                }
            }

            /// <summary>
            /// Shuts down and joins only the dispatcher thread that InitializeUi started; a host's own
            /// Application is left running. If a window is still modal, this call waits.
            /// </summary>
            private static void ShutdownUi()
            {
                if (UiThread is null)
                    return;
                Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                Application.Current.Dispatcher.Thread.Join();
            }
        }
    }

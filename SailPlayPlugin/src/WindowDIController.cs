/*
 * Static facade over a Ninject kernel built from WindowDIModule, used to open the plug-in's
 * loyalty windows. Each Show method hands the view controller a factory lambda that resolves the
 * view interface, builds its view model from the arguments, sets that as DataContext and returns
 * the view. The controller calls the factory on the UI thread when that view's turn comes, so
 * nothing is created at call time. Whether a call blocks depends on the controller: with no open
 * view it runs the whole session; otherwise it replaces the current view and returns.
 */
using ConfigManager.Models;
using Clients.SailPlayClients;
using CofixDeliveryClient.Models;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;
using Ninject;
using NinjectKernel;
using SailPlayPlugin.Modules;
using SailPlayPlugin.Views;
using SailPlayPlugin.Views.ActionSelector;
using SailPlayPlugin.Views.CofixConfig;
using SailPlayPlugin.Views.GuestCheckin;
using SailPlayPlugin.Views.GuestProfile;
using SailPlayPlugin.Views.GuestRegistration;
using SailPlayPlugin.Views.NewCard;
using SailPlayPlugin.Views.OrderGuestInfo;
using SailPlayPlugin.Views.OrderPromocode;

    namespace SailPlayPlugin
    {
        public static class WindowDIController
        {
            /// <summary>
            /// Reads through to the shared controller's kernel; Plugin rebinds IOperationService on
            /// it around the payment-screen dialog, so views resolved then see that screen's
            /// service.
            /// </summary>
            public static Ninject.IKernel Kernel => DIController.Kernel;

            /// <summary>
            /// Initialised once with the class, so Kernel and Reset share one controller for the
            /// process.
            /// </summary>
            private static readonly DIController<WindowDIModule> DIController = new DIController<WindowDIModule>();

            /// <summary>
            /// Delegates to ResetNinjectModule on the shared controller; nothing else here is
            /// cleared.
            /// </summary>
            public static void Reset()
            {
                DIController.ResetNinjectModule();
            }
                        
            /// <summary>
            /// Every Show method goes through this, and chaining views depends on it returning the
            /// controller that holds the open session.
            /// </summary>
            public static IViewController GetViewController()
            {
                return Kernel.Get<IViewController>();
            }


            public static void ShowActionSelectorView(Guid orderId, Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.IOperationService operationService)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    // Resolved inside the lambda, so the view comes from the kernel at show time,
                    // on the dispatcher thread that runs the session loop.
                    var view = Kernel.Get<IActionSelectorView>();
                    var viewModel = new ActionSelectorViewModel(orderId, viewManager, operationService);
                    view.DataContext = viewModel;
                    return view;
                });
            }


            public static void ShowOrderPromocodeView(Guid orderId, Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.IOperationService operationService)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    var view = Kernel.Get<IOrderPromocodeView>();
                    var viewModel = new OrderPromocodeViewModel(orderId, viewManager, operationService);
                    view.DataContext = viewModel;
                    return view;
                });
            }

            /// <summary>
            /// orderId is optional here and in ShowGuestProfileView, so registration and profile
            /// can be opened without an order; this view model takes the service first and the id
            /// before the view manager.
            /// </summary>
            public static void ShowGuestRegistrationView(Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.IOperationService operationService, Guid? orderId = null)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    var view = Kernel.Get<IGuestRegistrationView>();
                    var viewModel = new GuestRegistrationViewModel(operationService, orderId, viewManager);
                    view.DataContext = viewModel;
                    return view;
                });
            }

            public static void ShowOrderGuestInfoView(Guid orderId, Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.IOperationService operationService)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    var view = Kernel.Get<IOrderGuestInfoView>();
                    var viewModel = new OrderGuestInfoViewModel(orderId, viewManager, operationService);
                    view.DataContext = viewModel;
                    return view;
                });
            }

            public static void ShowNewCardView(Guid orderId, Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.IOperationService operationService)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    var view = Kernel.Get<INewCardView>();
                    // NewCardViewModel, like GuestRegistrationViewModel, takes the operation
                    // service first, unlike the order-based view models.
                    var viewModel = new NewCardViewModel(operationService, orderId, viewManager);
                    view.DataContext = viewModel;
                    return view;
                });
            }

            public static void ShowGuestProfileView(string phone, Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.IOperationService operationService, Guid? orderId = null)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    var view = Kernel.Get<IGuestProfileView>();
                    var viewModel = new GuestProfileViewModel(phone, orderId, viewManager, operationService);
                    view.DataContext = viewModel;
                    return view;
                });
            }

            public static void ShowGuestCheckinView(Guid orderId, Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.IOperationService operationService)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    var view = Kernel.Get<IGuestCheckinView>();
                    var viewModel = new GuestCheckinViewModel(orderId, viewManager, operationService);
                    view.DataContext = viewModel;
                    return view;
                });
            }

            /// <summary>
            /// The only window built without an operation service; its view model gets just the
            /// config object passed in and the view manager.
            /// </summary>
            public static void ShowCofixConfigEditor(ICofixClientConfig cofixConfig, Resto.Front.Api.UI.IViewManager viewManager)
            {
                var controller = GetViewController();
                controller.ShowView(() =>
                {
                    var view = Kernel.Get<ICofixConfigView>();
                    var viewModel = new CofixConfigViewModel(cofixConfig, viewManager);
                    view.DataContext = viewModel;
                    return view;
                });
            }
        }
    }

/*
 * Registers the Ninject bindings for the plugin's windows. Each view interface maps to its WPF
 * view class, the view controller maps to one shared instance, and the operation service maps to a
 * factory method. The view bindings set no scope, so by Ninject's default each request for a view
 * builds a new window object.
 */
using Ninject;
using Ninject.Activation;
using Ninject.Modules;
using Resto.Front.Api;
using NinjectKernel.Modules.Models;
using SailPlayPlugin.Views.ActionSelector;
using SailPlayPlugin.Views.GuestProfile;
using SailPlayPlugin.Views.GuestRegistration;
using SailPlayPlugin.Views.GuestCheckin;
using SailPlayPlugin.Views.OrderPromocode;
using SailPlayPlugin.Views.NewCard;
using SailPlayPlugin.Views.OrderGuestInfo;
using SailPlayPlugin.Views.CofixConfig;

namespace SailPlayPlugin.Modules
{
    internal class WindowDIModule : NinjectModule
    {
        public override void Load()
        {
            // One view controller is shared by all windows, so CloseSession from any view model
            // acts on that same controller.
            Bind<IViewController>().To<ViewController>().InSingletonScope();
            Bind<IActionSelectorView>().To<ActionSelectorView>();
            Bind<IGuestCheckinView>().To<GuestCheckinView>();
            Bind<IGuestProfileView>().To<GuestProfileView>();
            Bind<IGuestRegistrationView>().To<GuestRegistrationView>();
            Bind<IOrderPromocodeView>().To<OrderPromocodeView>();
            Bind<INewCardView>().To<NewCardView>();
            Bind<IOrderGuestInfoView>().To<OrderGuestInfoView>();
            Bind<ICofixConfigView>().To<CofixConfigView>();
            // Binding through a method lets each request pick between the live plugin operations
            // and the fallback service.
            Bind<IOperationService>().ToMethod(GetOperationService);
        }

        /// <summary>
        /// Resolved on each request. When PluginContext.Operations throws
        /// InvalidOperationException, a NonContextOperationService is returned instead.
        /// </summary>
        internal static IOperationService GetOperationService(IContext context)
        {
            try
            {
                return PluginContext.Operations;
            }
            catch (System.InvalidOperationException) 
            {
                // Only InvalidOperationException is caught. Any other exception thrown by
                // PluginContext.Operations reaches the code that resolved IOperationService.
                return new NonContextOperationService();
            }
        }

    }
}

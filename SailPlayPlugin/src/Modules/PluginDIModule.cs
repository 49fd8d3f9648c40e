/*
 * Binds the front's services and the SailPlay ping client for the plug-in's kernel. Each binding
 * resolves at request time, so it sees whatever PluginContext holds then.
 */
using Clients;
using Clients.SailPlayClients;
using Ninject;
using Ninject.Modules;
using Resto.Front.Api;

namespace SailPlayPlugin.Modules
{
    internal class PluginDIModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IOperationService>().ToMethod(context => PluginContext.Operations);
            Bind<INotificationService>().ToMethod(context => PluginContext.Notifications);
            Bind<IPing>().ToMethod(context => ClientsDIController.Kernel.Get<IPing>());
        }
    }
}

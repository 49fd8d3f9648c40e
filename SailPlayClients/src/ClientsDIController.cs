/*
 * Serves the SailPlay client interfaces from a Ninject kernel of their own, each bound to one
 * shared instance. Callers fetch them with Kernel.Get<T>(), and the plug-in's module forwards
 * IPing here.
 */
using Clients.SailPlayClients;
using Ninject;
using Ninject.Modules;
using NinjectKernel;

namespace Clients
{
    public static class ClientsDIController
    {
        private static readonly DIController<ClientsModule> DIController = new DIController<ClientsModule>();

        public static IKernel Kernel => DIController.Kernel;

        private class ClientsModule : NinjectModule
        {
            public override void Load()
            {
                Bind<IPurchaseClient>().To<PurchaseClient>().InSingletonScope();
                Bind<IUserClient>().To<UserClient>().InSingletonScope();
                Bind<ISenderClient>().To<SenderClient>().InSingletonScope();
                Bind<IPromocodeClient>().To<PromocodeClient>().InSingletonScope();
                Bind<IPing>().To<PingClient>().InSingletonScope();
            }
        }
    }
}

/*
 * Exposes one static Ninject kernel built over ConfigModule, through which the config objects are
 * resolved, and a Reset that calls the holder's module reset.
 */
using ConfigManager.Modules;

using NinjectKernel;

using Ninject;

namespace ConfigManager
{
    public static class ConfigDIController
    {
        private static readonly DIController<ConfigModule> DIController =
            new DIController<ConfigModule>();

        public static IKernel Kernel => DIController.Kernel;

        public static void Reset()
        {
            DIController.ResetNinjectModule();
        }
    }
}

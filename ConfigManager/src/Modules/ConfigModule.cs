/*
 * Binds each config interface to a Ninject singleton: the first resolve runs the matching
 * ConfigLoader method, and later resolves in the same kernel reuse that object.
 */
using CofixDeliveryClient.Models;

using ConfigManager.Models;
using ConfigManager.Modules.Helpers;

using Ninject;
using Ninject.Modules;

namespace ConfigManager.Modules
{
    internal class ConfigModule : NinjectModule
    {
        public override void Load()
        {
            // If config.json is missing, this resolve throws FileNotFoundException, while the
            // Cofix binding instead gets an empty object.
            Bind<ISailPlayConfig>().ToMethod(context => ConfigLoader.SailPlayConfigLoad())
                .InSingletonScope();

            Bind<IPluginConfig>().ToMethod(context => ConfigLoader.PluginConfigLoad())
                .InSingletonScope();

            Bind<ICofixClientConfig>().ToMethod(context => ConfigLoader.CofixClientConfigLoad())
                .InSingletonScope();
        }
    }
}

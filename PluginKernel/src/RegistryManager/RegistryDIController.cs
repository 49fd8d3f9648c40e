/*
 * Writes named values to the Windows registry through IRegistry, bound as a singleton in its own
 * Ninject kernel. Each write opens the plug-in's key under HKEY_CURRENT_USER, creating it when
 * absent, sets the value and closes the key.
 */
using Microsoft.Win32;
using Ninject;
using Ninject.Modules;
using NinjectKernel;

namespace RegistryManager
{
    public interface IRegistry
    {
        void WriteRegistryValue(string name, object value);
    }

    public static class RegistryDIController
    {
        private static readonly DIController<RegistryModule> DIController = new DIController<RegistryModule>();

        public static IKernel Kernel => DIController.Kernel;

        private class RegistryModule : NinjectModule
        {
            public override void Load()
            {
                Bind<IRegistry>().To<CurrentUserRegistry>().InSingletonScope();
            }
        }

        /// <summary>
        /// Values under the current user's key of the plug-in.
        /// </summary>
        private class CurrentUserRegistry : IRegistry
        {
            private const string PluginKey = @"Software\SailPlayPlugin";

            public void WriteRegistryValue(string name, object value)
            {
                // CreateSubKey opens the key when it already exists, so repeated writes reuse it;
                // using releases the handle after each write.
                using (var key = Registry.CurrentUser.CreateSubKey(PluginKey))
                    key.SetValue(name, value);
            }
        }
    }
}

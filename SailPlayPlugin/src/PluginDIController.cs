using Ninject;
using NinjectKernel;
using SailPlayPlugin.Modules;

namespace SailPlayPlugin
{
    /// <summary>
    /// The front's services and the SailPlay ping for the plug-in's workers and view models.
    /// </summary>
    public static class PluginDIController
    {
        private static readonly DIController<PluginDIModule> DIController = new DIController<PluginDIModule>();

        public static IKernel Kernel => DIController.Kernel;
    }
}

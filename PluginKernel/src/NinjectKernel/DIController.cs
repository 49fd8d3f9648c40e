using Ninject;
using Ninject.Modules;

namespace NinjectKernel
{
    /// <summary>
    /// Holds one kernel built from one TModule; the kernel is built on first use.
    /// </summary>
    public class DIController<TModule> where TModule : NinjectModule, new()
    {
        private readonly object sync = new object();
        private IKernel kernel;

        public IKernel Kernel
        {
            get
            {
                lock (sync)
                    return kernel ?? (kernel = new StandardKernel(new TModule()));
            }
        }

        /// <summary>
        /// Builds the kernel afresh, so singletons are loaded again on their next resolution.
        /// </summary>
        public void ResetNinjectModule()
        {
            lock (sync)
                kernel = new StandardKernel(new TModule());
        }
    }
}

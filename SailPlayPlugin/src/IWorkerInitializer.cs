/*
 * Declares only a Dispose method, without inheriting IDisposable.
 */
namespace SailPlayPlugin
{
    internal interface IWorkerInitializer
    {
        void Dispose();
    }
}

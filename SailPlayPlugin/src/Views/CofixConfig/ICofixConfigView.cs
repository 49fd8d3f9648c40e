/*
 * Empty interface that tags the CofixConfig view; it adds no members to IView.
 */
namespace SailPlayPlugin.Views.CofixConfig
{
    public interface ICofixConfigView : IView
    {
    }
}

/*
 * Marker view interface for the action selector, adding nothing to IView.
 */
namespace SailPlayPlugin.Views.ActionSelector
{
    public interface IActionSelectorView : IView
    {
    }
}

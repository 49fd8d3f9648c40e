/*
 * Lists window-like members (showing, hiding, dialogs, state, data context, Dispatcher) so a view
 * can be driven without a concrete Window type.
 */
using System.Windows;
using System.Windows.Threading;

namespace SailPlayPlugin.Views
{
    public interface IView
    {
        object DataContext { get; set; }

        WindowState WindowState { get; set; }

        Dispatcher Dispatcher { get; }

        void Show();

        void Hide();

        bool? ShowDialog();

        void Close();
    }
}

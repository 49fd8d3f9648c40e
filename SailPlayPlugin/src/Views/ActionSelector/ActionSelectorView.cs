/*
 * Exposes this WPF window through the IView interface. Each IView member is implemented explicitly
 * and passes straight through to the matching Window member.
 */
using System.Windows;
using System.Windows.Threading;

namespace SailPlayPlugin.Views.ActionSelector
{
    /// <summary>
    /// Логика взаимодействия для ActionSelectorView.xaml
    /// </summary>
    public partial class ActionSelectorView : Window, IActionSelectorView, IView
    {
        public ActionSelectorView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }

        WindowState IView.WindowState
        {
            get => WindowState;
            set => WindowState = value;
        }

        /// <summary>
        /// Callers use this Dispatcher to marshal window changes onto the UI thread.
        /// </summary>
        Dispatcher IView.Dispatcher => Dispatcher;

        void IView.Show()
        {
            Show();
        }

        void IView.Hide()
        {
            Hide();
        }

        bool? IView.ShowDialog()
        {
            return ShowDialog();
        }

        void IView.Close()
        {
            Close();
        }
    }
}

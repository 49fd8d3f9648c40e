/*
 * Hosts the SMS code window: each call builds a fresh view model from the phone and callback,
 * shows the window modally on its dispatcher and, once it closes, returns whether the view model
 * accepted the code.
 */
using System.Windows;
using Resto.Front.Api.UI;

    namespace SailPlayPlugin.Views.SMSKeyboard
    {
        /// <summary>
        /// Логика взаимодействия для SMSKeyboardView.xaml
        /// </summary>
        public partial class SMSKeyboardView : Window, IView
        {
            public SMSKeyboardView()
            {
                InitializeComponent();
            }

            public bool ShowDialog(string phone, IViewManager viewManager, System.Action<bool> onValueChange = null)
            {
                DataContext = new SMSKeyboardViewModel(phone, viewManager, onValueChange);
                this.Dispatcher.Invoke(() => ShowDialog());
                return (DataContext as SMSKeyboardViewModel).IsCorrectSmsCode;
            }
        }
    }

/*
 * Runs a chain of modal views as one session on the WPF dispatcher. StartSession shows each view
 * from the pending generator in a loop. ShowView either starts that loop or, when a view is open,
 * stores the next generator and closes the current view. CloseSession clears the generator, so the
 * loop ends once the open view closes.
 */
using System;
using System.Reactive.Linq;
using SailPlayPlugin.Views;

    namespace SailPlayPlugin
    {
        class ViewController : IViewController
        {
            /// <summary>
            /// The next view to show; the session loop runs again only while this is set when a
            /// dialog returns.
            /// </summary>
            private Func<IView> _viewGenerator;
            public IView CurrentView { get; private set; }

            public void ShowView(Func<IView> viewGenerator)
            {
                if (CurrentView is null)
                    StartSession(viewGenerator);
                else
                {
                    _viewGenerator = viewGenerator;
                    // Cleared on the UI thread before the session loop can show the next view.
                    CurrentView.Dispatcher.Invoke(() =>
                    {
                        CurrentView.Close();
                        CurrentView = null;
                    });
                    Console.WriteLine("View switched");
                }
            }

            public void CloseSession()
            {
                _viewGenerator = null;
                if (CurrentView == null)
                    return;

                CurrentView.Dispatcher.Invoke(() =>
                {
                    CurrentView.Close();
                });
                CurrentView = null;
            }

            public void StartSession(Func<IView> viewGenerator)
            {
                Console.WriteLine("Session started");
                _viewGenerator = viewGenerator;

                do
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        CurrentView = _viewGenerator.Invoke();
                        // Cleared before the dialog blocks, so only a ShowView made during the
                        // dialog queues another view.
                        _viewGenerator = null;
                        CurrentView.ShowDialog();
                        CurrentView = null;
                    });
                } while (!(_viewGenerator is null));

                Console.WriteLine("Session closed");
            }
        }
    }

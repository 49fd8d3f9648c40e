using System;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using LogManager;
using ConfigManager;
using ConfigManager.Models;
using System.Windows;
using Ninject;
using NinjectKernel;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Orders;
using Clients;
using Clients.SailPlayClients;
using Clients.SailPlayClients.Models;
using CacheManager;

namespace SailPlayPlugin.Views
{
    public abstract class BaseViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Default argument fills in the calling property's name, so setters may call this without
        /// arguments.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            Console.WriteLine($"OnPropertyChanged -> {prop}");
        }

        /// <summary>
        /// Hiding minimizes instead of closing, so a modal dialog keeps its session running.
        /// </summary>
        public void WindowHide(Window window)
        {
            if ( window == null ) throw new ArgumentNullException(nameof(window));
            window.WindowState = WindowState.Minimized;
        }

        public void WindowUnhide(Window window)
        {
            if ( window == null ) throw new ArgumentNullException(nameof(window));
            window.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Each access resolves from the kernel again, so callers get whatever the current binding
        /// returns rather than a value kept at construction.
        /// </summary>
        public ISailPlayConfig SailPlayConfig => ConfigDIController.Kernel.Get<ISailPlayConfig>();

        public IPromocodeClient PromocodeClient => ClientsDIController.Kernel.Get<IPromocodeClient>();

        public IPurchaseClient PurchaseClient => ClientsDIController.Kernel.Get<IPurchaseClient>();

        public ISenderClient SenderClient => ClientsDIController.Kernel.Get<ISenderClient>();

        public IUserClient UserClient => ClientsDIController.Kernel.Get<IUserClient>();

        public INotificationService NotificationService => PluginDIController.Kernel.Get<INotificationService>();

        /// <summary>
        /// Settable so each view model can use the operation service it was given, not a global
        /// one.
        /// </summary>
        public IOperationService OperationService { get; set; }

        public IPing Ping => PluginDIController.Kernel.Get<IPing>();

        public ICache Cache => CacheDIController.Kernel.Get<ICache>();

        /// <summary>
        /// The on-screen keyboard, with the window minimized meanwhile when there is one; a keyboard
        /// closed without input keeps the old text.
        /// </summary>
        protected string ShowKeyboard(IViewManager viewManager, IView view, string title, string text, int maxLength)
        {
            if (view != null) SetMinimized(view, true);
            try
            {
                return viewManager.ShowKeyboard(title, text, false, maxLength) ?? text;
            }
            finally
            {
                if (view != null) SetMinimized(view, false);
            }
        }

        /// <summary>
        /// Kept apart so that no WPF type is touched when there is no view.
        /// </summary>
        private static void SetMinimized(IView view, bool minimized) =>
            view.Dispatcher.Invoke(() => view.WindowState = minimized ? WindowState.Minimized : WindowState.Normal);

        /// <summary>
        /// True when SailPlay did the request; otherwise its message, or that it did not answer, is
        /// shown.
        /// </summary>
        protected static bool IsDone(SailPlayResponce response, IViewManager viewManager)
        {
            if (response?.Status == SailPlayResponceEnum.Done)
                return true;
            viewManager.ShowErrorPopup(response?.Message ?? "SailPlay недоступен");
            return false;
        }

        /// <summary>
        /// Opens the next view; a failure is only logged, so the command's own work stands.
        /// </summary>
        protected void Navigate(Action show)
        {
            try
            {
                show();
            }
            catch (Exception ex)
            {
                LogDIController.GetLogger(GetType().Name).Error(ex, ex.Message);
            }
        }

    }
}

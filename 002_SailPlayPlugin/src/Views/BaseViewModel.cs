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

    }
}

using System;
using Clients.SailPlayClients;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.Views.SMSKeyboard;

namespace SailPlayPlugin.Views.GuestCheckin
{
    /// <summary>
    /// Finds the guest by phone, after the SMS code when the config asks for it, and opens the profile.
    /// </summary>
    public class GuestCheckinViewModel : BaseViewModel
    {
        private readonly Guid orderId;
        private readonly IViewManager viewManager;

        public GuestCheckinViewModel(Guid orderId, IViewManager viewManager, IOperationService operationService)
        {
            this.orderId = orderId;
            this.viewManager = viewManager;
            OperationService = operationService;
        }

        public string Phone { get; private set; }

        public RelayCommand<IView> PhoneKeyboardCommand => new RelayCommand<IView>(view =>
        {
            Phone = ShowKeyboard(viewManager, view, "Введите телефон гостя", Phone, 12);
            OnPropertyChanged(nameof(Phone));
        });

        public RelayCommand<IView> CheckinCommand => new RelayCommand<IView>(view =>
        {
            if (!Ping.Ping())
            {
                viewManager.ShowErrorPopup("SailPlay недоступен");
                return;
            }
            if (IsDone(UserClient.GetUser(new(Enums.UserIdParam.UserPhone, Phone)), viewManager)
                && (!SailPlayConfig.IsEnabledPhoneCheckinSmsVerefication || ConfirmSms(view)))
                Navigate(() => WindowDIController.ShowGuestProfileView(Phone, viewManager, OperationService, orderId));
        });

        public RelayCommand<IView> BackCommand => new RelayCommand<IView>(view =>
            Navigate(() => WindowDIController.ShowActionSelectorView(orderId, viewManager, OperationService)));

        /// <summary>
        /// The SMS code dialog, built on the UI thread; true when the right code was typed.
        /// </summary>
        private bool ConfirmSms(IView view) =>
            view.Dispatcher.Invoke(() => new SMSKeyboardView().ShowDialog(Phone, viewManager));
    }
}

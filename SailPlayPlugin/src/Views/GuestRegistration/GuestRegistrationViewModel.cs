/*
 * Backs the guest registration window. The two keyboard commands fill Phone and Name through the
 * base class's ShowKeyboard helper, and RegisterCommand sends both to UserClient.AddUser with the
 * phone as the guest's identifier. When IsDone returns true for that result, the command navigates
 * to the guest profile for the same phone and passes on the order id unchanged, even when it is
 * null. Each command property builds a new RelayCommand every time it is read.
 */
using System;
using Clients.SailPlayClients;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.Views.GuestRegistration
{
    /// <summary>
    /// A phone and a name make a new SailPlay guest, whose profile is opened next.
    /// </summary>
    public class GuestRegistrationViewModel : BaseViewModel
    {
        private readonly Guid? orderId;
        private readonly IViewManager viewManager;

        public GuestRegistrationViewModel(IOperationService operationService, Guid? orderId, IViewManager viewManager)
        {
            OperationService = operationService;
            this.orderId = orderId;
            this.viewManager = viewManager;
        }

        public string Phone { get; private set; }

        public string Name { get; private set; }

        public RelayCommand<IView> PhoneKeyboardCommand => new RelayCommand<IView>(view =>
        {
            Phone = ShowKeyboard(viewManager, view, "Введите телефон гостя", Phone, 12);
            // Phone has a private auto setter that raises nothing, so a bound view only shows the
            // typed value after this call.
            OnPropertyChanged(nameof(Phone));
        });

        public RelayCommand<IView> NameKeyboardCommand => new RelayCommand<IView>(view =>
        {
            Name = ShowKeyboard(viewManager, view, "Введите имя гостя", Name, 50);
            OnPropertyChanged(nameof(Name));
        });

        public RelayCommand<IView> RegisterCommand => new RelayCommand<IView>(view =>
        {
            if (IsDone(UserClient.AddUser(new(Enums.UserIdParam.UserPhone, Phone), Name), viewManager))
                Navigate(() => WindowDIController.ShowGuestProfileView(Phone, viewManager, OperationService, orderId));
        });
    }
}

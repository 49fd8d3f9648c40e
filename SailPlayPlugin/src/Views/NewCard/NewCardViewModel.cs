/*
 * Backs the new card window. Keyboard commands fill Phone and CardNumber, and AttachCommand asks
 * UserClient.AddCard to attach the card to the guest found by that phone. Only when IsDone returns
 * true does the command move on to the guest profile for the phone, carrying the order id. Each
 * command property builds a new RelayCommand on every read.
 */
using System;
using Clients.SailPlayClients;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.Views.NewCard
{
    /// <summary>
    /// Attaches a card number to the guest with the given phone, then opens the guest's profile.
    /// </summary>
    public class NewCardViewModel : BaseViewModel
    {
        private readonly Guid orderId;
        private readonly IViewManager viewManager;

        public NewCardViewModel(IOperationService operationService, Guid orderId, IViewManager viewManager)
        {
            OperationService = operationService;
            this.orderId = orderId;
            this.viewManager = viewManager;
        }

        public string Phone { get; private set; }

        public string CardNumber { get; private set; }

        public RelayCommand<IView> PhoneKeyboardCommand => new RelayCommand<IView>(view =>
        {
            Phone = ShowKeyboard(viewManager, view, "Введите телефон гостя", Phone, 12);
            OnPropertyChanged(nameof(Phone));
        });

        public RelayCommand<IView> CardNumberKeyboardCommand => new RelayCommand<IView>(view =>
        {
            CardNumber = ShowKeyboard(viewManager, view, "Введите номер карты", CardNumber, 20);
            // The setter raises no change event, so this call is what brings the new card number
            // to the view's binding.
            OnPropertyChanged(nameof(CardNumber));
        });

        public RelayCommand<IView> AttachCommand => new RelayCommand<IView>(view =>
        {
            // When IsDone returns false nothing else happens, so the typed phone and card number
            // stay for another attempt.
            if (IsDone(UserClient.AddCard(new(Enums.UserIdParam.UserPhone, Phone), CardNumber), viewManager))
                Navigate(() => WindowDIController.ShowGuestProfileView(Phone, viewManager, OperationService, orderId));
        });
    }
}

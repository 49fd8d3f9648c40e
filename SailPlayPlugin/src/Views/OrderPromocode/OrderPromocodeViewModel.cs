/*
 * Lets the cashier type a promocode for an order. ApplyCommand checks the code with
 * PromocodeClient.GetPromocode. Only when IsDone returns true does it store the code in Cache
 * under the order id, where OrderGuestInfoViewModel reads it back, and then return to the action
 * selector.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.Views.OrderPromocode
{
    /// <summary>
    /// A promocode that SailPlay accepts is kept for the order.
    /// </summary>
    public class OrderPromocodeViewModel : BaseViewModel
    {
        private readonly Guid orderId;
        private readonly IViewManager viewManager;

        public OrderPromocodeViewModel(Guid orderId, IViewManager viewManager, IOperationService operationService)
        {
            this.orderId = orderId;
            this.viewManager = viewManager;
            OperationService = operationService;
        }

        public string Promocode { get; private set; }

        public RelayCommand<IView> PromocodeKeyboardCommand => new RelayCommand<IView>(view =>
        {
            Promocode = ShowKeyboard(viewManager, view, "Введите промокод", Promocode, 30);
            OnPropertyChanged(nameof(Promocode));
        });

        public RelayCommand<IView> ApplyCommand => new RelayCommand<IView>(view =>
        {
            if (!IsDone(PromocodeClient.GetPromocode(Promocode), viewManager))
                return;
            // Storing comes only after the check, so a refused code never replaces the one already
            // kept for the order.
            Cache.SetOrderPromocode(orderId, Promocode);
            Navigate(() => WindowDIController.ShowActionSelectorView(orderId, viewManager, OperationService));
        });
    }
}

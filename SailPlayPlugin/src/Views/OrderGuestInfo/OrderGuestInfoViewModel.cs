/*
 * Shows the guest phone and the promocode that Cache holds for one order. Both are read once in
 * the constructor, so later cache changes appear only in a newly built view model. BackCommand
 * returns to the action selector for the same order.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.Views.OrderGuestInfo
{
    /// <summary>
    /// The guest and the promocode kept for the order.
    /// </summary>
    public class OrderGuestInfoViewModel : BaseViewModel
    {
        private readonly Guid orderId;
        private readonly IViewManager viewManager;

        public OrderGuestInfoViewModel(Guid orderId, IViewManager viewManager, IOperationService operationService)
        {
            this.orderId = orderId;
            this.viewManager = viewManager;
            OperationService = operationService;
            Phone = Cache.GetOrderGuest(orderId);
            Promocode = Cache.GetOrderPromocode(orderId);
        }

        public string Phone { get; }

        public string Promocode { get; }

        public RelayCommand<IView> BackCommand => new RelayCommand<IView>(view =>
            Navigate(() => WindowDIController.ShowActionSelectorView(orderId, viewManager, OperationService)));
    }
}

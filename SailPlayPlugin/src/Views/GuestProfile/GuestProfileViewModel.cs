using System;
using Clients.SailPlayClients;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.Views.GuestProfile
{
    /// <summary>
    /// The guest's SailPlay name and points; the guest can be bound to the order.
    /// </summary>
    public class GuestProfileViewModel : BaseViewModel
    {
        private readonly Guid? orderId;
        private readonly IViewManager viewManager;

        public GuestProfileViewModel(string phone, Guid? orderId, IViewManager viewManager, IOperationService operationService)
        {
            Phone = phone;
            this.orderId = orderId;
            this.viewManager = viewManager;
            OperationService = operationService;
            var response = UserClient.GetUser(new(Enums.UserIdParam.UserPhone, phone));
            if (!IsDone(response, viewManager))
                return;
            Name = response.User.Name;
            Points = response.User.Points;
        }

        public string Phone { get; }

        public string Name { get; }

        public decimal Points { get; }

        /// <summary>
        /// Only when the profile was opened for an order.
        /// </summary>
        public RelayCommand<IView> BindCommand => new RelayCommand<IView>(view =>
        {
            Cache.SetOrderGuest(orderId.Value, Phone);
            Navigate(() => WindowDIController.ShowOrderGuestInfoView(orderId.Value, viewManager, OperationService));
        }, view => orderId.HasValue);
    }
}

/*
 * Listens to the front's order changes from construction until Dispose and turns two of them into
 * SailPlay purchase calls. A close sends a new purchase for the order's result sum with IsActivate
 * set, tagged with the guest phone cached for the order; a deletion cancels the purchase by the
 * same number text. Errors on one change are logged so later changes are still handled.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using CacheManager;
using Clients;
using Clients.SailPlayClients;
using Clients.SailPlayClients.Models;
using LogManager;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Handlers.Events.Order
{
    /// <summary>
    /// A closed order registers its SailPlay purchase, with the order's guest when there is one;
    /// a deleted order cancels it. Deliveries have their own handler.
    /// </summary>
    public class OrderEventsHandler : IDisposable
    {
        private readonly ILogger Logger = LogDIController.GetLogger(nameof(OrderEventsHandler));
        private readonly IDisposable subscription;

        private IPurchaseClient PurchaseClient => ClientsDIController.Kernel.Get<IPurchaseClient>();

        public OrderEventsHandler()
        {
            subscription = PluginContext.Notifications.OrderChanged
                .Where(item => item.Entity is not IDeliveryOrder)
                .Subscribe(item => OnOrderChanged(item.Entity));
        }

        private void OnOrderChanged(IOrder order)
        {
            try
            {
                // Number and id together, such as "15 / <id>", name the purchase in both create
                // and delete, so the two must use one format.
                var number = $"{order.Number} / {order.Id}";
                if (order.Status == OrderStatus.Closed)
                {
                    var parameters = new Dictionary<Enums.CreatePurchaseParam, object>
                    {
                        { Enums.CreatePurchaseParam.PurchaseNumber, number },
                        { Enums.CreatePurchaseParam.PurchaseSum, order.ResultSum },
                        { Enums.CreatePurchaseParam.IsActivate, 1 },
                    };
                    // No cached guest makes the purchase anonymous.
                    var phone = CacheDIController.Kernel.Get<ICache>().GetOrderGuest(order.Id);
                    var responce = PurchaseClient.CreatePurchase(parameters,
                        phone == null ? null : new UserIdentifier(Enums.UserIdParam.UserPhone, phone));
                    // A null answer, as when the purchase was saved for resending, logs blank
                    // status and message.
                    Logger.Info($"Покупка {number}: {responce?.Status} {responce?.Message}");
                }
                else if (order.Status == OrderStatus.Deleted)
                {
                    var responce = PurchaseClient.DeletePurchase(number);
                    Logger.Info($"Отмена покупки {number}: {responce?.Status} {responce?.Message}");
                }
            }
            catch (Exception e)
            {
                // Catching here keeps an error on one order from escaping into the notification
                // stream.
                Logger.Error(e, e.Message);
            }
        }

        public void Dispose()
        {
            // Stops receiving changes; nothing is handled after this.
            subscription.Dispose();
        }
    }
}

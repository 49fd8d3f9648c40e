/*
 * Watches delivery orders and registers a purchase through the purchase client for each delivery
 * that passes IsNorvimexDelivery, passing the value DeliveryClient returns as the purchase sum.
 * The constructor seeds the list of handled delivery IDs from the orders that already exist, so
 * deliveries present at start are skipped. When authentication data is available, the constructor
 * copies its token and API URL into the shared client config and checks the token. A before-delete
 * hook removes the matching purchase when an order is deleted. Dispose releases both
 * subscriptions.
 */
using CofixDeliveryClient.Clients;
using CofixDeliveryClient.Extensions;
using CofixDeliveryClient.Models;
using ConfigManager;
using LogManager;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Users;
using Resto.Front.Api.UI;
using RestSharp;
using SailPlayPlugin.Extensions;
using SailPlayPlugin.Helpers;
using SailPlayPlugin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Windows;
using IOrder = Resto.Front.Api.Data.Orders.IOrder;
using IDeliveryOrder = Resto.Front.Api.Data.Orders.IDeliveryOrder;
using EntityChangedEventArgs = Resto.Front.Api.Data.Common.EntityChangedEventArgs<Resto.Front.Api.Data.Orders.IDeliveryOrder>;
using Clients.SailPlayClients;
using Clients.SailPlayClients.Extensions;
using Clients.SailPlayClients.Models;
using DeliveryOrder = Resto.Front.Api.Data.Orders.IDeliveryOrder;
using Clients;

namespace SailPlayPlugin.Handlers.IikoNotifications
{
    public class NewDeliveryHandler : IDisposable
    {
        /// <summary>
        /// Holds delivery IDs already processed or present at start. The notification filter reads
        /// this list and the change handler appends to it, so later changes to a delivery are
        /// filtered out.
        /// </summary>
        private readonly List<Guid> SendedOrderIds;

        private readonly IDisposable subscription;
        private readonly IDisposable deleteOrderSubscription;
        private readonly ILogger Logger;
        private readonly ICofixClientConfig NorvimexClientConfig;

        /// <summary>
        /// Resolved from the kernel on every access instead of being held in a field.
        /// </summary>
        private IPurchaseClient PurchaseClient => ClientsDIController.Kernel.Get<IPurchaseClient>();

        internal NewDeliveryHandler()
        {
            SendedOrderIds = PluginContext.Operations.GetOrders().OfType<IDeliveryOrder>().Select(item => item.DeliveryId).ToList();
            Logger = LogManager.LogDIController.GetLogger(nameof(NewDeliveryHandler));

            var tokenData = new CyvorixAuthorizationHelper().TryGetAuthenticationData();
            NorvimexClientConfig = ConfigDIController.Kernel.Get<ICofixClientConfig>();
            // Without authentication data, the config keeps whatever token and URL it already
            // held.
            if (tokenData != null)
            {
                Logger.Info("Authorization token received");
                Logger.Info($"HostTerminalsGroupID: {PluginContext.Operations.GetHostTerminalsGroup().Id}");
                NorvimexClientConfig.AccessToken = tokenData.AccessToken;
                NorvimexClientConfig.ApiUrl = tokenData.ApiUrl;

                var result = CyvorixAuthorizationHelper.CheckToken(NorvimexClientConfig, Logger);
                Logger.Info($"Check Token result: {result.StatusCode}");
                // Only a NotFound status is treated as the expected result, and any other status
                // is logged as an error; construction continues in both cases.
                if (result.StatusCode != HttpStatusCode.NotFound)
                    Logger.GetSerilogLogger().Error("Incorrect token TerminalId:{TerminalId} {@RestResponse}", PluginContext.Operations.GetHostTerminalsGroup().Id, result);
            }

            // The handler runs only for changes to deliveries not yet in SendedOrderIds.
            subscription = PluginContext.Notifications
                    .DeliveryOrderChanged
                    .Where(item => SendedOrderIds.Contains(item.Entity.DeliveryId) is false)
                    .Subscribe(DeliveryOrderChangedHandle);
            deleteOrderSubscription = PluginContext.Notifications.SubscribeOnBeforeDeleteOrder(OnDeleteOrder);
        }

        /// <summary>
        /// Deletes the purchase stored under the same "Number / DeliveryId" key used at creation.
        /// OperationCanceledException is rethrown to the caller, while any other exception is
        /// logged and swallowed.
        /// </summary>
        private void OnDeleteOrder(IOrder order, IViewManager viewManager)
        {
            try
            {
                if (order is IDeliveryOrder deliveryOrder)
                {
                    if (deliveryOrder.IsNorvimexDelivery() is false) return;
                    var responce = PurchaseClient.DeletePurchase($"{deliveryOrder.Number} / {deliveryOrder.DeliveryId}");

					// If failed to cancel purchase; a purchase that was not found lets the deletion continue
					if (responce is null || responce.Status is not SailPlayResponceEnum.Done && responce.Message?.Contains("Purchase not found") is not true)
					{
						// Reached when there is no response at all, or when the status is not Done
						// and the message lacks the not-found text; && binds before ||, so a null
						// response alone is enough.
						viewManager.ShowErrorPopup("Не удалось получить доступ к SailPlay для окончательного удаления.\nПовторите попытку позже.");
						throw new OperationCanceledException();
                    }
				}
            }
            catch (OperationCanceledException)
            {
                // Rethrown so the cancellation reaches the caller instead of being swallowed by
                // the general catch below.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Операция отмены заказа завершилась ошибкой");
            }
        }

        /// <summary>
        /// Takes the phone number from IClient; Because it was not that easy to find the user any other ways
        /// </summary>
        /// <param name="arg"></param>
        private void DeliveryOrderChangedHandle(EntityChangedEventArgs arg)
        {
            try
            {
                if (arg.Entity.IsNorvimexDelivery())
                {
                    // A null result means no purchase is created for this delivery.
                    var calcId = new DeliveryClient(Logger.GetSerilogLogger(), NorvimexClientConfig).GetDeliveryCalcId(arg.Entity.DeliveryId);
                    if (calcId != null)
                    {
                        var attributes = arg.Entity.GetValueOfOrderAttributes();
						// Takes the client's main phone with '+' removed, so "+1234" becomes
						// "1234"; any missing link in the chain gives null.
						string phoneNumber = arg.Entity?.Client?.Phones?.FirstOrDefault(item => item.IsMain)?.Value?.Replace("+", "");
						// With no usable phone, the purchase is created without a user identifier;
						// otherwise the phone is passed as the user.
						if (string.IsNullOrWhiteSpace(phoneNumber))
						{
							PurchaseClient.CreatePurchase(new Dictionary<Enums.CreatePurchaseParam, object>()
							{
								{ Enums.CreatePurchaseParam.PurchaseNumber, $"{arg.Entity.Number} / {arg.Entity.DeliveryId}" },
								{ Enums.CreatePurchaseParam.PurchaseSum, calcId },
								{ Enums.CreatePurchaseParam.IsActivate, 1 },
								{ Enums.CreatePurchaseParam.Params, attributes },
                            });
						}
						else
						{
							PurchaseClient.CreatePurchase(new Dictionary<Enums.CreatePurchaseParam, object>()
							{
								{ Enums.CreatePurchaseParam.PurchaseNumber, $"{arg.Entity.Number} / {arg.Entity.DeliveryId}" },
								{ Enums.CreatePurchaseParam.PurchaseSum, calcId },
								{ Enums.CreatePurchaseParam.IsActivate, 1 },
								{ Enums.CreatePurchaseParam.Params, attributes },
							}, new(Enums.UserIdParam.UserPhone, phoneNumber));
						}
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
            }
            finally
            {
                // Runs even after an exception or a null calc id, so a delivery that failed is
                // never retried on later changes.
                SendedOrderIds.Add(arg.Entity.DeliveryId);
            }
        }

        public void Dispose()
        {
            subscription.Dispose();
            deleteOrderSubscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}

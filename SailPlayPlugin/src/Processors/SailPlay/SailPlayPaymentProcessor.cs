/*
 * Turns front payments of the SailPlay type into point changes for the guest cached for the order.
 * Pay writes off the paid sum, only when bonus write-off is enabled in the config; ReturnPayment
 * adds the same sum back. Every refusal is a PaymentActionFailedException carrying a text for the
 * cashier.
 */
using System;
using CacheManager;
using Clients;
using Clients.SailPlayClients;
using Clients.SailPlayClients.Models;
using ConfigManager;
using ConfigManager.Models;
using LogManager;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;

namespace Processors.SailPlay
{
    /// <summary>
    /// Pays with the SailPlay payment type by writing off the points of the order's guest, and
    /// gives them back on a refund.
    /// </summary>
    internal class SailPlayPaymentProcessor : IPaymentProcessor
    {
        private readonly ILogger Logger = LogDIController.GetLogger(nameof(SailPlayPaymentProcessor));

        /// <summary>
        /// Same name that GetSailPlayPaymentType looks for.
        /// </summary>
        public string PaymentSystemKey => BuildInfo.SailPlayTypesName;

        /// <summary>
        /// Disposing the result takes the processor back from the front.
        /// </summary>
        public static IDisposable Register() => PluginContext.Integration.RegisterPaymentProcessor(new SailPlayPaymentProcessor());

        public void Pay(decimal sum, IOrder order)
        {
            if (!ConfigDIController.Kernel.Get<ISailPlayConfig>().EnabledBonusWriteOff)
                throw new PaymentActionFailedException("Списание баллов SailPlay отключено");
            // Points match money one to one: paying 200 writes off 200 points.
            ChangePoints(order, -sum);
        }

        /// <summary>
        /// Refunds skip the write-off setting, so a payment made before it was turned off can still
        /// be returned.
        /// </summary>
        public void ReturnPayment(decimal sum, IOrder order) => ChangePoints(order, sum);

        private void ChangePoints(IOrder order, decimal delta)
        {
            var phone = CacheDIController.Kernel.Get<ICache>().GetOrderGuest(order.Id)
                ?? throw new PaymentActionFailedException("К заказу не привязан гость SailPlay");
            var responce = ClientsDIController.Kernel.Get<IUserClient>()
                .ChangePoints(new(Enums.UserIdParam.UserPhone, phone), delta, $"{order.Number} / {order.Id}");
            // No answer and an error status both refuse the operation; SailPlay's message goes
            // into the exception when present.
            if (responce?.Status is not SailPlayResponceEnum.Done)
                throw new PaymentActionFailedException(responce?.Message ?? "SailPlay недоступен");
            Logger.Info($"Баллы гостя {phone} изменены на {delta} по заказу {order.Number}");
        }
    }
}

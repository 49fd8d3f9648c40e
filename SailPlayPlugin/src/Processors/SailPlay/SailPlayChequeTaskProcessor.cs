/*
 * Gives the front one cheque line with the current SailPlay points of the order's guest, read from
 * SailPlay while the cheque is built. Register returns the front's registration handle, and any
 * failure yields no line instead of an error.
 */
using System;
using System.Collections.Generic;
using CacheManager;
using Clients;
using Clients.SailPlayClients;
using Clients.SailPlayClients.Models;
using LogManager;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Processors.SailPlay
{
    /// <summary>
    /// Adds the SailPlay points of the order's guest to the order's cheque.
    /// </summary>
    internal class SailPlayChequeTaskProcessor : IChequeTaskProcessor
    {
        private readonly ILogger Logger = LogDIController.GetLogger(nameof(SailPlayChequeTaskProcessor));

        public static IDisposable Register() => PluginContext.Integration.RegisterChequeTaskProcessor(new SailPlayChequeTaskProcessor());

        public IEnumerable<string> GetChequeLines(IOrder order)
        {
            var lines = new List<string>();
            try
            {
                var phone = CacheDIController.Kernel.Get<ICache>().GetOrderGuest(order.Id);
                // Orders without a cached guest get no lines and make no SailPlay call.
                if (phone == null)
                    return lines;
                var responce = ClientsDIController.Kernel.Get<IUserClient>().GetUser(new(Enums.UserIdParam.UserPhone, phone));
                // A null answer or an error status logs a warning in place of the line.
                if (responce?.Status is SailPlayResponceEnum.Done)
                    lines.Add($"Баллы SailPlay: {responce.User.Points}");
                else
                    Logger.Warning($"Баллы гостя {phone} не получены: {responce?.Message}");
            }
            catch (Exception e)
            {
                // Errors are logged and the lines gathered so far are returned, so an exception
                // never leaves this method.
                Logger.Error(e, e.Message);
            }
            return lines;
        }
    }
}

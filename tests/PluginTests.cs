using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CacheManager;
using Handlers.Events.Order;
using Ninject;
using Processors.SailPlay;
using Resto.Front.Api.Exceptions;
using SailPlayPlugin.Workers;
using Xunit;

namespace SailPlayPlugin.Tests
{
    public class PluginTests : IDisposable
    {
        private readonly TestEnvironment env = new TestEnvironment();

        private readonly ICache cache = CacheDIController.Kernel.Get<ICache>();

        public void Dispose() => env.Dispose();

        private static string ReadLog()
        {
            // The logger keeps the file open for writing, so reading needs FileShare.ReadWrite.
            using (var stream = new FileStream(Path.Combine("Logs", "SailPlayPlugin.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(stream).ReadToEnd();
        }

        private void Raise(Plugin plugin, string handler) =>
            typeof(Plugin).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, new object[] { env.Front, env.Front });

        [Fact]
        public void CafeSessionClosingClearsTheCacheAndOpeningLogsItsChecks()
        {
            var order = env.Front.CreateOrder((env.Coffee, 1));
            cache.SetOrderGuest(order.Id, "79001112233");
            using (var plugin = new Plugin())
            {
                Raise(plugin, "OnCafeSessionClosing");
                Assert.Null(cache.GetOrderGuest(order.Id));

                var logLength = ReadLog().Length;
                Raise(plugin, "OnCafeSessionOpening");
                // Only the text written by the opening handler is checked, from the length read
                // before it.
                var log = ReadLog().Substring(logLength);
                Assert.Contains("Удалось получить учетку плагина по пинкоду", log);
                Assert.Contains("Удалось получить бонусный тип оплаты SailPlay", log);
                Assert.Contains("Удалось получить скидочный тип оплаты SailPlay", log);
                Assert.Contains("\"Name\": \"Cash\"", log);
            }
        }

        [Fact]
        public void UpdateNotificationAddsAnErrorOnlyForAnotherVersion()
        {
            using (new UpdateNotificationWorker(false))
                Assert.Empty(env.Front.ErrorMessages);

            env.Server.Data.PluginVersion = "2.1.0.1";
            using (new UpdateNotificationWorker(false))
                Assert.Single(env.Front.ErrorMessages);
        }

        [Fact]
        public void PaymentProcessorWritesOffAndReturnsTheGuestsPoints()
        {
            var order = env.Front.CreateOrder((env.Coffee, 1));
            using (SailPlayPaymentProcessor.Register())
            {
                // Without a guest bound to the order the payment fails.
                Assert.Throws<PaymentActionFailedException>(() => env.Front.Pay(order, "SailPlay", 100));

                cache.SetOrderGuest(order.Id, "79001112233");
                env.Front.Pay(order, "SailPlay", 100);
                // Paying 100 takes 100 points from the guest's 500, returning the payment gives
                // them back, and 501 is more than the guest has.
                Assert.Equal(400, env.Server.Data.Guests[0].Points);
                env.Front.ReturnPayment(order, "SailPlay");
                Assert.Equal(500, env.Server.Data.Guests[0].Points);
                Assert.Throws<PaymentActionFailedException>(() => env.Front.Pay(order, "SailPlay", 501));

                // With write-off turned off in the config the payment fails and the points stay at
                // 500.
                env.WriteConfig(env.Server.Url, ",\"EnabledBonusWriteOff\":false");
                Assert.Throws<PaymentActionFailedException>(() => env.Front.Pay(order, "SailPlay", 100));
                Assert.Equal(500, env.Server.Data.Guests[0].Points);
            }
        }

        [Fact]
        public void ChequeProcessorAddsTheGuestsPoints()
        {
            var order = env.Front.CreateOrder((env.Coffee, 1));
            using (SailPlayChequeTaskProcessor.Register())
            {
                // The points line is printed only once a guest is bound.
                Assert.DoesNotContain(env.Front.PrintCheque(order), line => line.Contains("SailPlay"));
                cache.SetOrderGuest(order.Id, "79001112233");
                Assert.Contains("Баллы SailPlay: 500", env.Front.PrintCheque(order));
            }
        }

        [Fact]
        public void ClosedOrderRegistersItsPurchaseAndDeletedOneCancelsIt()
        {
            using (new OrderEventsHandler())
            {
                var order = env.Front.CreateOrder((env.Coffee, 2));
                cache.SetOrderGuest(order.Id, "79001112233");
                env.Front.CloseOrder(order);
                var purchase = Assert.Single(env.Server.Data.Purchases);
                // The purchase number is "Number / Id" of the order.
                Assert.Equal($"{order.Number} / {order.Id}", purchase.OrderNum);
                // Closing adds points from the purchase (500 to 620). Deleting the order cancels
                // the purchase, and the server takes the same points back.
                Assert.Equal(620, env.Server.Data.Guests[0].Points);

                env.Front.DeleteOrder(order);
                Assert.Empty(env.Server.Data.Purchases);
                Assert.Equal(500, env.Server.Data.Guests[0].Points);
            }
        }
    }
}

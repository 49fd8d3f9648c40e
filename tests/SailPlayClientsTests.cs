/*
 * Tests purchase and order-calculation clients against a local server seeded from data.json, with
 * a fresh TestEnvironment per test that xUnit disposes afterwards. Guest and promocode reach order
 * calculation through the shared cache. The last test points config at a dead port to check that
 * unanswered purchases are kept on disk and resent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CacheManager;
using Clients;
using Clients.SailPlayClients;
using Clients.SailPlayClients.Extensions;
using Clients.SailPlayClients.Models;
using Clients.SailPlayClients.Workers;
using Ninject;
using Xunit;

namespace SailPlayPlugin.Tests
{
    public class SailPlayClientsTests : IDisposable
    {
        private readonly TestEnvironment env = new TestEnvironment();

        private static IPurchaseClient Purchases => ClientsDIController.Kernel.Get<IPurchaseClient>();

        public void Dispose() => env.Dispose();

        /// <summary>
        /// Only number and sum vary; activation and the "EVO" value are the same for every test
        /// purchase.
        /// </summary>
        private static Dictionary<Enums.CreatePurchaseParam, object> Purchase(string number, decimal sum) => new()
        {
            [Enums.CreatePurchaseParam.PurchaseNumber] = number,
            [Enums.CreatePurchaseParam.PurchaseSum] = sum,
            [Enums.CreatePurchaseParam.IsActivate] = 1,
            [Enums.CreatePurchaseParam.Params] = "EVO"
        };

        [Fact]
        public void PurchasesAccrueTheGuestsPointsAndTheirDeletionTakesThemBack()
        {
            var ivan = env.Server.Data.Guests.Single(guest => guest.Phone == "79001112233");

            // The guest starts at 500 points, so an accrual of 123 on a sum of 1234 leaves 623;
            // the purchase without a user identifier accrues 0.
            var withGuest = Purchases.CreatePurchase(Purchase("1", 1234), new UserIdentifier(Enums.UserIdParam.UserPhone, ivan.Phone));
            var anonymous = Purchases.CreatePurchase(Purchase("2", 700));

            Assert.Equal((SailPlayResponceEnum.Done, 123m), (withGuest.Status, withGuest.Purchase.PointsDelta));
            Assert.Equal((SailPlayResponceEnum.Done, 0m), (anonymous.Status, anonymous.Purchase.PointsDelta));
            Assert.Equal(623, ivan.Points);
            Assert.Equal(SailPlayResponceEnum.Done, Purchases.DeletePurchase("1").Status);
            Assert.Equal(SailPlayResponceEnum.Done, Purchases.DeletePurchase("2").Status);
            // Deleting both takes the 123 back to 500 and empties the server's purchase list.
            Assert.Equal(500, ivan.Points);
            Assert.Empty(env.Server.Data.Purchases);
        }

        [Fact]
        public void DeletingAnUnknownPurchaseAnswersPurchaseNotFound()
        {
            var responce = Purchases.DeletePurchase("404");

            Assert.Equal((SailPlayResponceEnum.Error, "Purchase not found"), (responce.Status, responce.Message));
        }

        [Fact]
        public void OrderCalculationGivesTheGiftsAndTheDiscountWithTheOrdersPromocode()
        {
            var order = env.Front.CreateOrder((env.Coffee, 2));
            var cache = CacheDIController.Kernel.Get<ICache>();

            // Two coffees, no guest, no promocode: one marketing action whose reward lists the
            // cookie and a second SKU at gift price 1, and a discount of 60.
            var calc = order.DoCalcAndAdd();
            var reward = calc.PossibleMarketingActions.Single().Rewards.Single();
            Assert.Equal(new[] { env.Cookie.Id, new Guid("33333333-3333-3333-3333-333333333333") }, reward.Skus);
            Assert.Equal((1m, 60m), (reward.GiftPrice, calc.Discount));

            // Guest and promocode are stored in the cache by order id and read by the next
            // calculation, which raises the discount to 180.
            cache.SetOrderGuest(order.Id, "79004445566");
            cache.SetOrderPromocode(order.Id, "SALE10");
            Assert.Equal(180, order.DoCalcAndAdd().Discount);

            cache.SetOrderPromocode(order.Id, "NOSUCH");
            // An unknown promocode fails the whole calculation, so no marketing actions come back.
            calc = order.DoCalcAndAdd();
            Assert.Equal((SailPlayResponceEnum.Error, "Promocode not found"), (calc.Status, calc.Message));
            Assert.Empty(calc.PossibleMarketingActions);
        }

        [Fact]
        public void UnansweredPurchaseIsSavedAndSentAgainOnceTheServerAnswers()
        {
            // Nothing listens on the fresh port, so the create call gets no answer and returns
            // null.
            env.WriteConfig($"http://127.0.0.1:{TestEnvironment.FreePort()}/");
            Assert.Null(Purchases.CreatePurchase(Purchase("3", 100)));
            // The first worker run saves the request as one file without reaching the server;
            // after config points back at the server, the next run sends it and removes the file.
            new RequestsSaviorWorker(false).Elapsed();
            Assert.Single(Directory.GetFiles("SailPlayRequests"));
            Assert.Empty(env.Server.Data.Purchases);

            env.WriteConfig(env.Server.Url);
            new RequestsSaviorWorker(false).Elapsed();

            Assert.Equal("3", env.Server.Data.Purchases.Single().OrderNum);
            Assert.Empty(Directory.GetFiles("SailPlayRequests"));
        }
    }
}

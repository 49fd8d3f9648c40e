/*
 * Runs the SailPlay calculation (DoCalcAndAdd) and the edit-session extensions that add and clear
 * gifts and the discount payment against the in-memory front. Submit opens one edit session,
 * applies the given changes and submits them with the front's credentials, so each group of
 * changes is applied together. Two coffees meet one marketing action, whose single reward is a
 * cookie, while one coffee meets none.
 */
using System;
using System.Linq;
using Clients.SailPlayClients.Extensions;
using ConfigManager;
using LogManager;
using Xunit;

namespace SailPlayPlugin.Tests
{
    /// <summary>
    /// The action selector's Pay needs its window, which can't exist here: these run the
    /// calculation and the edit-session steps that Pay and Plugin's clearing take.
    /// </summary>
    public class PaymentScreenTests : IDisposable
    {
        private readonly TestEnvironment env = new TestEnvironment();

        public void Dispose() => env.Dispose();

        private void Submit(Action<Resto.Front.Api.Editors.IEditSession> change)
        {
            var session = env.Front.CreateEditSession();
            change(session);
            env.Front.SubmitChanges(env.Front.GetCredentials(), session);
        }

        [Fact]
        public void GiftsAndDiscountOfTheCalculationAreAddedAndClearedBeforeTheSelector()
        {
            var order = env.Front.CreateOrder((env.Coffee, 2));
            var calc = env.Front.GetOrderById(order.Id).DoCalcAndAdd();
            // Exactly one action with exactly one reward is expected, and its first SKU is the
            // product the gift is made from.
            var reward = calc.PossibleMarketingActions.Single().Rewards.Single();

            Submit(session =>
            {
                session.AddGift(order, env.Front.GetProductById(reward.Skus[0]), 1, reward.GiftPrice);
                session.CalcAndAddSailPlayDiscount(order, LogDIController.GetLogger(nameof(PaymentScreenTests)), calc);
            });
            var gift = order.Items.Last();
            Assert.Equal((env.Cookie, 1m), (gift.Product, gift.Price));
            var discount = Assert.Single(order.Payments);
            // The discount is added as one payment of the SailPlay discount type, for the sum that
            // calc gives.
            Assert.Equal((BuildInfo.SailPlayDiscountTypesName, 60m), (discount.Type.Name, discount.Sum));
            // A fresh calculation with the gift and discount in place still offers the one action.
            Assert.Equal(1, env.Front.GetOrderById(order.Id).DoCalcAndAdd().PossibleMarketingActions.Count);

            Submit(session =>
            {
                session.ClearSailPlayDiscount(order);
                session.ClearSailPlayGifts(order);
            });
            // Clearing leaves only the coffee and no payments.
            Assert.Equal(new[] { env.Coffee }, order.Items.Select(item => item.Product));
            Assert.Empty(order.Payments);
        }

        [Fact]
        public void OrderThatMeetsNoActionGetsNothing()
        {
            var order = env.Front.CreateOrder((env.Coffee, 1));
            var calc = order.DoCalcAndAdd();
            Assert.Empty(calc.PossibleMarketingActions);

            // With no action met, adding the discount adds no payment at all.
            Submit(session => session.CalcAndAddSailPlayDiscount(order, LogDIController.GetLogger(nameof(PaymentScreenTests)), calc));
            Assert.Empty(order.Payments);
        }
    }
}

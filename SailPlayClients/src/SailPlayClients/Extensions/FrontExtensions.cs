/*
 * Edits and reads front orders for SailPlay: finds payment types by name, signs in with the
 * configured PIN, adds and clears gift items, applies the calculated discount as a payment and
 * asks SailPlay to calculate an order's cart. Gifts differ from the guest's own items only by
 * their comment, so the comment AddGift writes is what ClearSailPlayGifts and DoCalcAndAdd rely
 * on. Guest phone and promocode come from the shared cache, keyed by order id.
 */
using System.Linq;
using CacheManager;
using Clients.SailPlayClients.Models;
using ConfigManager;
using LogManager;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Users;
using Resto.Front.Api.Editors;

namespace Clients.SailPlayClients.Extensions
{
    /// <summary>
    /// SailPlay's part in the front's orders: its payment types, the gifts (items whose comment is
    /// BuildInfo.SailPlayTypesName) and the discount (a payment of the SailPlayDiscount type).
    /// </summary>
    public static class FrontExtensions
    {
        public static IPaymentType GetSailPlayPaymentType(this IOperationService operations) => PaymentType(operations, BuildInfo.SailPlayTypesName);

        public static IPaymentType GetSailPlayDiscountPaymentType(this IOperationService operations) => PaymentType(operations, BuildInfo.SailPlayDiscountTypesName);

        public static ICredentials GetCredentials(this IOperationService operations) => operations.AuthenticateByPin(BuildInfo.IikoUserPin);

        public static void AddGift(this IEditSession session, IOrder order, IProduct product, decimal amount, decimal price)
        {
            var item = session.AddOrderProductItem(amount, product, order);
            // The item returned by the add is needed to change its price and comment, so these
            // calls must come in this order.
            session.ChangeOrderItemPrice(price, item, order);
            session.ChangeOrderItemComment(BuildInfo.SailPlayTypesName, item, order);
        }

        /// <summary>
        /// ToList collects every gift first, then each one is deleted in the session.
        /// </summary>
        public static void ClearSailPlayGifts(this IEditSession session, IOrder order) =>
            order.Items.Where(IsGift).ToList().ForEach(item => session.DeleteOrderItem(item, order));

        /// <summary>
        /// Every payment of the discount type is removed, not just one.
        /// </summary>
        public static void ClearSailPlayDiscount(this IEditSession session, IOrder order) =>
            order.Payments.Where(item => item.Type.Name == BuildInfo.SailPlayDiscountTypesName).ToList()
                .ForEach(item => session.DeletePaymentItem(item, order));

        public static void CalcAndAddSailPlayDiscount(this IEditSession session, IOrder order, ILogger logger, CalcResponce calc)
        {
            // The type is read through PluginContext.Operations, not through the session.
            var type = PluginContext.Operations.GetSailPlayDiscountPaymentType();
            logger.Info($"SailPlay discount {calc?.Discount} of order {order.Number}, payment type {type?.Name ?? "missing"}");
            // A null calc, a zero or negative discount, or a missing type adds nothing; a Discount
            // of 150 with the type present adds one payment of 150.
            if (calc?.Discount > 0 && type != null)
                session.AddPaymentItem(calc.Discount, type, order);
        }

        /// <summary>
        /// The SailPlay calculation of the order's items but its gifts, with the order's guest and
        /// promocode; null when the server gives no answer.
        /// </summary>
        public static CalcResponce DoCalcAndAdd(this IOrder order)
        {
            var cache = CacheDIController.Kernel.Get<ICache>();
            var phone = cache.GetOrderGuest(order.Id);
            // Gift items are left out of the cart; each other item sends its product id, price and
            // amount.
            var cart = order.Items.Where(item => !IsGift(item))
                .Select(item => new CartItem { Sku = item.Product.Id, Price = item.Price, Quantity = item.Amount });
            // No cached phone makes the calculation anonymous; a missing promocode goes as null.
            return ClientsDIController.Kernel.Get<IPurchaseClient>().Calc(cart,
                phone == null ? null : new UserIdentifier(Enums.UserIdParam.UserPhone, phone),
                cache.GetOrderPromocode(order.Id));
        }

        /// <summary>
        /// First type whose name matches exactly; null when none does, which
        /// CalcAndAddSailPlayDiscount checks.
        /// </summary>
        private static IPaymentType PaymentType(IOperationService operations, string name) =>
            operations.GetPaymentTypes().FirstOrDefault(type => type.Name == name);

        /// <summary>
        /// The match is exact and case-sensitive, so an item with a changed comment no longer
        /// counts as a gift.
        /// </summary>
        private static bool IsGift(IOrderProductItem item) => item.Comment == BuildInfo.SailPlayTypesName;
    }
}

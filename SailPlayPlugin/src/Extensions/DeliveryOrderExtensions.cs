/*
 * Recognises delivery orders whose origin name is "EVO" in any letter case; a null order or origin
 * name counts as no match.
 */
using Newtonsoft.Json;
using Resto.Front.Api.Data.Orders;
using IDeliveryOrder = Resto.Front.Api.Data.Orders.IDeliveryOrder;

namespace SailPlayPlugin.Extensions
{
    public static class DeliveryOrderExtensions
    {
        public static bool IsNorvimexDelivery(this IDeliveryOrder deliveryOrder)
        {
            return deliveryOrder?.OriginName?.ToUpper() == "EVO";
        }
    }
}

using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;

namespace CofixDeliveryClient.Extensions
{
    public static class OrderAttributesExtensions
    {
        /// <summary>
        /// What the delivery carries, sent as the SailPlay purchase's params.
        /// </summary>
        public static Dictionary<string, string> GetValueOfOrderAttributes(this IDeliveryOrder deliveryOrder) => new Dictionary<string, string>
        {
            ["delivery_id"] = deliveryOrder.DeliveryId.ToString(),
            ["number"] = deliveryOrder.Number.ToString(),
            ["origin"] = deliveryOrder.OriginName
        };
    }
}

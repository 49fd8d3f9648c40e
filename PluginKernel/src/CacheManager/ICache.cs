using System;

namespace CacheManager
{
    /// <summary>
    /// What the plug-in keeps for an open order: its SailPlay guest's phone and its promocode.
    /// </summary>
    public interface ICache
    {
        void Clear();

        void SetOrderGuest(Guid orderId, string phone);

        /// <summary>
        /// Null when no guest is bound to the order.
        /// </summary>
        string GetOrderGuest(Guid orderId);

        void SetOrderPromocode(Guid orderId, string promocode);

        string GetOrderPromocode(Guid orderId);
    }
}

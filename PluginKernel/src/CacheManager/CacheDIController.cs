/*
 * Keeps each order's guest phone and promocode in process memory behind ICache, served by a
 * Ninject kernel of its own. The singleton binding means every Get<ICache>() from this kernel sees
 * the same dictionaries, so a value one caller sets is seen by every later caller.
 */
using System;
using System.Collections.Concurrent;
using Ninject;
using Ninject.Modules;
using NinjectKernel;

namespace CacheManager
{
    public static class CacheDIController
    {
        private static readonly DIController<CacheModule> DIController = new DIController<CacheModule>();

        public static IKernel Kernel => DIController.Kernel;

        private class CacheModule : NinjectModule
        {
            public override void Load()
            {
                Bind<ICache>().To<MemoryCache>().InSingletonScope();
            }
        }

        private class MemoryCache : ICache
        {
            /// <summary>
            /// Keyed by order id; a later set for the same order replaces the earlier value, and
            /// entries go only through Clear.
            /// </summary>
            private readonly ConcurrentDictionary<Guid, string> guests = new ConcurrentDictionary<Guid, string>();
            private readonly ConcurrentDictionary<Guid, string> promocodes = new ConcurrentDictionary<Guid, string>();

            public void Clear()
            {
                guests.Clear();
                promocodes.Clear();
            }

            public void SetOrderGuest(Guid orderId, string phone) => guests[orderId] = phone;

            /// <summary>
            /// An order never set gives null, which callers treat as having no guest.
            /// </summary>
            public string GetOrderGuest(Guid orderId) => guests.TryGetValue(orderId, out var phone) ? phone : null;

            public void SetOrderPromocode(Guid orderId, string promocode) => promocodes[orderId] = promocode;

            public string GetOrderPromocode(Guid orderId) => promocodes.TryGetValue(orderId, out var promocode) ? promocode : null;
        }
    }
}

/*
 * Flattens the rewards of all possible marketing actions in a calculation response into one
 * sequence of gift products.
 */
using Clients.SailPlayClients.Models;
using System.Collections.Generic;
using System.Linq;

namespace SailPlayPlugin.App.Extensions
{
    public static class CalcDataExtensions
    {
        public static IEnumerable<Reward> GetGiftProducts(this CalcResponce calcData)
        {
            // A null response or a null action list gives an empty sequence instead of throwing.
            if (calcData == null || calcData.PossibleMarketingActions == null) return Enumerable.Empty<Reward>();

            return calcData.PossibleMarketingActions.SelectMany(item => item.Rewards).Where(item => item != null);
        }
    }
}

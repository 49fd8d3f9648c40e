/*
 * Keys callers use for purchase fields and guest identifiers; the clients map each one to
 * SailPlay's JSON name.
 */
namespace Clients.SailPlayClients
{
    public static class Enums
    {
        public enum CreatePurchaseParam
        {
            PurchaseNumber,
            PurchaseSum,
            IsActivate,
            Params
        }

        public enum UserIdParam
        {
            UserPhone
        }
    }
}

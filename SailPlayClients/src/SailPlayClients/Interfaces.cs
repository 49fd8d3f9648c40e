using System.Collections.Generic;
using Clients.SailPlayClients.Models;

namespace Clients.SailPlayClients
{
    public interface IPurchaseClient
    {
        /// <summary>
        /// A purchase that gets no answer at all is saved, and RequestsSaviorWorker sends it again.
        /// </summary>
        PurchaseResponce CreatePurchase(Dictionary<Enums.CreatePurchaseParam, object> parameters, UserIdentifier user = null);

        PurchaseResponce DeletePurchase(string number);

        /// <summary>
        /// The marketing calculation of a cart, with its guest and promocode when there are any.
        /// </summary>
        CalcResponce Calc(IEnumerable<CartItem> cart, UserIdentifier user = null, string promocode = null);
    }

    public interface IUserClient
    {
        UserResponce GetUser(UserIdentifier user);

        UserResponce AddUser(UserIdentifier user, string name);

        UserResponce AddCard(UserIdentifier user, string card);

        /// <summary>
        /// Adds points to the guest, or writes them off when delta is negative.
        /// </summary>
        UserResponce ChangePoints(UserIdentifier user, decimal delta, string purchaseNumber);
    }

    public interface ISenderClient
    {
        SailPlayResponce SendSms(string phone, string text);
    }

    public interface IPromocodeClient
    {
        PromocodeResponce GetPromocode(string code);
    }

    public interface IPing
    {
        /// <summary>
        /// True when the SailPlay server answers.
        /// </summary>
        bool Ping();
    }
}

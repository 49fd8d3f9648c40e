/*
 * Talks to SailPlay over HTTP: each client posts a JSON object to api/v2/{resource}/ on the
 * configured server, with the store's department id, key and PIN added. SailPlayClient builds the
 * body, adds a guest key when one is given and returns the parsed answer; Send is shared with
 * RequestsSaviorWorker, so a resend carries exactly the saved fields. CreatePurchase alone keeps
 * what failed, writing an unanswered body to a file for the worker; the other calls give null when
 * nothing comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Clients.SailPlayClients.Extensions;
using Clients.SailPlayClients.Models;
using ConfigManager;
using ConfigManager.Models;
using LogManager;
using Newtonsoft.Json;
using Ninject;
using PluginKernel.Extensions;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace Clients.SailPlayClients
{
    /// <summary>
    /// Posts to the SailPlay server of ISailPlayConfig, read at each call.
    /// </summary>
    internal abstract class SailPlayClient
    {
        /// <summary>
        /// Maps each identifier kind to its JSON key; WithUser looks the kind up here, so a
        /// UserIdParam missing from this map throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Enums.UserIdParam, string> UserKeys = new() { [Enums.UserIdParam.UserPhone] = "user_phone" };

        protected readonly ILogger Logger;

        /// <summary>
        /// GetType() is the concrete client, so each subclass logs under its own name, such as
        /// PurchaseClient.
        /// </summary>
        protected SailPlayClient() => Logger = LogDIController.GetLogger(GetType().Name);

        /// <summary>
        /// Null when the server gives no answer.
        /// </summary>
        protected T Post<T>(string resource, UserIdentifier user, params (string Key, object Value)[] fields) =>
            Send<T>(resource, WithUser(fields.ToDictionary(field => field.Key, field => field.Value), user), Logger).Data;

        /// <summary>
        /// Adds the guest to body in place and returns the same dictionary; a null user leaves it
        /// unchanged, otherwise a phone goes under "user_phone".
        /// </summary>
        protected static Dictionary<string, object> WithUser(Dictionary<string, object> body, UserIdentifier user)
        {
            if (user != null)
                body[UserKeys[user.Param]] = user.Value;
            return body;
        }

        /// <summary>
        /// Reads the config anew on each call, so a changed server or credentials apply to the next
        /// request.
        /// </summary>
        internal static RestResponse<T> Send<T>(string resource, Dictionary<string, object> body, ILogger logger)
        {
            var config = ConfigDIController.Kernel.Get<ISailPlayConfig>();
            // Copies body before adding credentials, so the caller's dictionary, and thus a saved
            // purchase file, never holds the key or PIN; a caller field of the same name is
            // overwritten.
            var request = new RestRequest($"api/v2/{resource}/", Method.Post).AddJsonBody(new Dictionary<string, object>(body)
            {
                ["store_department_id"] = config.StoreDepartmentId,
                ["store_department_key"] = config.StoreDepartmentKey,
                ["pin_code"] = config.PinCode
            });
            // A new client per request, disposed once the answer is read.
            using (var client = new RestClient(config.Server).UseNewtonsoftJson())
                return client.Execute<T>(request, logger.GetSerilogLogger());
        }
    }

    internal class PurchaseClient : SailPlayClient, IPurchaseClient
    {
        /// <summary>
        /// Shared with RequestsSaviorWorker so resends go to the same resource.
        /// </summary>
        internal const string NewPurchase = "purchases/new";

        /// <summary>
        /// Maps caller keys to SailPlay field names; a parameter not listed here makes ToDictionary
        /// throw.
        /// </summary>
        private static readonly Dictionary<Enums.CreatePurchaseParam, string> Keys = new()
        {
            [Enums.CreatePurchaseParam.PurchaseNumber] = "order_num",
            [Enums.CreatePurchaseParam.PurchaseSum] = "price",
            [Enums.CreatePurchaseParam.IsActivate] = "is_activate",
            [Enums.CreatePurchaseParam.Params] = "params"
        };

        /// <summary>
        /// Where the purchases that got no answer wait for RequestsSaviorWorker, one JSON body a file.
        /// </summary>
        internal static string RequestsFolder => Path.Combine(Directory.GetCurrentDirectory(), "SailPlayRequests");

        public PurchaseResponce CreatePurchase(Dictionary<Enums.CreatePurchaseParam, object> parameters, UserIdentifier user = null)
        {
            // For example {PurchaseNumber: "12 / id", PurchaseSum: 500} becomes {"order_num": "12
            // / id", "price": 500}, plus the guest when given.
            var body = WithUser(parameters.ToDictionary(item => Keys[item.Key], item => item.Value), user);
            var response = Send<PurchaseResponce>(NewPurchase, body, Logger);
            // Completed means an HTTP answer arrived, even with an error status; only timeouts and
            // transport failures fall through to saving.
            if (response.ResponseStatus == ResponseStatus.Completed)
                return response.Data;

            // CreateDirectory makes the folder when absent; a new Guid name keeps saved files
            // apart.
            var path = Path.Combine(Directory.CreateDirectory(RequestsFolder).FullName, $"{Guid.NewGuid()}.json");
            // The saved body has no credentials; Send adds them again on resend.
            File.WriteAllText(path, body.ToJson(Formatting.None));
            Logger.Warning($"SailPlay did not answer, the purchase is saved to {path}");
            return null;
        }

        /// <summary>
        /// The purchase is named only by order_num, the same text used to create it.
        /// </summary>
        public PurchaseResponce DeletePurchase(string number) => Post<PurchaseResponce>("purchases/delete", null, ("order_num", number));

        public CalcResponce Calc(IEnumerable<CartItem> cart, UserIdentifier user = null, string promocode = null)
        {
            var calc = Post<CalcResponce>("purchases/calc", user, ("cart", cart.ToList()), ("promocode", promocode));
            // Null actions become an empty list so callers can iterate without checking; a null
            // calc stays null.
            if (calc != null)
                calc.PossibleMarketingActions ??= new List<MarketingAction>();
            return calc;
        }
    }

    internal class UserClient : SailPlayClient, IUserClient
    {
        public UserResponce GetUser(UserIdentifier user) => Post<UserResponce>("users/info", user);

        public UserResponce AddUser(UserIdentifier user, string name) => Post<UserResponce>("users/add", user, ("name", name));

        public UserResponce AddCard(UserIdentifier user, string card) => Post<UserResponce>("users/cards/add", user, ("card", card));

        /// <summary>
        /// delta is signed: negative writes points off, positive adds them.
        /// </summary>
        public UserResponce ChangePoints(UserIdentifier user, decimal delta, string purchaseNumber) =>
            Post<UserResponce>("users/points", user, ("points", delta), ("order_num", purchaseNumber));
    }

    internal class SenderClient : SailPlayClient, ISenderClient
    {
        public SailPlayResponce SendSms(string phone, string text) => Post<SailPlayResponce>("sms/send", null, ("phone", phone), ("text", text));
    }

    internal class PromocodeClient : SailPlayClient, IPromocodeClient
    {
        public PromocodeResponce GetPromocode(string code) => Post<PromocodeResponce>("promocodes/info", null, ("promocode", code));
    }

    internal class PingClient : SailPlayClient, IPing
    {
        /// <summary>
        /// False both when no answer comes and when the status is error.
        /// </summary>
        public bool Ping() => Post<SailPlayResponce>("ping", null)?.Status == SailPlayResponceEnum.Done;
    }
}

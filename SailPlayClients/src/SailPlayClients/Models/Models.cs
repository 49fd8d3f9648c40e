/*
 * JSON shapes of SailPlay requests and answers, mapped by Newtonsoft.Json attributes to the
 * server's snake_case names. Every answer type extends SailPlayResponce, so status and message
 * read the same for each call, and a field missing from the answer keeps its type's default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Clients.SailPlayClients.Models
{
    /// <summary>
    /// StringEnumConverter with EnumMember reads status as the strings "error" and "ok"; any other
    /// string fails to deserialize.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SailPlayResponceEnum
    {
        [EnumMember(Value = "error")]
        Error,

        /// <summary>
        /// Done is the value callers compare against for success.
        /// </summary>
        [EnumMember(Value = "ok")]
        Done
    }

    /// <summary>
    /// Names a SailPlay guest, built as new(Enums.UserIdParam.UserPhone, phone).
    /// </summary>
    public class UserIdentifier
    {
        /// <summary>
        /// Immutable; param picks the JSON key in SailPlayClient.WithUser and value is sent as
        /// given.
        /// </summary>
        public UserIdentifier(Enums.UserIdParam param, string value)
        {
            Param = param;
            Value = value;
        }

        public Enums.UserIdParam Param { get; }

        public string Value { get; }
    }

    public class CartItem
    {
        /// <summary>
        /// Carries the front's product id, written as a Guid string.
        /// </summary>
        [JsonProperty("sku")]
        public Guid Sku { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        /// <summary>
        /// Decimal, like the front item amount it is copied from.
        /// </summary>
        [JsonProperty("quantity")]
        public decimal Quantity { get; set; }
    }

    public class SailPlayResponce
    {
        [JsonProperty("status")]
        public SailPlayResponceEnum Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class PurchaseResponce : SailPlayResponce
    {
        [JsonProperty("purchase")]
        public Purchase Purchase { get; set; }
    }

    public class Purchase
    {
        /// <summary>
        /// Holds the "number / id" text the plug-in sends when creating and deleting purchases.
        /// </summary>
        [JsonProperty("order_num")]
        public string Number { get; set; }

        [JsonProperty("price")]
        public decimal Sum { get; set; }

        [JsonProperty("points_delta")]
        public decimal PointsDelta { get; set; }
    }

    public class UserResponce : SailPlayResponce
    {
        [JsonProperty("user")]
        public User User { get; set; }
    }

    public class User
    {
        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("points")]
        public decimal Points { get; set; }

        /// <summary>
        /// Null when the answer has no cards field.
        /// </summary>
        [JsonProperty("cards")]
        public List<string> Cards { get; set; }
    }

    public class PromocodeResponce : SailPlayResponce
    {
        [JsonProperty("promocode")]
        public Promocode Promocode { get; set; }
    }

    public class Promocode
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("discount_percent")]
        public decimal DiscountPercent { get; set; }
    }

    public class CalcResponce : SailPlayResponce
    {
        /// <summary>
        /// May arrive null; PurchaseClient.Calc replaces null with an empty list.
        /// </summary>
        [JsonProperty("possible_marketing_actions")]
        public List<MarketingAction> PossibleMarketingActions { get; set; }

        /// <summary>
        /// The order's SailPlay discount, as a sum.
        /// </summary>
        [JsonProperty("discount")]
        public decimal Discount { get; set; }
    }

    public class MarketingAction
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("rewards")]
        public List<Reward> Rewards { get; set; }
    }

    public class Reward
    {
        /// <summary>
        /// The front's product ids of the gift.
        /// </summary>
        [JsonProperty("skus")]
        public List<Guid> Skus { get; set; }

        [JsonProperty("gift_price")]
        public decimal GiftPrice { get; set; }
    }
}

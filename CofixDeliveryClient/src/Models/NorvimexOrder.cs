using Newtonsoft.Json;

namespace CofixDeliveryClient.Models
{
    /// <summary>
    /// A delivery order as the Cofix API returns it.
    /// </summary>
    public class NorvimexOrder
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The sum that Cofix calculated for the order.
        /// </summary>
        [JsonProperty("calc_sum")]
        public decimal CalcSum { get; set; }
    }
}

using Newtonsoft.Json;

namespace CofixDeliveryClient.Models.Responses
{
    /// <summary>
    /// The access to the Cofix API that the registration gives.
    /// </summary>
    public class ConnectResponseData
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("api_url")]
        public string ApiUrl { get; set; }
    }
}

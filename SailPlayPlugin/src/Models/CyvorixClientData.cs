using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SailPlayPlugin.Models
{
    /// <summary>
    /// Класс, описывающий конфигурацию клиента Cyvorix
    /// </summary>
    public class CyvorixClientData
    {
        /// <summary>
        /// Токен доступа к Cofix API
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        /// <summary>
        /// Url API для Cofix
        /// </summary>
        [JsonProperty("api_url")]
        public string ApiUrl { get; set; }

        /// <summary>
        /// Id терминала
        /// </summary>
        [JsonProperty("terminal_id")]
        public string TerminalId { get; set; }
    }
}

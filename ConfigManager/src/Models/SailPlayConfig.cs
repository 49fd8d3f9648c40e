/*
 * JSON-bound loyalty settings. Keys absent from the file keep the initializer values, so all three
 * switches default to enabled.
 */
using Newtonsoft.Json;

namespace ConfigManager.Models
{
    public class SailPlayConfig : ISailPlayConfig
    {
        /// <summary>
        /// In JSON this value is read and written under the key SailPlayServer, not Server.
        /// </summary>
        [JsonProperty("SailPlayServer")]
        public string Server { get; set; }

        public int StoreDepartmentKey { get; set; }
        public int StoreDepartmentId { get; set; }
        public int PinCode { get; set; }
        public bool IsEnabledPhoneCheckinSmsVerefication { get; set; } = true;

        public bool EnabledBonusWriteOff { get; set; } = true;

        public bool EnabledChequeProcessor { get; set; } = true;
    }
}

/*
 * JSON-bound plugin settings: missing keys keep the defaults, extended logging on and test mode
 * off.
 */
namespace ConfigManager.Models
{
    public class PluginConfig : IPluginConfig
    {
        public string UpdateServer { get; set; }

        public bool IsEnabledExtendedLogging { get; set; } = true;

        public bool? TestMode { get; set; } = false;
    }
}

/*
 * Contract for general plugin settings, with a nullable test-mode flag.
 */
namespace ConfigManager.Models
{
    public interface IPluginConfig
    {
        bool IsEnabledExtendedLogging { get; set; }

        string UpdateServer { get; set; }

        bool? TestMode { get; set; }
    }
}

/*
 * Resolves the Cofix client config file path by joining the configs directory reported by
 * PluginContext.Integration with a fixed file name.
 */
using System.IO;

using Resto.Front.Api;

namespace ConfigManager.Modules.Helpers
{
    public class ConfigHelper
    {
        public const string CofixConfigFileName = "cofix_config.json";

        public static string GetCofixConfigPath() => Path.Combine(
            PluginContext.Integration.GetConfigsDirectoryPath(),
            CofixConfigFileName);
    }
}

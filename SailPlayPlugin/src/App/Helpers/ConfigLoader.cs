/*
 * Finds the plugin's JSON configuration file in a fixed folder under the current working directory
 * and deserializes it. The method throws if the file is absent.
 */
using System.IO;
using Newtonsoft.Json;
using ConfigManager.Models;

namespace SailPlayPlugin.App.Helpers
{
    internal static class ConfigLoader
    {
        public const string IikoPluginsFolderName = "Plugins";
        public const string PluginFolderName = "Resto.Front.Api.SailPlayPlugin";
        public const string ConfigFileName = "config.json";

        public static IPluginConfig PluginConfigLoad()
        {
            // The path is built from the current directory at call time, so it depends on where
            // the host process is running.
            var path = Path.Combine(Directory.GetCurrentDirectory(), IikoPluginsFolderName, PluginFolderName, ConfigFileName);
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(path));
            }
            else
            {
                // No default configuration is returned when the file is missing.
                throw new FileNotFoundException($"File {path} not exists");
            }
        }
    }
}

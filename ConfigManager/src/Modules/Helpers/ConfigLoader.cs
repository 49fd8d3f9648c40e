/*
 * Loads configuration objects from JSON files with Newtonsoft.Json. The plugin and SailPlay
 * configs both parse the same config.json under Plugins/Resto.Front.Api.SailPlayPlugin in the
 * current working directory, each taking only the keys its type declares, and both throw when that
 * file is absent. The Cofix config is read from the host configs directory and falls back to a
 * default object.
 */
using System.IO;

using CofixDeliveryClient.Models;

using ConfigManager.Models;

using Newtonsoft.Json;

namespace ConfigManager.Modules.Helpers
{
    internal static class ConfigLoader
    {
        public const string IikoPluginsFolderName = "Plugins";
        public const string PluginFolderName = "Resto.Front.Api.SailPlayPlugin";
        public const string ConfigFileName = "config.json";

        public static IPluginConfig PluginConfigLoad()
        {
            // The path is built from the process working directory, not the assembly location, so
            // it depends on where the host was started.
            var path = Path.Combine(
                Directory.GetCurrentDirectory(),
                IikoPluginsFolderName,
                PluginFolderName,
                ConfigFileName);

            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(path));
            }

            throw new FileNotFoundException($"File {path} not exists");
        }

        internal static ICofixClientConfig CofixClientConfigLoad()
        {
            var path = ConfigHelper.GetCofixConfigPath();
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<CofixClientConfig>(File.ReadAllText(path));
            }

            // A missing Cofix file is not an error: a default-constructed config is returned
            // instead.
            return new CofixClientConfig();
        }

        public static ISailPlayConfig SailPlayConfigLoad()
        {
            var path = Path.Combine(Directory.GetCurrentDirectory(),
                IikoPluginsFolderName,
                PluginFolderName,
                ConfigFileName);

            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<SailPlayConfig>(File.ReadAllText(path));
            }

            throw new FileNotFoundException($"File {path} not exists");
        }
    }
}

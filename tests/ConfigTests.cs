/*
 * Checks how ConfigDIController resolves the plugin, SailPlay and Cofix configs. The constructor
 * points PluginContext at an in-memory front and resets the controller, so each test starts with a
 * kernel that has not read any file yet. Each test then writes or deletes a file and asserts what
 * resolution gives. config.json under the current directory feeds both IPluginConfig and
 * ISailPlayConfig, and cofix_config.json in the front's configs folder feeds ICofixClientConfig.
 * Every test shares these fixed paths and static controllers, so the assembly attribute turns off
 * parallel test runs.
 */
using System.IO;
using CofixDeliveryClient.Models;
using ConfigManager;
using ConfigManager.Models;
using Ninject;
using Resto.Front.Api;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SailPlayPlugin.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// The one file that both the plugin config and the SailPlay config are read from, as both
        /// tests below show.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "Plugins", "Resto.Front.Api.SailPlayPlugin", "config.json");

        /// <summary>
        /// Static, so every test in this class uses the same random temp folder, created once.
        /// </summary>
        private static readonly string ConfigsDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public ConfigTests()
        {
            PluginContext.Initialize(null, null, new InMemoryFront(ConfigsDirectory));
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // Without this reset, a config resolved in an earlier test would be reused, as the
            // Assert.Same in the Cofix test shows.
            ConfigDIController.Reset();
        }

        [Fact]
        public void ConfigJsonGivesBothConfigsAndMissingKeysKeepDefaults()
        {
            // "Server" is not read into sailPlayConfig.Server, which comes from "SailPlayServer".
            // A null TestMode stays null. Keys left out, such as the extended-logging and
            // cheque-processor flags, keep their true defaults.
            File.WriteAllText(ConfigPath, "{\"UpdateServer\":\"http://localhost:1/\",\"SailPlayServer\":\"http://localhost:2/\",\"Server\":\"ignored\",\"StoreDepartmentId\":7,\"EnabledBonusWriteOff\":false,\"TestMode\":null}");

            var pluginConfig = ConfigDIController.Kernel.Get<IPluginConfig>();
            var sailPlayConfig = ConfigDIController.Kernel.Get<ISailPlayConfig>();

            Assert.Equal("http://localhost:1/", pluginConfig.UpdateServer);
            Assert.True(pluginConfig.IsEnabledExtendedLogging);
            Assert.Null(pluginConfig.TestMode);
            Assert.Equal("http://localhost:2/", sailPlayConfig.Server);
            Assert.Equal(7, sailPlayConfig.StoreDepartmentId);
            Assert.False(sailPlayConfig.EnabledBonusWriteOff);
            Assert.True(sailPlayConfig.EnabledChequeProcessor);
            Assert.True(sailPlayConfig.IsEnabledPhoneCheckinSmsVerefication);
        }

        [Fact]
        public void MissingConfigJsonThrowsAtFirstResolution()
        {
            File.Delete(ConfigPath);

            // The file is read when a config is first resolved, not at Reset, so both resolutions
            // throw.
            Assert.Throws<FileNotFoundException>(() => ConfigDIController.Kernel.Get<IPluginConfig>());
            Assert.Throws<FileNotFoundException>(() => ConfigDIController.Kernel.Get<ISailPlayConfig>());
        }

        [Fact]
        public void CofixConfigComesFromTheConfigsFolderOrDefaults()
        {
            var cofixPath = Path.Combine(ConfigsDirectory, "cofix_config.json");
            File.Delete(cofixPath);
            var defaults = ConfigDIController.Kernel.Get<ICofixClientConfig>();
            Assert.Null(defaults.AccessToken);
            Assert.Null(defaults.ApiUrl);

            File.WriteAllText(cofixPath, "{\"AccessToken\":\"token\",\"ApiUrl\":\"http://localhost:3/\"}");
            // The kernel hands back the instance it already resolved, so a file written afterwards
            // is seen only after the next Reset.
            Assert.Same(defaults, ConfigDIController.Kernel.Get<ICofixClientConfig>());

            ConfigDIController.Reset();
            var read = ConfigDIController.Kernel.Get<ICofixClientConfig>();
            Assert.Equal("token", read.AccessToken);
            Assert.Equal("http://localhost:3/", read.ApiUrl);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using CofixDeliveryClient.Models;
using ConfigManager;
using LogManager;
using Ninject;
using SailPlayPlugin.Handlers.IikoNotifications;
using SailPlayPlugin.Helpers;
using SailPlayPlugin.Processors;
using SailPlayPlugin.Views.CofixConfig;
using Xunit;

namespace SailPlayPlugin.Tests
{
    public class DeliveryTests : IDisposable
    {
        private readonly TestEnvironment env = new TestEnvironment();

        public DeliveryTests()
        {
            // The CheckToken test relies on the server accepting this token: with it the answer is
            // 404, and only "wrong" gets 401.
            File.WriteAllText(Path.Combine(env.Front.ConfigsDirectory, "cofix_config.json"),
                $"{{\"AccessToken\":\"cofix-access-token\",\"ApiUrl\":\"{env.Server.Url}cofix/api\"}}");
            ConfigDIController.Reset();
        }

        public void Dispose() => env.Dispose();

        private Guid CofixOrder()
        {
            var id = Guid.NewGuid();
            // The server answers requests on pool threads and locks Data while routing, so seeding
            // takes the same lock.
            lock (env.Server.Data)
                env.Server.Data.Cofix.Orders.Add(new StandInServer.Data.CofixOrder { Id = id.ToString(), CalcSum = 850 });
            return id;
        }

        [Fact]
        public void NewEvoDeliveryCreatesOnePurchaseWithTheMainPhone()
        {
            using (new NewDeliveryHandler())
            {
                // The source is matched without regard to case. A null phone still gives a
                // purchase. A "Site" delivery and a delivery with no Cofix order give none, and
                // changing a delivery adds no second purchase.
                var delivery = env.Front.CreateDelivery(CofixOrder(), "evo", "+79001112233", (env.Coffee, 1));
                env.Front.ChangeOrder(delivery);
                var noPhone = env.Front.CreateDelivery(CofixOrder(), "EVO", null, (env.Coffee, 1));
                env.Front.CreateDelivery(CofixOrder(), "Site", "+79001112233", (env.Coffee, 1));
                env.Front.CreateDelivery(Guid.NewGuid(), "EVO", "+79001112233", (env.Coffee, 1));

                var purchases = env.Server.Data.Purchases;
                // Order numbers take the form "Number / DeliveryId". The price is the Cofix
                // order's CalcSum, and the phone is stored without its plus sign.
                Assert.Equal(new[] { $"{delivery.Number} / {delivery.DeliveryId}", $"{noPhone.Number} / {noPhone.DeliveryId}" }, purchases.Select(item => item.OrderNum));
                Assert.Equal(850, purchases[0].Price);
                Assert.Equal("79001112233", purchases[0].UserPhone);
                Assert.Null(purchases[1].UserPhone);
            }
        }

        [Fact]
        public void DeletingADeliveryDeletesItsPurchaseOrIsStoppedWhenSailPlayFails()
        {
            using (new NewDeliveryHandler())
            {
                var delivery = env.Front.CreateDelivery(CofixOrder(), "EVO", "+79001112233", (env.Coffee, 1));
                var unknown = env.Front.CreateDelivery(Guid.NewGuid(), "EVO", null, (env.Coffee, 1));

                Assert.True(env.Front.DeleteOrder(delivery));
                Assert.Empty(env.Server.Data.Purchases);
                // Deleting a delivery that never got a purchase still succeeds.
                Assert.True(env.Front.DeleteOrder(unknown));

                var failing = env.Front.CreateDelivery(CofixOrder(), "EVO", null, (env.Coffee, 1));
                env.Server.Dispose();
                // With the server gone, the deletion is refused and exactly one error popup is
                // shown.
                Assert.False(env.Front.DeleteOrder(failing));
                Assert.Single(env.Front.ErrorPopups);
            }
        }

        [Fact]
        public void CheckTokenReportsTheApiStatus()
        {
            var config = ConfigDIController.Kernel.Get<ICofixClientConfig>();
            var logger = LogDIController.GetLogger(nameof(DeliveryTests));
            Assert.Equal(HttpStatusCode.NotFound, CyvorixAuthorizationHelper.CheckToken(config, logger).StatusCode);

            config.AccessToken = "wrong";
            Assert.Equal(HttpStatusCode.Unauthorized, CyvorixAuthorizationHelper.CheckToken(config, logger).StatusCode);
        }

        [Fact]
        public void CofixEditorRegistersAndWritesTheConfig()
        {
            using (new CofixConfigEditProcessor())
                Assert.Single(env.Front.Buttons);
            Assert.Empty(env.Front.Buttons);

            var viewModel = new CofixConfigViewModel(ConfigDIController.Kernel.Get<ICofixClientConfig>(), env.Front)
            {
                RegisterUrl = $"{env.Server.Url}cofix/register",
                RegisterToken = "wrong"
            };
            viewModel.RegisterCommand.Execute(null);
            // A refused register token gives one error message and writes nothing.
            Assert.StartsWith("Ошибка при попытке получить токен", Assert.Single(env.Front.ErrorMessages));

            viewModel.RegisterToken = "cofix-register-token";
            viewModel.RegisterCommand.Execute(null);
            // The editor writes the file, and the reset makes the kernel read it again. The token
            // must be one the server has just issued, not the seeded one.
            ConfigDIController.Reset();
            var config = ConfigDIController.Kernel.Get<ICofixClientConfig>();
            Assert.Equal($"{env.Server.Url}cofix/api", config.ApiUrl);
            Assert.Contains(config.AccessToken, env.Server.Data.Cofix.AccessTokens);
            Assert.NotEqual("cofix-access-token", config.AccessToken);
        }
    }
}

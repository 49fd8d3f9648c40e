/*
 * Builds each test's world: a server on a free loopback port seeded from data.json, an in-memory
 * front holding a user, three payment types and two products, and a config.json aimed at that
 * server. The cache is cleared last so state left by an earlier test is gone.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CacheManager;
using ConfigManager;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using StandInServer;

namespace SailPlayPlugin.Tests
{
    /// <summary>
    /// A stand-in server with data.json's state, an in-memory front and config.json pointed at both.
    /// </summary>
    public sealed class TestEnvironment : IDisposable
    {
        /// <summary>
        /// Random folder under the temp path for the front's files, removed recursively on Dispose.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public TestEnvironment()
        {
            Server = Server.Start(FreePort(), Path.Combine(AppContext.BaseDirectory, "data.json"));
            Front = new InMemoryFront(folder);
            Front.AddUser(BuildInfo.IikoUserPin);
            foreach (var name in new[] { "SailPlay", "SailPlayDiscount", "Cash" })
                Front.AddPaymentType(name);
            Cookie = Front.AddProduct(new Guid("11111111-1111-1111-1111-111111111111"), "Cookie", 50);
            Coffee = Front.AddProduct(new Guid("22222222-2222-2222-2222-222222222222"), "Coffee", 600);
            PluginContext.Initialize(Front, Front, Front);
            WriteConfig(Server.Url);
            CacheDIController.Kernel.Get<ICache>().Clear();
        }

        public InMemoryFront Front { get; }

        public Server Server { get; }

        public IProduct Coffee { get; }

        public IProduct Cookie { get; }

        /// <summary>
        /// Binding port 0 lets the OS pick a free port, which is read and released, so nothing
        /// listens there afterwards.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void WriteConfig(string sailPlayServer, string moreKeys = "")
        {
            // Config and the SailPlayRequests folder are relative to the working directory;
            // moreKeys is pasted before the closing brace, so it must start with a comma.
            File.WriteAllText(Directory.CreateDirectory("Plugins/Resto.Front.Api.SailPlayPlugin").FullName + "/config.json",
                $"{{\"UpdateServer\":\"{Server.Url}\",\"SailPlayServer\":\"{sailPlayServer}\",\"StoreDepartmentId\":1,\"StoreDepartmentKey\":1111,\"PinCode\":1234{moreKeys}}}");
            // The resend test depends on this reset to switch clients from the dead port back to
            // the server.
            ConfigDIController.Reset();
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(folder, true);
            if (Directory.Exists("SailPlayRequests"))
                Directory.Delete("SailPlayRequests", true);
        }
    }
}

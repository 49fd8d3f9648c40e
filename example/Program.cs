// The start: plays the front's part and no more. It lays out the plug-in's folder with its
// config.json, sets PluginContext to the in-memory front, creates the plug-in, raises the front's
// events and disposes the plug-in. The front's folder is this program's folder.
using System;
using System.IO;
using ConfigManager;
using Resto.Front.Api;

Directory.SetCurrentDirectory(AppContext.BaseDirectory);
var pluginFolder = Directory.CreateDirectory(Path.Combine("Plugins", "Resto.Front.Api.SailPlayPlugin")).FullName;
File.Copy("config.json", Path.Combine(pluginFolder, "config.json"), true);

var front = new InMemoryFront(Directory.CreateDirectory("Configs").FullName);
front.AddUser(BuildInfo.IikoUserPin);
front.AddPaymentType(BuildInfo.SailPlayTypesName);
front.AddPaymentType(BuildInfo.SailPlayDiscountTypesName);
front.AddPaymentType("Cash");
var coffee = front.AddProduct(Guid.Parse("22222222-2222-2222-2222-222222222222"), "Coffee", 600);
PluginContext.Initialize(front, front, front);

using (new SailPlayPlugin.Plugin())
{
    front.OpenCafeSession();
    var order = front.CreateOrder((coffee, 2));
    front.NavigateToPaymentScreen(order);
    front.CloseOrder(order);
    front.CreateDelivery(Guid.NewGuid(), "EVO", "+79001112233", (coffee, 1));
    front.CloseCafeSession();
}

Console.WriteLine(File.ReadAllText(Path.Combine("Logs", "SailPlayPlugin.log")));

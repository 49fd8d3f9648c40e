/*
 * Adds a front-end button that opens the Cofix client configuration editor. Each press resolves
 * the client config from the Ninject kernel and shows the editor on its own thread, waiting until
 * the editor finishes. Errors inside the editor are written to the file log, while errors during
 * setup go only to the console. The view session is closed whether the editor returns normally or
 * throws. Disposing the processor removes the button.
 */
using ConfigManager;
using Resto.Front.Api;
using RestSharp;
using ConfigManager.Modules.Helpers;
using Resto.Front.Api.UI;
using SailPlayPlugin.Views.CofixConfig;
using System;
using System.Threading;
using CofixDeliveryClient.Models;
using Ninject;
using Serilog;
using Serilog.Events;
using Serilog.Core;
using System.IO;

namespace SailPlayPlugin.Processors
{
    internal class CofixConfigEditProcessor : IDisposable
    {
        private readonly IDisposable subscription;
        private ILogger Logger;

        internal CofixConfigEditProcessor()
        {
            subscription = PluginContext.Integration.AddButton(new Button("Конфигурация клиента Cofix", Edit));
        }

        private void Edit(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            ICofixClientConfig cofixConfig;
            try
            {
                 cofixConfig = ConfigDIController.Kernel.Get<ICofixClientConfig>();
                 // Writes to the same cofix_log.txt as CofixConfigViewModel; one logger serves
                 // every press.
                 Logger ??= new LoggerConfiguration()
                   .WriteTo
                   .File("cofix_log.txt")
                   .CreateLogger();
                 
                var editorThread = new Thread(() =>
                {
                    try
                    {
                        WindowDIController.ShowCofixConfigEditor(cofixConfig, viewManager);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                    }
                    finally { WindowDIController.GetViewController().CloseSession(); }
                });
                // WPF windows must run on a single-threaded apartment thread.
                editorThread.SetApartmentState(ApartmentState.STA);
                editorThread.Start();
                // Join blocks the button handler until the editor thread ends.
                editorThread.Join();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}

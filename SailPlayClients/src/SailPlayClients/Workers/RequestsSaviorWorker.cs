/*
 * Once a minute, resends every purchase body that PurchaseClient saved. Each file is read back
 * into a field dictionary and posted through the same Send, so credentials are added fresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Clients.SailPlayClients.Models;
using Newtonsoft.Json;
using RestSharp;
using Workers;

namespace Clients.SailPlayClients.Workers
{
    /// <summary>
    /// Sends again the purchases that got no answer; each one that gets an answer now is removed.
    /// </summary>
    public class RequestsSaviorWorker : BaseWorker
    {
        public RequestsSaviorWorker(bool isRun) : base(nameof(RequestsSaviorWorker), TimeSpan.FromMinutes(1), isRun) { }

        public override void Elapsed()
        {
            if (!Directory.Exists(PurchaseClient.RequestsFolder))
                return;
            // Each pass resends every file; one still unanswered stays for the next minute.
            foreach (var path in Directory.GetFiles(PurchaseClient.RequestsFolder, "*.json"))
            {
                var body = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path));
                // Any HTTP answer, even an error status, counts as sent and removes the file.
                if (SailPlayClient.Send<PurchaseResponce>(PurchaseClient.NewPurchase, body, Logger).ResponseStatus != ResponseStatus.Completed)
                    continue;
                File.Delete(path);
                Logger.Info($"Saved purchase {path} sent");
            }
        }
    }
}

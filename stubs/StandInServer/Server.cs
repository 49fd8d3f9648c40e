// Stand-in for the SailPlay server, the Cofix delivery API and the plug-in's update server: one
// HTTP server on a loopback port, its state (Data) read from a JSON file, its rules below.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandInServer
{
    public sealed class Server : IDisposable
    {
        private static readonly JsonSerializerOptions Options = new() { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
        private readonly HttpListener listener = new();

        private Server(int port, Data data)
        {
            Url = $"http://127.0.0.1:{port}/";
            Data = data;
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>
        /// The live state; lock it to read it while requests come in.
        /// </summary>
        public Data Data { get; }

        /// <summary>
        /// The state is read from the file once and never written back, so guests, points,
        /// purchases and issued tokens live only in memory and start over from the file on each
        /// run, unlike the real services, which keep them.
        /// </summary>
        public static Server Start(int port, string dataPath) => new(port, JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath), Options));

        public void Dispose() => listener.Close();

        private void Listen()
        {
            while (listener.IsListening)
            {
                try
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
                catch (Exception)
                {
                    // Closed (the loop ends) or a broken request (the next one comes).
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            object answer;
            string text;
            try
            {
                var input = new StreamReader(request.InputStream).ReadToEnd();
                var body = input.Length == 0 ? new JsonObject() : JsonNode.Parse(input).AsObject();
                lock (Data)
                {
                    (status, answer) = Route(request, request.Url.AbsolutePath.Trim('/'), body);
                    text = answer as string ?? JsonSerializer.Serialize(answer, Options);
                }
            }
            catch (Exception e)
            {
                (status, answer, text) = (400, null, JsonSerializer.Serialize(Error(e.Message)));
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = answer is string ? "text/plain; charset=utf-8" : "application/json; charset=utf-8";
            context.Response.Close(Encoding.UTF8.GetBytes(text), false);
        }

        private (int, object) Route(HttpListenerRequest request, string path, JsonObject body)
        {
            const string orders = "cofix/api/orders/";
            var invalidToken = (401, new { error = "Invalid token" });
            switch (request.HttpMethod)
            {
                case "GET" when path == "iiko-sailplay/plugin/dev/version":
                    return (200, Data.PluginVersion);
                case "GET" when path.StartsWith(orders):
                    if (!Data.Cofix.AccessTokens.Any(token => request.Headers["Authorization"] == "Bearer " + token))
                        return invalidToken;
                    var order = Data.Cofix.Orders.FirstOrDefault(item => string.Equals(item.Id, path[orders.Length..], StringComparison.OrdinalIgnoreCase));
                    return order == null ? (404, new { error = "Order not found" }) : (200, order);
                case "POST" when path == "cofix/register":
                    if (!Data.Cofix.RegisterTokens.Contains(Text(body, "token")))
                        return invalidToken;
                    var accessToken = Guid.NewGuid().ToString("N");
                    Data.Cofix.AccessTokens.Add(accessToken);
                    return (200, new { access_token = accessToken, api_url = Url + "cofix/api" });
                case "POST" when path.StartsWith("api/v2/"):
                    var allowed = Data.Departments.Any(item => Text(body, "store_department_id") == item.Id.ToString()
                        && Text(body, "store_department_key") == item.Key.ToString() && Text(body, "pin_code") == item.Pin.ToString());
                    return allowed ? (200, SailPlay(path["api/v2/".Length..], body)) : (403, Error("Access denied"));
                default:
                    return (404, new { error = "Not found" });
            }
        }

        private Dictionary<string, object> SailPlay(string resource, JsonObject body)
        {
            var phone = Text(body, "user_phone");
            var guest = Data.Guests.FirstOrDefault(item => item.Phone == phone);
            var number = Text(body, "order_num");
            var purchase = Data.Purchases.FirstOrDefault(item => item.OrderNum == number);
            var code = Text(body, "promocode");
            var promocode = Data.Promocodes.FirstOrDefault(item => item.Code == code);
            switch (resource)
            {
                case "ping":
                    return Ok();
                case "sms/send":
                    // The message is only added to Data.Sms; nothing is delivered to the phone, as
                    // a real SMS send would do.
                    Data.Sms.Add(new Data.SmsMessage { Phone = Text(body, "phone"), Text = Text(body, "text") });
                    return Ok();
                case "promocodes/info":
                    return promocode == null ? Error("Promocode not found") : Ok("promocode", promocode);
                case "users/add" when guest != null:
                    return Error("User already exists");
                case "users/add":
                    guest = new Data.Guest { Phone = phone, Name = Text(body, "name") };
                    Data.Guests.Add(guest);
                    return Ok("user", guest);
                case "purchases/delete" when purchase == null:
                    return Error("Purchase not found");
                case "purchases/delete":
                    Data.Purchases.Remove(purchase);
                    Data.Guests.Where(item => item.Phone == purchase.UserPhone).ToList().ForEach(item => item.Points -= purchase.PointsDelta);
                    return Ok("purchase", purchase);
            }

            // The rest take an optional guest, who must be known; the users/ ones need one.
            if (guest == null && (phone != null || resource.StartsWith("users/")))
                return Error("User not found");
            switch (resource)
            {
                case "users/info":
                    return Ok("user", guest);
                case "users/cards/add" when Data.Guests.Any(item => item.Cards.Contains(Text(body, "card"))):
                    return Error("Card already attached");
                case "users/cards/add":
                    guest.Cards.Add(Text(body, "card"));
                    return Ok("user", guest);
                case "users/points" when guest.Points + Number(body, "points") < 0:
                    return Error("Not enough points");
                case "users/points":
                    guest.Points += Number(body, "points");
                    return Ok("user", guest);
                case "purchases/new" when purchase != null:
                    return Error("Purchase already exists");
                case "purchases/new":
                    var price = Number(body, "price");
                    purchase = new Data.Purchase { OrderNum = number, Price = price, UserPhone = phone };
                    if (guest != null && Number(body, "is_activate") == 1)
                        guest.Points += purchase.PointsDelta = Math.Floor(price * Data.PointsRate);
                    Data.Purchases.Add(purchase);
                    return Ok("purchase", purchase);
                case "purchases/calc" when code != null && promocode == null:
                    return Error("Promocode not found");
                case "purchases/calc":
                    var sum = (body["cart"]?.AsArray() ?? new JsonArray()).Sum(item => Number(item, "price") * Number(item, "quantity"));
                    var actions = Data.MarketingActions.Where(item => sum >= item.MinSum).ToList();
                    var percent = actions.Sum(item => item.DiscountPercent) + (promocode?.DiscountPercent ?? 0);
                    return Ok("possible_marketing_actions", actions.Select(item => new { item.Name, item.Rewards }).ToList(),
                        "discount", Math.Round(sum * percent / 100, 2));
                default:
                    return Error("Unknown method " + resource);
            }
        }

        private static string Text(JsonNode node, string key) => node[key]?.ToString();

        private static decimal Number(JsonNode node, string key) =>
            decimal.Parse(Text(node, key) ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture);

        private static Dictionary<string, object> Ok(params object[] pairs)
        {
            var answer = new Dictionary<string, object> { ["status"] = "ok" };
            for (var i = 0; i < pairs.Length; i += 2)
                answer[(string)pairs[i]] = pairs[i + 1];
            return answer;
        }

        private static Dictionary<string, object> Error(string message) => new() { ["status"] = "error", ["message"] = message };
    }
}

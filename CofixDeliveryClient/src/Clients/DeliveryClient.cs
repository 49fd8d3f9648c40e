/*
 * Asks the Cofix API for one order and returns the sum Cofix calculated for it. Each call builds a
 * new RestClient on Config.ApiUrl with DeliveryClientAuthenticator attached, so the config's token
 * goes with the request, and logs the status and body of the answer.
 */
using System;
using CofixDeliveryClient.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace CofixDeliveryClient.Clients
{
    public class DeliveryClient
    {
        private readonly ILogger Logger;
        private readonly ICofixClientConfig Config;

        public DeliveryClient(ILogger logger, ICofixClientConfig config)
        {
            Logger = logger;
            Config = config;
        }

        /// <summary>
        /// The sum that Cofix calculated for the delivery, or null when Cofix has no such order.
        /// </summary>
        public decimal? GetDeliveryCalcId(Guid deliveryId)
        {
            var client = new RestClient(Config.ApiUrl).UseNewtonsoftJson();
            client.Authenticator = new DeliveryClientAuthenticator(Config, Logger);
            var response = client.Execute<NorvimexOrder>(new RestRequest($"orders/{deliveryId}"));
            Logger.Information("Cofix order {DeliveryId}: {StatusCode} {Content}", deliveryId, response.StatusCode, response.Content);
            // A failed status, or a body that gives no order, yields null instead of throwing.
            return response.IsSuccessful ? response.Data?.CalcSum : null;
        }
    }
}

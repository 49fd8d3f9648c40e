/*
 * Puts a Bearer token from the config into the Authorization header of each Cofix request.
 */
using System.Threading.Tasks;
using CofixDeliveryClient.Models;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

namespace CofixDeliveryClient.Clients
{
    /// <summary>
    /// Sends the access token of the config with each request to the Cofix API.
    /// </summary>
    public class DeliveryClientAuthenticator : IAuthenticator
    {
        private readonly ICofixClientConfig Config;
        private readonly ILogger Logger;

        public DeliveryClientAuthenticator(ICofixClientConfig config, ILogger logger)
        {
            Config = config;
            Logger = logger;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            // A missing token only logs a warning; the request still goes out with the header set.
            if (string.IsNullOrEmpty(Config.AccessToken))
                Logger.Warning("No Cofix access token for {Resource}", request.Resource);
            // AddOrUpdateHeader replaces an Authorization header already on the request, so
            // authenticating twice leaves one header.
            request.AddOrUpdateHeader("Authorization", $"Bearer {Config.AccessToken}");
            // Nothing is awaited, so the default, already completed ValueTask is returned.
            return default;
        }
    }
}

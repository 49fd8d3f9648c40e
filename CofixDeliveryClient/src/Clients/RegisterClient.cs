/*
 * Posts a registration token and terminal group id as a JSON body to the register URL and returns
 * the REST response, whose Data carries the Cofix access token and API URL.
 */
using CofixDeliveryClient.Models.Responses;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace CofixDeliveryClient.Clients
{
    /// <summary>
    /// Exchanges a registration token for the access to the Cofix API.
    /// </summary>
    public class RegisterClient
    {
        private readonly ILogger Logger;
        private readonly string RegisterUrl;

        public RegisterClient(ILogger logger, string registerUrl)
        {
            Logger = logger;
            RegisterUrl = registerUrl;
        }

        /// <summary>
        /// The response's data is null unless the registration succeeded.
        /// </summary>
        public RestResponse<ConnectResponseData> Connect(string registerToken, string terminalGroupId)
        {
            // A new RestClient is built on each call, using Newtonsoft so that
            // ConnectResponseData's JsonProperty names apply.
            var client = new RestClient(RegisterUrl).UseNewtonsoftJson();
            var request = new RestRequest { Method = Method.Post }
                .AddJsonBody(new { token = registerToken, terminal_group_id = terminalGroupId });
            var response = client.Execute<ConnectResponseData>(request);
            Logger.Information("Cofix registration of {TerminalGroupId}: {StatusCode}", terminalGroupId, response.StatusCode);
            // The status code is logged first. Data is then cleared on failure, so callers can
            // test Data for null.
            if (!response.IsSuccessful)
                response.Data = null;
            return response;
        }
    }
}

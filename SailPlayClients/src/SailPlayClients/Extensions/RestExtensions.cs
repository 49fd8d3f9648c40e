/*
 * Wraps RestClient.Execute<T> so the outgoing call and its answer are both logged through Serilog.
 */
using System.Linq;
using Newtonsoft.Json;
using PluginKernel.Extensions;
using RestSharp;

namespace Clients.SailPlayClients.Extensions
{
    public static class RestExtensions
    {
        /// <summary>
        /// Executes the request, logging it and the answer.
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, Serilog.ILogger logger)
        {
            // Only the first body parameter is logged, serialized again as compact JSON; a request
            // with no body logs null.
            var body = request.Parameters.OfType<BodyParameter>().FirstOrDefault()?.Value;
            logger.Information("Request {Method} {Url} {Body}", request.Method, client.BuildUri(request), body?.ToJson(Formatting.None));
            var response = client.Execute<T>(request);
            // ResponseStatus tells a transport failure from an HTTP error, and StatusCode is
            // logged as its number.
            logger.Information("Response {Status} {StatusCode} {Content} {Error}", response.ResponseStatus, (int)response.StatusCode, response.Content, response.ErrorMessage);
            return response;
        }
    }
}

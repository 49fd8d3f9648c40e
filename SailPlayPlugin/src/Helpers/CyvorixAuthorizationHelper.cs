/*
 * Finds this terminal group's client credentials in an embedded Base64 JSON list, and separately
 * offers a token check against the delivery API. TryGetAuthenticationData decodes the list, reads
 * the host terminal group id, and returns the first matching entry or null. CheckToken builds an
 * authenticated client, sends one GET and hands back the raw response.
 */
using CofixDeliveryClient.Clients;
using CofixDeliveryClient.Models;
using LogManager;
using Newtonsoft.Json;
using PeanutButter.Utils;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Clients.SailPlayClients;
using Clients.SailPlayClients.Extensions;
using SailPlayPlugin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SailPlayPlugin.Helpers
{
	public class CyvorixAuthorizationHelper
	{
		private const string _authorizationData = "W10=";

		/// <summary>
		/// Раскодирует авторизационные данные
		/// </summary>
		private List<CyvorixClientData> DecodeAuthenticationData()
		{
			var dataJSON = Convert.FromBase64String(_authorizationData);
			// The constant is read as UTF-8 JSON, so malformed content throws here rather than
			// returning an empty list.
			var data = JsonConvert.DeserializeObject<List<CyvorixClientData>>(Encoding.UTF8.GetString(dataJSON));
			return data;
		}

		/// <summary>
		/// Проверяет работоспособность токена
		/// </summary>
		public static RestResponse<NorvimexOrder> CheckToken(ICofixClientConfig norvimexClientConfig, ILogger logger)
		{
			var norvimexClient = new RestClient(norvimexClientConfig.ApiUrl).UseNewtonsoftJson();
			norvimexClient.Authenticator = new DeliveryClientAuthenticator(norvimexClientConfig, logger.GetSerilogLogger());
			var request = new RestRequest
			{
				Resource = string.Format("/orders/{0}", 99999999), // Номер заказа здесь роли не играет
				Method = Method.Get
			};
			// The response is returned without inspection, so the caller decides from it whether
			// the token works.
			return norvimexClient.Execute<NorvimexOrder>(request, logger.GetSerilogLogger());
		}

		/// <summary>
		/// Пока конфиг авторизации зашит в плагин. Для каждой офиц точки - своя ГРУППА ТЕРМИНАЛОВ
		/// </summary>
		public CyvorixClientData TryGetAuthenticationData()
		{
			var clientsData = DecodeAuthenticationData();
			var terminalsGroupId = Resto.Front.Api.PluginContext.Operations.GetHostTerminalsGroup().Id.ToString();
			// Only the stored TerminalId is trimmed, and the comparison is case-sensitive, so "
			// abc " matches "abc" but "ABC" does not.
			var authenticationData = clientsData.Where(data => data.TerminalId.Trim() == terminalsGroupId);
			// Where is lazy, so IsEmpty and First each run the filter over the list.
			if (!authenticationData.IsEmpty())
			{
				return authenticationData.First();
			}
			return null;
		}
	}
}

using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Ixtelin.DCS
{
	internal static class OAuth
	{
		private static readonly HttpClient Client = new HttpClient();

		/// <summary>
		/// Signs in by UUID. The answer holds access_token, refresh_token and ticket.
		/// </summary>
		public static Task<Dictionary<string, string>> GetTokenByUUIDAsync(string uuid, string userToken, AppConfig config)
		{
			return RequestTokenAsync(config, new Dictionary<string, string>
			{
				{ "grant_type", "uuid" },
				{ "client_id", config.ClientId },
				{ "uuid", uuid },
				{ "user_token", userToken }
			});
		}

		/// <summary>
		/// Signs in by a refresh token. The answer holds access_token and a new refresh_token.
		/// </summary>
		public static Task<Dictionary<string, string>> GetTokenByRefreshAsync(string uuid, string refreshToken, AppConfig config)
		{
			return RequestTokenAsync(config, new Dictionary<string, string>
			{
				{ "grant_type", "refresh_token" },
				{ "client_id", config.ClientId },
				{ "uuid", uuid },
				{ "refresh_token", refreshToken }
			});
		}

		/// <summary>
		/// A status that is not success throws, which is what sends a refused refresh back to
		/// signing in by UUID.
		/// </summary>
		private static async Task<Dictionary<string, string>> RequestTokenAsync(AppConfig config, Dictionary<string, string> form)
		{
			using (HttpResponseMessage response = await Client.PostAsync(config.OAuthUrl, new FormUrlEncodedContent(form)))
			{
				response.EnsureSuccessStatusCode();
				string json = await response.Content.ReadAsStringAsync();
				return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
			}
		}
	}
}

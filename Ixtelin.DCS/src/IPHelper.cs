using System.Net.Http;
using System.Threading.Tasks;

namespace Ixtelin.DCS
{
	internal static class IPHelper
	{
		private static readonly HttpClient Client = new HttpClient();

		/// <summary>
		/// Asks config.IPUrl for the external address; the body is the address.
		/// </summary>
		public static async Task<string> GetExternalIPAsync(AppConfig config)
		{
			string body = await Client.GetStringAsync(config.IPUrl);
			return body.Trim();
		}
	}
}

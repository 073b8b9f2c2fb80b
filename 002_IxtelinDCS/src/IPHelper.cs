using System.Net.Http;
using System.Threading.Tasks;

namespace Ixtelin.DCS
{
	internal static class IPHelper
	{
		private static readonly HttpClient Client = new HttpClient();

		/// <summary>
		/// Asks DataCaptureService.AppConfig.IPUrl for the external address; the body is the
		/// address.
		/// </summary>
		public static async Task<string> GetExternalIPAsync()
		{
			string body = await Client.GetStringAsync(DataCaptureService.AppConfig.IPUrl);
			return body.Trim();
		}
	}
}

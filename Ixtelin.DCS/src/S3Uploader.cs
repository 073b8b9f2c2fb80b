using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Ixtelin.DCS
{
	internal static class S3Uploader
	{
		private static readonly HttpClient Client = new HttpClient();

		/// <summary>
		/// Asks the upload service where the file goes. The block holds url and the form fields
		/// the storage wants with the file.
		/// </summary>
		public static async Task<Dictionary<string, string>> GetUploadUriBlockAsync(string accessToken, string ticket, string avroFilePath, AppConfig config)
		{
			var form = new Dictionary<string, string>
			{
				{ "ticket", ticket },
				{ "file_name", Path.GetFileName(avroFilePath) }
			};
			using (var request = new HttpRequestMessage(HttpMethod.Post, config.UploadUrl))
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
				request.Content = new FormUrlEncodedContent(form);
				string json = await SendAsync(request);
				return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
			}
		}

		/// <summary>
		/// Posts the block's fields and then the file, as the field file, to the block's url.
		/// </summary>
		public static async Task<string> PostAvroFileAsync(Dictionary<string, string> uploadUriBlock, string avroFilePath)
		{
			using (var content = new MultipartFormDataContent())
			using (var request = new HttpRequestMessage(HttpMethod.Post, uploadUriBlock["url"]))
			{
				foreach (KeyValuePair<string, string> pair in uploadUriBlock)
				{
					if (pair.Key != "url")
						content.Add(new StringContent(pair.Value), pair.Key);
				}
				content.Add(new ByteArrayContent(File.ReadAllBytes(avroFilePath)), "file", Path.GetFileName(avroFilePath));
				request.Content = content;
				return await SendAsync(request);
			}
		}

		private static async Task<string> SendAsync(HttpRequestMessage request)
		{
			using (HttpResponseMessage response = await Client.SendAsync(request))
			{
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsStringAsync();
			}
		}
	}
}

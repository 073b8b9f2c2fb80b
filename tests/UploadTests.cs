/*
 * Drives DataCaptureService's upload and IP lookup against StandInServer over HTTP, with the
 * current directory restored in Dispose. StartServer points the shared _config at a freshly
 * started server. The first test switches servers partway through: the new server knows none of
 * the tokens the old one issued, and that is how it gets the cached refresh token refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Ixtelin.DCS;
using Newtonsoft.Json;
using StandIn;
using Xunit;

namespace Ixtelin.Tests
{
	/// <summary>
	/// Runs DataCaptureService against the stand-in server in stubs/, on a free loopback port, from
	/// a current directory of its own (the DCS/ token files live there).
	/// </summary>
	[Collection("DCS")]
	public class UploadTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "dcs-upload-" + Guid.NewGuid().ToString("N"));
		private readonly string _oldDirectory = Environment.CurrentDirectory;
		private readonly AppConfig _config = new AppConfig { ClientId = "client-7" };

		public UploadTests()
		{
			Directory.CreateDirectory(_folder);
			// The current directory belongs to the whole process, so this setup relies on the DCS
			// collection running these tests one at a time.
			Environment.CurrentDirectory = _folder;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = _oldDirectory;
		}

		/// <summary>
		/// Starts a new stand-in, which has issued nothing yet, and points the config at it.
		/// </summary>
		private StandInServer StartServer(string storage)
		{
			// Port 0 lets the operating system pick a free port. The probe is stopped so that
			// HttpListener can bind that port next.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			string prefix = "http://127.0.0.1:" + port + "/";
			var server = new StandInServer(prefix, storage);
			server.Start();
			// The first test keeps using a service built before the second StartServer call. It
			// relies on the service reading these URLs from this same object when it uploads.
			_config.OAuthUrl = prefix + "oauth/token";
			_config.UploadUrl = prefix + "upload/uri";
			_config.IPUrl = prefix + "ip";
			return server;
		}

		private string CachedValue(string file, string key)
		{
			// The service caches its sign-in results as JSON objects in a DCS folder under the
			// current directory, such as ticket.json and refresh_token.json.
			string path = Path.Combine(_folder, "DCS", file);
			return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))[key];
		}

		[Fact]
		public async Task UploadAvroDataAsync_SignsInByUuidThenByRefreshThenByUuidWhenRefused()
		{
			string firstStorage = Path.Combine(_folder, "first");
			string secondStorage = Path.Combine(_folder, "second");
			string file = Path.Combine(_folder, "sessions.avro");
			DataCaptureService service;
			string ticket;
			using (StartServer(firstStorage))
			{
				service = new DataCaptureService(_config, "uuid-1", "user-token");
				service.SerializeAvroDataToFile(new[] { new GameSession { game = "Quake", minutes = 30 } }, null, file);

				// No tokens are cached yet, so this upload signs in by UUID. The stored copy must
				// match the local file byte for byte while the local file now carries
				// ixtelin.send_datetime, so that meta was written before sending.
				await service.UploadAvroDataAsync(file);
				ticket = CachedValue("ticket.json", "ticket");
				string refreshToken = CachedValue("refresh_token.json", "refresh_token");
				Assert.Contains("ixtelin.send_datetime", (await service.GetMetas(file)).Keys);
				Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(firstStorage, "uuid-1", "sessions.avro")));

				// This upload is expected to sign in by refresh, which gives a new refresh token
				// but the same ticket, because StandInServer returns a ticket only on UUID
				// sign-in.
				await service.UploadAvroDataAsync(file);
				Assert.NotEqual(refreshToken, CachedValue("refresh_token.json", "refresh_token"));
				Assert.Equal(ticket, CachedValue("ticket.json", "ticket"));
				Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(firstStorage, "uuid-1", "sessions.avro")));
			}

			using (StartServer(secondStorage))
			{
				// The new server knows no refresh token, so it answers 400. The service then falls
				// back to UUID sign-in and caches a new ticket.
				await service.UploadAvroDataAsync(file);

				Assert.NotEqual(ticket, CachedValue("ticket.json", "ticket"));
				Dictionary<string, string> metas;
				IList<GameSession> stored = service.DeserializeAvroDataFromFile<GameSession>(
					Path.Combine(secondStorage, "uuid-1", "sessions.avro"), out metas);
				Assert.Equal("Quake", Assert.Single(stored).game);
				Assert.Equal("uuid-1", metas["ixtelin.uid"]);
				Assert.Contains("ixtelin.send_datetime", metas.Keys);
			}
		}

		[Fact]
		public async Task WrittenFile_OriginatingIpIsTheIpServiceAnswer()
		{
			string file = Path.Combine(_folder, "ip.avro");
			using (StartServer(Path.Combine(_folder, "storage")))
			{
				var service = new DataCaptureService(_config, "uuid-1", "user-token");
				Dictionary<string, string> metas = null;
				// The look-up runs unawaited from the constructor, so the meta may come a little later.
				for (int attempt = 0; attempt < 50 && (metas == null || !metas.ContainsKey("ixtelin.originating_ip")); attempt++)
				{
					await Task.Delay(100);
					service.SerializeAvroDataToFile(new[] { new GameSession { game = "Doom", minutes = 1 } }, null, file);
					metas = await service.GetMetas(file);
				}

				// StandInServer answers ip with the connection's remote address, which over
				// loopback is 127.0.0.1.
				Assert.Equal("127.0.0.1", metas["ixtelin.originating_ip"]);
			}
		}
	}
}

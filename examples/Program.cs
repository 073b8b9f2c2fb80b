/*
 * Turns each game name on the command line into a request packet, then reads the header and
 * payload back the way a receiver would, and keeps the results as SeenGame Avro records. Those
 * records go through DataCaptureService: written to captures/seen_games.avro with one extra meta,
 * read back with their metas, then uploaded. All three service addresses in AppConfig are built
 * from one server prefix, taken from --server or the loopback default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avro;
using Avro.Specific;
using Ixtelin.DCS;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.Example
{
	/// <summary>
	/// A caller's own record: one game seen by the scanner.
	/// </summary>
	public class SeenGame : ISpecificRecord
	{
		/// <summary>
		/// Get and Put index fields by their position in this schema, so name must stay first and
		/// entry_guid second.
		/// </summary>
		public static readonly Schema _SCHEMA = Schema.Parse(
			"{\"type\":\"record\",\"name\":\"SeenGame\",\"namespace\":\"Ixtelin.Example\",\"fields\":["
			+ "{\"name\":\"name\",\"type\":\"string\"},{\"name\":\"entry_guid\",\"type\":\"string\"}]}");

		public string name;
		public string entry_guid;

		public Schema Schema
		{
			get { return _SCHEMA; }
		}

		public object Get(int fieldPos)
		{
			return fieldPos == 0 ? name : entry_guid;
		}

		public void Put(int fieldPos, object fieldValue)
		{
			// Any position other than 0 lands in entry_guid, and the cast throws
			// InvalidCastException for a value that is not a string.
			if (fieldPos == 0)
				name = (string)fieldValue;
			else
				entry_guid = (string)fieldValue;
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			string server = "http://127.0.0.1:8085/";
			var games = new List<string>(args);
			// Only the first --server counts, and it is removed together with its value so that
			// only game names remain; a --server with no value after it stays in the list as a
			// game name.
			int option = games.IndexOf("--server");
			if (option >= 0 && option + 1 < games.Count)
			{
				server = games[option + 1];
				games.RemoveRange(option, 2);
			}
			if (games.Count == 0)
			{
				Console.Error.WriteLine("usage: Example.exe [--server URL] GAME_NAME...");
				return 1;
			}

			var seen = new List<SeenGame>();
			foreach (string game in games)
			{
				// Each game gets a new GUID, so the same name given twice gives two records with
				// different entry_guid values.
				var info = new GameInfo { INFO_DisplayName = game, INFO_EntryGUID = Guid.NewGuid() };
				byte[] packet = FrameRequest(Common.RzGSPacketCmdID.GS_ADD_GAME_TO_UGL, typeof(GameInfo), info);
				Console.WriteLine("framed " + packet.Length + " bytes: " + BitConverter.ToString(packet, 0, Common.PKT_HEADER_LENGTH) + " + data");

				// What a receiver does: the header first, then the payload it announces.
				var type = (Common.RzGSPacketType)packet[Common.PKT_TYPE_LOC];
				// BitConverter reads in this machine's byte order, the same order FrameRequest
				// wrote in, so the round trip holds on one machine.
				var command = (Common.RzGSPacketCmdID)BitConverter.ToUInt16(packet, Common.PKT_CMDID_LOC);
				int length = BitConverter.ToInt32(packet, Common.PKT_LENGTH_LOC);
				byte[] data = new byte[length];
				Array.Copy(packet, Common.PKT_DATA_LOC, data, 0, length);
				var read = (GameInfo)Common.DeserializeBytes2Object(typeof(GameInfo), data);
				Console.WriteLine("read back: " + type + " " + command + ", " + length + " data bytes, game " + read.INFO_DisplayName + " " + read.INFO_EntryGUID);
				seen.Add(new SeenGame { name = read.INFO_DisplayName, entry_guid = read.INFO_EntryGUID.ToString() });
			}

			var config = new AppConfig
			{
				ClientId = "example-client",
				OAuthUrl = server + "oauth/token",
				UploadUrl = server + "upload/uri",
				IPUrl = server + "ip"
			};
			var service = new DataCaptureService(config, "example-uuid", "example-user-token");
			string path = System.IO.Path.Combine("captures", "seen_games.avro");
			service.SerializeAvroDataToFile(seen, new Dictionary<string, string> { { "example.source", "command line" } }, path);

			Dictionary<string, string> metas;
			foreach (SeenGame record in service.DeserializeAvroDataFromFile<SeenGame>(path, out metas))
				Console.WriteLine("record: " + record.name + " " + record.entry_guid);
			// Keys starting with avro. are skipped, which leaves the example.source meta and any
			// others the service added.
			foreach (KeyValuePair<string, string> meta in metas.Where(m => !m.Key.StartsWith("avro.")))
				Console.WriteLine("meta: " + meta.Key + " = " + meta.Value);

			// Wait blocks Main until the upload ends, and a failed upload surfaces here as an
			// AggregateException.
			service.UploadAvroDataAsync(path).Wait();
			Console.WriteLine("uploaded " + path + " to " + server);
			return 0;
		}

		/// <summary>
		/// Packet layout: a type byte at PKT_TYPE_LOC, the command as a 2-byte ushort at
		/// PKT_CMDID_LOC, the payload length as a 4-byte int at PKT_LENGTH_LOC, then the payload
		/// from PKT_DATA_LOC. A 100-byte payload gives a packet of PKT_HEADER_LENGTH + 100 bytes.
		/// </summary>
		private static byte[] FrameRequest(Common.RzGSPacketCmdID command, Type payloadType, object payload)
		{
			byte[] data = Common.SerializeObject2Bytes(payloadType, payload);
			byte[] packet = new byte[Common.PKT_HEADER_LENGTH + data.Length];
			packet[Common.PKT_TYPE_LOC] = (byte)Common.RzGSPacketType.GS_TYPE_REQUEST;
			BitConverter.GetBytes((ushort)command).CopyTo(packet, Common.PKT_CMDID_LOC);
			BitConverter.GetBytes(data.Length).CopyTo(packet, Common.PKT_LENGTH_LOC);
			data.CopyTo(packet, Common.PKT_DATA_LOC);
			return packet;
		}
	}
}

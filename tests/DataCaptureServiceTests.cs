/*
 * Checks DataCaptureService's Avro file handling with no network use: specific and generic records
 * written with metas and read back, the client id each service stamps into the file, empty input,
 * and how the codec meta is treated. Several assertions depend on _service's client-7 and uuid-1
 * turning up in a file's metas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avro.Generic;
using Ixtelin.DCS;
using Xunit;

namespace Ixtelin.Tests
{
	/// <summary>
	/// Tests of DataCaptureService share its static AppConfig and the current folder's DCS/ folder,
	/// so they run one at a time.
	/// </summary>
	[CollectionDefinition("DCS", DisableParallelization = true)]
	public class DcsCollection
	{
	}

	[Collection("DCS")]
	public class DataCaptureServiceTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder under the
		/// temp path. Nothing in this class creates the folder in advance.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "dcs-tests-" + Guid.NewGuid().ToString("N"));
		private readonly DataCaptureService _service = new DataCaptureService(new AppConfig { ClientId = "client-7" }, "uuid-1", "user-token");

		private static GameSession[] Sessions()
		{
			return new[]
			{
				new GameSession { game = "Quake", minutes = 30 },
				new GameSession { game = "Doom", minutes = 45 }
			};
		}

		[Fact]
		public void Constructor_NullOrEmptyUuidThrows()
		{
			Assert.Throws<ArgumentNullException>(() => new DataCaptureService(new AppConfig(), null, "user-token"));
			Assert.Throws<ArgumentNullException>(() => new DataCaptureService(new AppConfig(), "", "user-token"));
		}

		[Fact]
		public void SerializeAvroDataToFile_WritesRecordsWithMetasCallerMetasWinning()
		{
			// Neither _folder nor its new subfolder exists yet, so the write has to create them
			// itself.
			string path = Path.Combine(_folder, "new", "sessions.avro");
			// The test expects the caller's ixtelin.uid to replace the service's uuid. It also
			// expects avro.codec deflate to have no effect here, since the file reads back with
			// codec null.
			var metas = new Dictionary<string, string>
			{
				{ "ixtelin.uid", "caller-uid" },
				{ "game.build", "7" },
				{ "avro.codec", "deflate" }
			};

			_service.SerializeAvroDataToFile(Sessions(), metas, path);
			Dictionary<string, string> read;
			IList<GameSession> records = _service.DeserializeAvroDataFromFile<GameSession>(path, out read);

			Assert.Equal(new[] { "Quake", "Doom" }, records.Select(r => r.game));
			Assert.Equal(45, records[1].minutes);
			Assert.Equal("caller-uid", read["ixtelin.uid"]);
			Assert.Equal("client-7", read["ixtelin.pid"]);
			// The test expects a UTC timestamp with whole seconds and a trailing Z, in the shape
			// yyyy-MM-ddTHH:mm:ssZ.
			Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\dZ$", read["ixtelin.save_time"]);
			Assert.Equal("7", read["game.build"]);
			Assert.Equal("null", read["avro.codec"]);
		}

		[Fact]
		public void SerializeAvroDataToFile_EachServiceWritesItsOwnConfigsClientId()
		{
			// This static config is used only by services built without a config of their own,
			// which is why the DCS collection runs these tests one at a time.
			DataCaptureService.AppConfig = new AppConfig { ClientId = "client-shared" };
			var sharedConfigService = new DataCaptureService("uuid-2", "user-token");
			// This service with client-8 is built only to show that building another service does
			// not change the pid the other two write.
			new DataCaptureService(new AppConfig { ClientId = "client-8" }, "uuid-3", "user-token");
			Dictionary<string, string> sharedMetas;
			Dictionary<string, string> firstMetas;

			sharedConfigService.SerializeAvroDataToFile(Sessions(), null, Path.Combine(_folder, "shared.avro"));
			_service.SerializeAvroDataToFile(Sessions(), null, Path.Combine(_folder, "first.avro"));
			sharedConfigService.DeserializeAvroDataFromFile<GameSession>(Path.Combine(_folder, "shared.avro"), out sharedMetas);
			_service.DeserializeAvroDataFromFile<GameSession>(Path.Combine(_folder, "first.avro"), out firstMetas);

			Assert.Equal("client-shared", sharedMetas["ixtelin.pid"]);
			Assert.Equal("client-7", firstMetas["ixtelin.pid"]);
		}

		[Fact]
		public async Task SerializeAvroDataToFileAync_OneRecordReadBackAsync()
		{
			string path = Path.Combine(_folder, "one.avro");

			// This overload takes a single record rather than a sequence.
			await _service.SerializeAvroDataToFileAync(Sessions()[0], path);
			IList<GameSession> records = await _service.DeserializeAvroDataFromFileAsync<GameSession>(path);

			Assert.Equal("Quake", Assert.Single(records).game);
		}

		[Fact]
		public void SerializeAvroDataToFile_NoRecordsWritesNoFile()
		{
			string path = Path.Combine(_folder, "empty.avro");

			// An empty sequence is expected to leave no file at all, whereas the generic-record
			// overload below throws for empty input.
			_service.SerializeAvroDataToFile(new GameSession[0], null, path);

			Assert.False(File.Exists(path));
		}

		[Fact]
		public async Task GenericRecords_WrittenAndReadBackWithMetas()
		{
			string path = Path.Combine(_folder, "generic.avro");
			// Each specific record is copied into a GenericRecord under the given schema, so its
			// fields can then be read by name.
			List<GenericRecord> records = Sessions().Select(s => DataCaptureService.GenerateGenericRecord(s, GameSession._SCHEMA)).ToList();

			Assert.Equal("Doom", records[1]["game"]);
			Assert.Equal(45, records[1]["minutes"]);
			await _service.SerializeAvroDataToFileAync(records, new Dictionary<string, string> { { "game.build", "8" } }, path);
			IList<GenericRecord> read = await _service.DeserializeAvroDataFromFile(path);
			Dictionary<string, string> metas = await _service.GetMetas(path);

			Assert.Equal(new object[] { "Quake", "Doom" }, read.Select(r => r["game"]));
			Assert.Equal("8", metas["game.build"]);
			// No ixtelin.uid was passed, so the test expects the service's own uuid-1.
			Assert.Equal("uuid-1", metas["ixtelin.uid"]);
		}

		[Fact]
		public async Task SerializeAvroDataToFileAync_NoGenericRecordsThrows()
		{
			await Assert.ThrowsAsync<InvalidOperationException>(
				() => _service.SerializeAvroDataToFileAync(new GenericRecord[0], null, Path.Combine(_folder, "none.avro")));
		}

		[Fact]
		public async Task WriteAvroToFile_CodecMetaSetsCodecAndRowsReadBackLazily()
		{
			// The folder is made here beforehand because this test does not go through
			// SerializeAvroDataToFile.
			Directory.CreateDirectory(_folder);
			string path = Path.Combine(_folder, "rows.avro");
			var rows = new List<Dictionary<string, object>>
			{
				new Dictionary<string, object> { { "game", "Quake" }, { "minutes", 30 } }
			};

			// This static overload takes the schema as JSON text and each row as a map from field
			// name to value. Unlike the test above, here the avro.codec meta is expected to set
			// the codec.
			DataCaptureService.WriteAvroToFile(GameSession._SCHEMA.ToString(), path, rows,
				new Dictionary<string, string> { { "avro.codec", "deflate" }, { "game.build", "9" } });
			// ToList makes the returned sequence read the file right away.
			List<GenericRecord> read = DataCaptureService.ReadAvroFromFile(path).ToList();
			Dictionary<string, string> metas = await _service.GetMetas(path);

			Assert.Equal(30, Assert.Single(read)["minutes"]);
			Assert.Equal("deflate", metas["avro.codec"]);
			Assert.Equal("9", metas["game.build"]);
		}
	}
}

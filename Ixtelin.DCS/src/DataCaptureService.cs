/*
 * Captures Avro records into container files tagged with identifying metadata, reads them back,
 * and uploads them. Writes merge GetBasicMetas (uid, client id, save time, and the external IP
 * once the background lookup started by the constructor has finished) with the caller's metas,
 * skipping reserved keys. UploadAvroDataAsync first stamps a send time by rewriting the file. It
 * then gets an access token through GetAccessTokenAsync, which caches a refresh token and an
 * upload ticket as JSON under DCS in the current directory, and hands the ticket and file to
 * S3Uploader. The static AppConfig must be set before the two-argument constructor runs, because
 * it is read at that moment.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections;
using Avro;
using Avro.File;
using Avro.Generic;
using Avro.IO;
using Avro.Specific;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Ixtelin.DCS
{
	public class DataCaptureService
	{
		/// <summary>
		/// Static and filled asynchronously by GetExternalIP. Metas built before the lookup
		/// completes omit ixtelin.originating_ip.
		/// </summary>
		private static string _externalIP;

		/// <summary>
		/// The config that the two-argument constructor gives its instance. Each instance keeps the
		/// config it was created with.
		/// </summary>
		public static AppConfig AppConfig { get; set; }

		/// <summary>
		/// Config captured at construction; it supplies the client id in metas and is passed to
		/// IPHelper, OAuth and S3Uploader.
		/// </summary>
		private readonly AppConfig _appConfig;

		public Schema Schema
		{
			get;
			private set;
		}

		/// <summary>
		/// Never null or empty after construction; written as ixtelin.uid and used to request
		/// tokens.
		/// </summary>
		public string UUID
		{
			get;
			private set;
		}

		public string UserToken
		{
			get;
			private set;
		}

		/// <summary>
		/// Reads the static AppConfig at this moment, so assigning AppConfig later does not change
		/// this instance.
		/// </summary>
		public DataCaptureService(string uuid, string userToken) : this(AppConfig, uuid, userToken)
		{
		}

		public DataCaptureService(AppConfig config, string uuid, string userToken)
		{
			// An empty uuid also throws ArgumentNullException, not ArgumentException.
			if (string.IsNullOrEmpty(uuid))
			{
				throw new ArgumentNullException("UUID");
			}
			_appConfig = config;
			UUID = uuid;
			UserToken = userToken;
			// Starts the lookup without waiting for it; because _externalIP is static, a result
			// obtained through any instance is shared by all of them.
			GetExternalIP();
		}

		/// <summary>
		/// 序列化Avro格式数据到可校验格式文件
		/// </summary>
		/// <param name="records">需要序列化格式消息</param>
		/// <param name="metas">消息特殊元信息</param>
		/// <param name="savePath">保存序列化后数据的文件路径</param>
		public void SerializeAvroDataToFile<T>(IEnumerable<T> records, Dictionary<string, string> metas, string savePath) where T : ISpecificRecord
		{
			// Null or empty input writes nothing and creates no file; the async GenericRecord
			// overload throws instead.
			if (records == null || !records.Any())
			{
				return;
			}

			// For a bare file name, Directory is the current directory, which already exists.
			var fileInfo = new FileInfo(savePath);
			var directoryInfo = fileInfo.Directory;
			if (!directoryInfo.Exists)
			{
				directoryInfo.Create();
			}

			// The first record's schema is used for the whole file, so every record must fit it.
			Schema schema = records.First().Schema;

			var avroWriter = new SpecificDatumWriter<T>(schema);
			// FileMode.Create replaces any existing file at savePath.
			using (FileStream stream = new FileStream(savePath, FileMode.Create))
			using (IFileWriter<T> writer = DataFileWriter<T>.OpenWriter(avroWriter, stream))
			{
				// Metadata is set before any Append; keys with reserved names, which the Avro
				// writer manages itself, are skipped rather than set.
				Dictionary<string, string> allMetas = GetBasicMetas();
				if (metas != null)
				{
					allMetas = MergeMetas(allMetas, metas);
				}

				foreach (KeyValuePair<string, string> pair in allMetas)
				{
					if (!writer.IsReservedMeta(pair.Key))
						writer.SetMeta(pair.Key, pair.Value);
				}

				foreach (var record in records)
				{
					writer.Append(record);
				}
			}
		}

		/// <summary>
		/// Wraps the record in a one-element array, so T is inferred as ISpecificRecord and only
		/// the basic metas are written.
		/// </summary>
		public void SerializeAvroDataToFile(ISpecificRecord record, string savePath)
		{
			if (record == null)
			{
				return;
			}

			SerializeAvroDataToFile(new ISpecificRecord[]
			{
				record
			}, null, savePath);
		}

		/// <summary>
		/// Runs the synchronous writer on the thread pool; its exceptions surface when the task is
		/// awaited.
		/// </summary>
		public Task SerializeAvroDataToFileAync<T>(IEnumerable<T> records, Dictionary<string, string> metas, string savePath) where T : ISpecificRecord
		{
			return Task.Run(() =>
			{
				SerializeAvroDataToFile(records, metas, savePath);
			});
		}

		public Task SerializeAvroDataToFileAync(ISpecificRecord record, string savePath)
		{
			return Task.Run(() =>
			{
				SerializeAvroDataToFile(record, savePath);
			});
		}

		/// <summary>
		/// Same pipeline as the specific writer but for GenericRecord, opening the file by path;
		/// null or empty input faults the task with InvalidOperationException.
		/// </summary>
		public async Task SerializeAvroDataToFileAync(IEnumerable<GenericRecord> records, Dictionary<string, string> metas, string savePath)
		{
			await Task.Run(() =>
				{
					if (records == null || !records.Any())
						throw new InvalidOperationException("records can not be null or empty");

					var fileInfo = new FileInfo(savePath);
					var directoryInfo = fileInfo.Directory;
					if (!directoryInfo.Exists)
						directoryInfo.Create();

					RecordSchema schema = records.First().Schema;

					var avroWriter = new GenericWriter<GenericRecord>(schema);
					using (IFileWriter<GenericRecord> writer =
						DataFileWriter<GenericRecord>.OpenWriter(avroWriter, savePath))
					{
						Dictionary<string, string> allMetas = GetBasicMetas();
						if (metas != null)
							allMetas = MergeMetas(allMetas, metas);

						foreach (KeyValuePair<string, string> pair in allMetas)
						{
							if (!writer.IsReservedMeta(pair.Key))
								writer.SetMeta(pair.Key, pair.Value);
						}

						foreach (var record in records)
							writer.Append(record);
					}
				});
		}

		/// <summary>
		/// 从Avro格式数据文件反序列化为对象集合
		/// </summary>
		/// <param name="dataFilePath">待反序列化的文件路径</param>
		/// <returns>反序列化对象集合</returns>
		public IList<T> DeserializeAvroDataFromFile<T>(string dataFilePath) where T : ISpecificRecord, new()
		{
			// Reads every record of the file into memory before returning.
			var records = new List<T>();
			using (var stream = new FileStream(dataFilePath, FileMode.Open, FileAccess.Read))
			{
				using (IFileReader<T> reader = DataFileReader<T>.OpenReader(stream))
				{
					while (reader.HasNext())
						records.Add(reader.Next());
				}
			}
			return records;
		}

		public Task<IList<T>> DeserializeAvroDataFromFileAsync<T>(string dataFilePath)
			where T : ISpecificRecord, new()
		{
			return Task.Run(() => DeserializeAvroDataFromFile<T>(dataFilePath));
		}

		public IList<T> DeserializeAvroDataFromFile<T>(string dataFilePath, out Dictionary<string, string> metas)
			where T : ISpecificRecord, new()
		{
			var records = new List<T>();
			using (var stream = new FileStream(dataFilePath, FileMode.Open, FileAccess.Read))
			{
				using (IFileReader<T> reader = DataFileReader<T>.OpenReader(stream))
				{
					// Header metadata is read before any record, and the out dictionary is
					// assigned only after the reader opens.
					ICollection<string> metaKeys = reader.GetMetaKeys();
					metas = new Dictionary<string, string>();
					foreach (string key in metaKeys)
						metas.Add(key, reader.GetMetaString(key));

					while (reader.HasNext())
						records.Add(reader.Next());
				}
			}
			return records;
		}

		/// <summary>
		/// 反序列化Avro数据文件
		/// </summary>
		/// <param name="dataFilePath">Avro数据文件路径</param>
		/// <returns>反序列化数据GenericRecord实体列表</returns>
		public async Task<IList<GenericRecord>> DeserializeAvroDataFromFile(string dataFilePath)
		{
			// The list is filled inside Task.Run and returned after the await, so callers see it
			// only when fully read.
			var records = new List<GenericRecord>();
			await Task.Run(() =>
				{
					using (IFileReader<GenericRecord> reader = DataFileReader<GenericRecord>.OpenReader(File.OpenRead(dataFilePath)))
					{
						while (reader.HasNext())
							records.Add(reader.Next());
					}
				});
			return records;
		}
		/// <summary>
		/// Opens the file only for its header; no records are read.
		/// </summary>
		public async Task<Dictionary<string,string>> GetMetas(string dataFilePath)
		{
			var metas = new Dictionary<string, string>();
			await Task.Run(()=>
				{
					using (IFileReader<GenericRecord> reader = DataFileReader<GenericRecord>.OpenReader(File.OpenRead(dataFilePath)))
					{
						ICollection<string> metaKeys = reader.GetMetaKeys();
						foreach (var metaKey in metaKeys)
						{
							metas.Add(metaKey,reader.GetMetaString(metaKey));
						}
					}
				});
			return metas;
		}
		/// <summary>
		/// Converts a typed object to a GenericRecord by a round trip through Avro binary: encode
		/// with SpecificWriter, rewind, then decode with GenericReader using the same schema as
		/// both writer and reader schema.
		/// </summary>
		public static GenericRecord GenerateGenericRecord<T>(T data, Schema schema)
		{
			using (var stream = new MemoryStream())
			{
				var encoder = new BinaryEncoder(stream);
				var decoder = new BinaryDecoder(stream);
				var specificWriter = new SpecificWriter<T>(schema);
				specificWriter.Write(data, encoder);
				encoder.Flush();
				// Rewinding is needed because the decoder shares the stream and would otherwise
				// start at its end.
				stream.Position = 0;

				var reader = new GenericReader<GenericRecord>(schema, schema);
				return reader.Read(null, decoder);
			}
		}

		public static void WriteAvroToFile(string schemaString, string outputFilePath,
			List<Dictionary<string, object>> avroData,
			Dictionary<string, string> meta)
		{
			var schema = Schema.Parse(schemaString) as RecordSchema;
			var writer = new GenericWriter<GenericRecord>(schema);

			// If meta has no avro.codec key, TryGetValue leaves codecName null, which
			// IsNullOrEmpty treats as no codec.
			var codecName = "";
			meta.TryGetValue("avro.codec", out codecName);
			Codec codec = null;
			if (!string.IsNullOrEmpty(codecName))
			{
				codec = Codec.CreateCodecFromString(codecName);
				// Removes the key from the caller's dictionary, so the codec is given only through
				// OpenWriter and is not set again as metadata below.
				meta.Remove("avro.codec");
			}

			using (IFileWriter<GenericRecord> fileWriter =
				DataFileWriter<GenericRecord>.OpenWriter(writer, outputFilePath, codec))
			{
				foreach (var pair in meta)
				{
					// Unlike the instance writers, this loop makes no reserved-key check.
					fileWriter.SetMeta(pair.Key, pair.Value);
				}

				foreach (var datum in avroData)
				{
					// Each dictionary supplies field values keyed by field name.
					var genericRecord = new GenericRecord(schema);
					foreach (var kv in datum)
					{
						genericRecord.Add(kv.Key, kv.Value);
					}
					fileWriter.Append(genericRecord);
				}
			}
		}

		/// <summary>
		/// An iterator: the file opens when enumeration starts and closes when it ends or the
		/// enumerator is disposed, so records stream one at a time.
		/// </summary>
		public static IEnumerable<GenericRecord> ReadAvroFromFile(string filePath)
		{
			using (var reader = DataFileReader<GenericRecord>.OpenReader(File.OpenRead(filePath)))
			{
				while (reader.HasNext())
				{
					yield return reader.Next();
				}
			}
		}

		/// <summary>
		/// 上传avro数据
		/// </summary>
		/// <param name="avroFilePath">avro数据文件路径</param>
		public async Task UploadAvroDataAsync(string avroFilePath)
		{
			// The send time is stamped first so that it is in the uploaded file; the rewrite
			// replaces the file on disk.
			await SetSendTimeAsync(avroFilePath, DateTime.UtcNow);
			var accessToken = await GetAccessTokenAsync(UUID, UserToken);
			// ticket.json exists here because GetAccessTokenAsync either just wrote it or found it
			// present.
			var uploadTicketJsonPath = Path.Combine(Environment.CurrentDirectory, "DCS\\ticket.json");
			var ticket = DeserializeJsonData<Dictionary<string, string>>(uploadTicketJsonPath)["ticket"];
			Dictionary<string, string> uploadUriBlock = await S3Uploader.GetUploadUriBlockAsync(accessToken, ticket, avroFilePath, _appConfig);
			await S3Uploader.PostAvroFileAsync(uploadUriBlock, avroFilePath);
		}

		/// <summary>
		/// Save time is the UTC moment of writing; originating_ip is added only once the static
		/// lookup holds a non-empty result.
		/// </summary>
		private Dictionary<string, string> GetBasicMetas()
		{
			var metas = new Dictionary<string, string>();
			metas.Add("ixtelin.uid", UUID);
			metas.Add("ixtelin.pid", _appConfig.ClientId);
			metas.Add("ixtelin.save_time", FormatDateTime(DateTime.UtcNow));
			if (!string.IsNullOrEmpty(_externalIP))
			{
				metas.Add("ixtelin.originating_ip", _externalIP);
			}
			return metas;
		}

		private Dictionary<string, string> MergeMetas(params Dictionary<string, string>[] metas)
		{
			Dictionary<string, string> mergeMetas = new Dictionary<string, string>();
			foreach (Dictionary<string, string> metaPair in metas)
			{
				foreach (var pair in metaPair)
				{
					// Later dictionaries win. Caller metas override the basic ones, for example a
					// caller-supplied ixtelin.uid.
					if (mergeMetas.ContainsKey(pair.Key))
						mergeMetas[pair.Key] = pair.Value;
					else
						mergeMetas.Add(pair.Key, pair.Value);
				}
			}
			return mergeMetas;
		}

		private Task SetSendTimeAsync(string avroFilePath, DateTime sendTime)
		{
			return Task.Run(() => SetSendTime(avroFilePath, sendTime));
		}

		/// <summary>
		/// Avro headers are written when a file is created, so changing metadata means copying
		/// every record into a .tmp file and swapping it in.
		/// </summary>
		private void SetSendTime(string avroFilePath, DateTime sendTime)
		{
				string tempPath = avroFilePath + ".tmp";
				using (var reader = DataFileReader<GenericRecord>.OpenReader(avroFilePath))
				{
					// An empty file is left untouched and gets no send time.
					if (!reader.HasNext()) return;
					// The first record supplies the schema for the new writer and is then written
					// first, which keeps record order.
					var genericRecord = reader.Next();
					var writer = new GenericWriter<GenericRecord>(genericRecord.Schema);
					using (var fileWriter = DataFileWriter<GenericRecord>.OpenWriter(writer, tempPath))
					{
						var metakeys = reader.GetMetaKeys();
						foreach(var metakey in metakeys)
						{
							// Any earlier send time is dropped so that only the new one is
							// present.
							if(!fileWriter.IsReservedMeta(metakey)&&metakey != "ixtelin.send_datetime")
							fileWriter.SetMeta(metakey, reader.GetMeta(metakey));

						}
						 
						fileWriter.SetMeta("ixtelin.send_datetime", FormatDateTime(sendTime));
						fileWriter.Append(genericRecord);
						while (reader.HasNext())
							fileWriter.Append(reader.Next());
					}
				}

				// Delete then Move swaps the copy in; both the reader and the writer are closed by
				// this point.
				File.Delete(avroFilePath);
				File.Move(tempPath, avroFilePath);
		}

		private static readonly CultureInfo DateTimeCultureInfo = new CultureInfo("en-US");

		/// <summary>
		/// Not awaited by the constructor, and failures are ignored, which leaves _externalIP
		/// unchanged.
		/// </summary>
		private async void GetExternalIP()
		{
			try
			{
				_externalIP = await IPHelper.GetExternalIPAsync(_appConfig);
			}
			catch {}
		}

		/// <summary>
		/// Returns an access token, using files cached under DCS in the current directory.
		/// </summary>
		private async Task<string> GetAccessTokenAsync(string uuid, string userToken)
		{
			string dcsFolderPath = Path.Combine(Environment.CurrentDirectory, "DCS");
			MakeSureDirectoryExist(dcsFolderPath);
			string refreshTokenPath = Path.Combine(dcsFolderPath, "refresh_token.json");
			string ticketPath = Path.Combine(dcsFolderPath, "ticket.json");

			// With either file missing, it logs in with uuid and userToken and saves both the
			// refresh token and the ticket.
			if (!File.Exists(refreshTokenPath) || !File.Exists(ticketPath))
			{
				var tokensDic = await OAuth.GetTokenByUUIDAsync(uuid, userToken, _appConfig);
				var refreshTokenDic = new Dictionary<string, string>();
				refreshTokenDic.Add("refresh_token", tokensDic["refresh_token"]);
				SerializeJsonData(refreshTokenPath, refreshTokenDic);
				var ticketDic = new Dictionary<string, string>();
				ticketDic.Add("ticket", tokensDic["ticket"]);
				SerializeJsonData(ticketPath, ticketDic);
				return tokensDic["access_token"];
			}
			else
			{
				try
				{
					// Refresh path: only the refresh token file is replaced; the saved ticket is
					// kept.
					var refreshToken = DeserializeJsonData<Dictionary<string, string>>(refreshTokenPath)["refresh_token"];
					var tokensDic = await OAuth.GetTokenByRefreshAsync(uuid, refreshToken, _appConfig);
					var refreshTokenDic = new Dictionary<string, string>();
					refreshTokenDic.Add("refresh_token", tokensDic["refresh_token"]);
					SerializeJsonData(refreshTokenPath, refreshTokenDic);
					return tokensDic["access_token"];
				}
				catch { }
				// Any failure in the refresh path deletes both files, so the recursive call below
				// takes the login branch.
				await Task.Run(() => 
					{
						File.Delete(refreshTokenPath);
						File.Delete(ticketPath);
					});
				
			}
			return await GetAccessTokenAsync(uuid, userToken);
		}

		private static T DeserializeJsonData<T>(string filePath)
		{
			string strJsonData = File.ReadAllText(filePath);
			return JsonConvert.DeserializeObject<T>(strJsonData);
		}

		private static void SerializeJsonData(string filename, object data)
		{
			string fileJsonData = JsonConvert.SerializeObject(data, Formatting.Indented);
			File.WriteAllText(filename, fileJsonData);
		}

		private static void MakeSureDirectoryExist(string dirPath)
		{
			if (!Directory.Exists(dirPath))
				Directory.CreateDirectory(dirPath);
		}

		private static string FormatDateTime(DateTime time)
		{
			// T and Z are copied as literals; Z is not a conversion, so callers pass UTC times.
			// The en-US culture fixes the ':' separator and the Gregorian calendar.
			return time.ToString("yyyy-MM-ddTHH:mm:ssZ", DateTimeCultureInfo);
		}
	}
}

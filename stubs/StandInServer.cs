// A stand-in, not the real services: it plays the sign-in service (oauth/token), the upload
// service (upload/uri), the storage (upload/store) and the external IP service (ip) that
// DataCaptureService talks to, on one HTTP prefix, so that uploads can run on this machine.
// What it issues is kept in memory only; stored files go under their key in a storage folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace StandIn
{
	public class StandInServer : IDisposable
	{
		private class Grant
		{
			public string Uuid;
			public string Ticket;
		}

		private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

		private readonly HttpListener _listener = new HttpListener();
		private readonly string _prefix;
		private readonly string _storageFolder;
		private readonly Dictionary<string, Grant> _accessTokens = new Dictionary<string, Grant>();
		private readonly Dictionary<string, Grant> _refreshTokens = new Dictionary<string, Grant>();
		/// <summary>
		/// Issued upload blocks, by signature, each holding its key; a block is taken once.
		/// </summary>
		private readonly Dictionary<string, string> _blocks = new Dictionary<string, string>();

		public StandInServer(string prefix, string storageFolder)
		{
			_prefix = prefix;
			_storageFolder = storageFolder;
			_listener.Prefixes.Add(prefix);
		}

		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
			string storageFolder = args.Length > 1 ? args[1] : "storage";
			var server = new StandInServer(prefix, storageFolder);
			server.Start();
			Console.WriteLine("Stand-in server on " + prefix + ", storing into " + Path.GetFullPath(storageFolder));
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			_listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Answer(context);
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			byte[] body;
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				body = memory.ToArray();
			}

			int status;
			string answer;
			switch (request.Url.AbsolutePath.Trim('/'))
			{
				case "oauth/token":
					status = IssueToken(ParseForm(body), out answer);
					break;
				case "upload/uri":
					status = IssueUploadBlock(request.Headers["Authorization"], ParseForm(body), out answer);
					break;
				case "upload/store":
					status = Store(ParseMultipart(request.ContentType, body), out answer);
					break;
				case "ip":
					status = 200;
					answer = request.RemoteEndPoint.Address.ToString();
					break;
				default:
					status = 404;
					answer = "";
					break;
			}

			Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " " + status);
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = status;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private int IssueToken(Dictionary<string, string> form, out string answer)
		{
			answer = "";
			Grant grant;
			string grantType = Field(form, "grant_type");
			if (grantType == "uuid")
			{
				if (Field(form, "client_id") == "" || Field(form, "uuid") == "")
					return 400;
				grant = new Grant { Uuid = form["uuid"], Ticket = NewSecret() };
			}
			else if (grantType == "refresh_token" && _refreshTokens.TryGetValue(Field(form, "refresh_token"), out grant))
			{
				_refreshTokens.Remove(form["refresh_token"]);
			}
			else
			{
				return 400;
			}

			var tokens = new Dictionary<string, string>
			{
				{ "access_token", NewSecret() },
				{ "refresh_token", NewSecret() }
			};
			if (grantType == "uuid")
				tokens.Add("ticket", grant.Ticket);
			_accessTokens.Add(tokens["access_token"], grant);
			_refreshTokens.Add(tokens["refresh_token"], grant);
			answer = JsonConvert.SerializeObject(tokens);
			return 200;
		}

		private int IssueUploadBlock(string authorization, Dictionary<string, string> form, out string answer)
		{
			answer = "";
			Grant grant;
			const string bearer = "Bearer ";
			if (authorization == null || !authorization.StartsWith(bearer)
				|| !_accessTokens.TryGetValue(authorization.Substring(bearer.Length), out grant)
				|| Field(form, "ticket") != grant.Ticket || Field(form, "file_name") == "")
				return 401;

			var block = new Dictionary<string, string>
			{
				{ "url", _prefix + "upload/store" },
				{ "key", grant.Uuid + "/" + form["file_name"] },
				{ "signature", NewSecret() }
			};
			_blocks.Add(block["signature"], block["key"]);
			answer = JsonConvert.SerializeObject(block);
			return 200;
		}

		private int Store(Dictionary<string, byte[]> parts, out string answer)
		{
			answer = "";
			string key = parts.ContainsKey("key") ? Encoding.UTF8.GetString(parts["key"]) : "";
			string signature = parts.ContainsKey("signature") ? Encoding.UTF8.GetString(parts["signature"]) : "";
			string issuedKey;
			if (!_blocks.TryGetValue(signature, out issuedKey) || issuedKey != key || !parts.ContainsKey("file"))
				return 403;
			_blocks.Remove(signature);

			string path = Path.Combine(_storageFolder, key);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, parts["file"]);
			using (var md5 = MD5.Create())
			{
				answer = string.Concat(md5.ComputeHash(parts["file"]).Select(b => b.ToString("x2")));
			}
			return 201;
		}

		private static string Field(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) ? value : "";
		}

		private static string NewSecret()
		{
			return Guid.NewGuid().ToString("N");
		}

		private static Dictionary<string, string> ParseForm(byte[] body)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] nameValue = pair.Split(new[] { '=' }, 2);
				form[Unescape(nameValue[0])] = nameValue.Length > 1 ? Unescape(nameValue[1]) : "";
			}
			return form;
		}

		private static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}

		/// <summary>
		/// Splits a multipart/form-data body into its parts by name. Latin-1 maps each byte to one
		/// char and back, so a file's bytes come through unchanged.
		/// </summary>
		private static Dictionary<string, byte[]> ParseMultipart(string contentType, byte[] body)
		{
			var parts = new Dictionary<string, byte[]>();
			Match boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
			if (!boundary.Success)
				return parts;

			string text = Latin1.GetString(body);
			foreach (string part in text.Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
			{
				int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				Match name = Regex.Match(part, "\\bname=\"?([^\";\r\n]+)\"?");
				if (headerEnd < 0 || !name.Success || name.Index > headerEnd)
					continue;
				string content = part.Substring(headerEnd + 4);
				if (content.EndsWith("\r\n"))
					content = content.Substring(0, content.Length - 2);
				parts[name.Groups[1].Value] = Latin1.GetBytes(content);
			}
			return parts;
		}
	}
}

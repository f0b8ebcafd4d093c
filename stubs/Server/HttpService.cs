// Stand-in for the game's HTTP services: the platform maintenance/config request, the platform sign-in
// (anonymous login and access-key check), the event list, the app promotion and the replay store, on 127.0.0.1 only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace StandInServer
{
	/// <summary>
	/// The stand-in HTTP service. Paths (all GET unless noted; every JSON value the client casts to string is a string):
	/// <list type="bullet">
	/// <item><c>/sop/maintenance</c> (any suffix or query): the maintenance JSON, LoginServer = this host and the login port.</item>
	/// <item><c>/sop/login/anonymous?guest=…&amp;m_key=…&amp;m_data=…</c>: anonymous sign-in; m_data, when given, must be
	/// md5hex(guest + login key + m_key).</item>
	/// <item><c>/sop/login/check?access_key=…</c>: access-key check.</item>
	/// <item><c>/sop/event</c> (any query): the event list JSON built from <see cref="EventsOpen"/> and <see cref="Events"/>.</item>
	/// <item><c>/sop/app/promotion</c> (any query): <see cref="Promotion"/> as "result" with error "0", or error "1" when there is none.</item>
	/// <item><c>/replay/push?video=NAME</c> (POST/PUT; a multipart file part or the raw body) and <c>/replay/pull?video=NAME</c>
	/// (GET/POST; the bytes, or the body "error" when unknown); also <c>/replay/NAME</c> with PUT/POST to store and GET to read.</item>
	/// </list>
	/// Anything else answers 404 at once.
	/// </summary>
	public sealed class HttpService
	{
		/// <summary>Login key the client signs its anonymous login with (SopLoginAndBindHelper.public_key_login).</summary>
		public const string LoginSigningKey = "PUBLIC_KEY_LOGIN_PLACEHOLDER";
		/// <summary>Body of a replay download that finds nothing (ReplayUtils.REPLAY_NOT_FOUND).</summary>
		public const string ReplayNotFound = "error";

		private readonly StandInServerOptions options;
		private readonly AccountRegistry accounts;
		private readonly Func<int> loginPort;
		private readonly ConcurrentDictionary<string, byte[]> replays = new ConcurrentDictionary<string, byte[]>();
		private HttpListener listener;

		/// <summary>Whether the event centre is open ("isOpen" of /sop/event).</summary>
		public volatile bool EventsOpen;
		/// <summary>The running events, each an "ActivityReport" record (Name, Comment, Time, TaskID, Url, StartTime ...: strings).</summary>
		public readonly List<Dictionary<string, string>> Events = new List<Dictionary<string, string>>();
		/// <summary>The promoted app (id, title, content, img, points, points_name, target_app_sign, click_url: strings), or null.</summary>
		public volatile Dictionary<string, string> Promotion;
		/// <summary>Whether the free-gold offer wall is offered ("OfferShowFlag" of the start-up config).</summary>
		public volatile bool OffersOpen;
		/// <summary>Whether the cash rewards are offered ("CashShowFlag" of the start-up config).</summary>
		public volatile bool CashOpen;
		/// <summary>Whether the rating reward is offered ("RateShowFlag" of the start-up config).</summary>
		public volatile bool RatingOpen;

		public HttpService(StandInServerOptions pOptions, AccountRegistry pAccounts, Func<int> pLoginPort)
		{
			options = pOptions;
			accounts = pAccounts;
			loginPort = pLoginPort;
		}

		public int Port { get; private set; }

		/// <summary>http://host:port (no trailing slash).</summary>
		public string BaseUrl
		{
			get { return "http://" + options.Host + ":" + Port; }
		}

		public bool IsRunning
		{
			get { return listener != null; }
		}

		public void Start()
		{
			if (listener != null)
			{
				return;
			}
			Port = options.HttpPort != 0 ? options.HttpPort : FreePort(options.Host);
			HttpListener started = new HttpListener();
			started.Prefixes.Add("http://" + options.Host + ":" + Port + "/");
			started.Start();
			listener = started;
			Task.Run(() => AcceptLoop(started));
			Console.WriteLine("[StandInServer http] listening on " + BaseUrl);
		}

		public void Stop()
		{
			HttpListener old = listener;
			listener = null;
			if (old != null)
			{
				old.Close();
				Console.WriteLine("[StandInServer http] stopped");
			}
		}

		/// <summary>Stores replay bytes under a name (what an upload does).</summary>
		public void StoreReplay(string pName, byte[] pBytes)
		{
			replays[pName] = (byte[])pBytes.Clone();
		}

		/// <summary>The replay bytes stored under a name, or null.</summary>
		public byte[] FindReplay(string pName)
		{
			byte[] bytes;
			return replays.TryGetValue(pName, out bytes) ? (byte[])bytes.Clone() : null;
		}

		/// <summary>
		/// The maintenance/config JSON: the maintenance message, versions and bulletin of the
		/// options, this login server; the promotion, offer, cash and rating flags "1" while the service holds a promotion,
		/// offers the offer wall, cash, the rating reward.
		/// </summary>
		public string MaintenanceJson()
		{
			Dictionary<string, string> update = new Dictionary<string, string>();
			update["isMaintain"] = options.MaintenanceMessage.Length > 0 ? "1" : "0";
			update["Message"] = options.MaintenanceMessage;
			update["isUpdate"] = "0";
			update["url"] = "";
			update["version"] = options.LatestClientVersion;
			update["version_prompt"] = options.ClientVersion;
			update["size"] = "";
			update["content"] = "";
			update["bulletin_content"] = options.Bulletin;
			update["CashShowFlag"] = CashOpen ? "1" : "0";
			update["RateShowFlag"] = RatingOpen ? "1" : "0";
			update["OfferShowFlag"] = OffersOpen ? "1" : "0";
			update["PromotionShowFlag"] = Promotion != null ? "1" : "0";
			update["Promotion"] = "";
			update["VideoOfferShowFlag"] = "";
			update["LinkShowFlag"] = "";
			Dictionary<string, string> server = new Dictionary<string, string>();
			server["IP"] = options.Host;
			server["PORT"] = loginPort().ToString();
			Dictionary<string, object> root = new Dictionary<string, object>();
			root["Update"] = update;
			root["LoginServer"] = new object[] { server };
			return JsonSerializer.Serialize(root);
		}

		private async Task AcceptLoop(HttpListener pListener)
		{
			while (pListener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await pListener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					break;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		private void Handle(HttpListenerContext pContext)
		{
			try
			{
				HttpListenerRequest request = pContext.Request;
				string path = request.Url.AbsolutePath.TrimEnd('/');
				NameValueCollection query = request.QueryString;
				if (path.StartsWith("/sop/maintenance", StringComparison.Ordinal))
				{
					Reply(pContext, 200, "application/json", Encoding.UTF8.GetBytes(MaintenanceJson()));
				}
				else if (path == "/sop/login/anonymous")
				{
					Reply(pContext, 200, "application/json", Encoding.UTF8.GetBytes(AnonymousLogin(query["guest"], query["m_key"], query["m_data"])));
				}
				else if (path == "/sop/event")
				{
					string events;
					lock (Events)
					{
						events = JsonSerializer.Serialize(new Dictionary<string, object> { { "isOpen", EventsOpen ? "1" : "0" }, { "ActivityReport", Events } });
					}
					Reply(pContext, 200, "application/json", Encoding.UTF8.GetBytes(events));
				}
				else if (path == "/sop/app/promotion")
				{
					Dictionary<string, string> promotion = Promotion;
					object answer = promotion == null
						? new Dictionary<string, object> { { "error", "1" }, { "msg", "no promotion" } }
						: new Dictionary<string, object> { { "error", "0" }, { "result", promotion } };
					Reply(pContext, 200, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer)));
				}
				else if (path == "/sop/login/check")
				{
					Reply(pContext, 200, "application/json", Encoding.UTF8.GetBytes(CheckAccessKey(query["access_key"])));
				}
				else if (path == "/replay/push" && (request.HttpMethod == "POST" || request.HttpMethod == "PUT"))
				{
					StoreUpload(pContext, query["video"]);
				}
				else if (path == "/replay/pull")
				{
					SendReplay(pContext, query["video"] ?? FormField(ReadBody(request), request.ContentType, "video"));
				}
				else if (path.StartsWith("/replay/", StringComparison.Ordinal) && path.Length > "/replay/".Length)
				{
					string name = Uri.UnescapeDataString(path.Substring("/replay/".Length));
					if (request.HttpMethod == "GET")
					{
						SendReplay(pContext, name);
					}
					else if (request.HttpMethod == "POST" || request.HttpMethod == "PUT")
					{
						StoreUpload(pContext, name);
					}
					else
					{
						Reply(pContext, 405, "text/plain", Encoding.UTF8.GetBytes("method not allowed"));
					}
				}
				else
				{
					Reply(pContext, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[StandInServer http] request failed: " + e.Message);
				try
				{
					Reply(pContext, 500, "text/plain", Encoding.UTF8.GetBytes("error"));
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>Anonymous sign-in JSON, or errCode 1 for a missing guest or a bad signature.</summary>
		public string AnonymousLogin(string pGuest, string pAppKey, string pSignature)
		{
			if (string.IsNullOrEmpty(pGuest))
			{
				return Error(1, "guest id missing");
			}
			if (pSignature != null && !string.Equals(pSignature, Md5Hex(pGuest + LoginSigningKey + (pAppKey ?? string.Empty)), StringComparison.OrdinalIgnoreCase))
			{
				return Error(1, "bad signature");
			}
			AccountRegistry.Account account = accounts.SignInGuest(pGuest);
			Dictionary<string, string> entry = new Dictionary<string, string>();
			entry["login"] = "1";
			entry["iggid"] = account.JalvedorId.ToString();
			entry["access_key"] = account.AccessKey;
			entry["hasbind"] = "0";
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["0"] = entry;
			Dictionary<string, object> root = new Dictionary<string, object>();
			root["errCode"] = 0;
			root["result"] = result;
			return JsonSerializer.Serialize(root);
		}

		/// <summary>Access-key check JSON: the owner's iggid, or errCode 1 when the key is unknown or replaced.</summary>
		public string CheckAccessKey(string pAccessKey)
		{
			AccountRegistry.Account account = accounts.FindByAccessKey(pAccessKey);
			if (account == null)
			{
				return Error(1, "access key expired");
			}
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["iggid"] = account.JalvedorId.ToString();
			Dictionary<string, object> root = new Dictionary<string, object>();
			root["errCode"] = 0;
			root["result"] = result;
			return JsonSerializer.Serialize(root);
		}

		private void StoreUpload(HttpListenerContext pContext, string pName)
		{
			byte[] body = ReadBody(pContext.Request);
			string fileName;
			byte[] file = MultipartFile(body, pContext.Request.ContentType, out fileName);
			string name = !string.IsNullOrEmpty(pName) ? pName : fileName;
			if (string.IsNullOrEmpty(name))
			{
				Reply(pContext, 400, "text/plain", Encoding.UTF8.GetBytes("replay name missing"));
				return;
			}
			StoreReplay(name, file ?? body);
			Reply(pContext, 200, "text/plain", Encoding.UTF8.GetBytes("ok"));
		}

		private void SendReplay(HttpListenerContext pContext, string pName)
		{
			byte[] bytes = string.IsNullOrEmpty(pName) ? null : FindReplay(pName);
			if (bytes == null)
			{
				Reply(pContext, 200, "text/plain", Encoding.UTF8.GetBytes(ReplayNotFound));
				return;
			}
			Reply(pContext, 200, "application/octet-stream", bytes);
		}

		private static string Error(int pCode, string pText)
		{
			Dictionary<string, object> root = new Dictionary<string, object>();
			root["errCode"] = pCode;
			root["errStr"] = pText;
			return JsonSerializer.Serialize(root);
		}

		private static string Md5Hex(string pText)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(pText));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}

		private static byte[] ReadBody(HttpListenerRequest pRequest)
		{
			if (!pRequest.HasEntityBody)
			{
				return new byte[0];
			}
			MemoryStream body = new MemoryStream();
			pRequest.InputStream.CopyTo(body);
			return body.ToArray();
		}

		/// <summary>Value of a text field of a url-encoded or multipart form body (null when absent).</summary>
		private static string FormField(byte[] pBody, string pContentType, string pField)
		{
			if (pBody.Length == 0 || pContentType == null)
			{
				return null;
			}
			if (pContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
			{
				foreach (string pair in Encoding.UTF8.GetString(pBody).Split('&'))
				{
					int equals = pair.IndexOf('=');
					if (equals > 0 && Uri.UnescapeDataString(pair.Substring(0, equals)) == pField)
					{
						return Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
					}
				}
				return null;
			}
			foreach (MultipartPart part in MultipartParts(pBody, pContentType))
			{
				if (part.Name == pField && part.FileName == null)
				{
					return Encoding.UTF8.GetString(part.Content);
				}
			}
			return null;
		}

		/// <summary>The first file part of a multipart body (null when the body is not multipart or has none).</summary>
		private static byte[] MultipartFile(byte[] pBody, string pContentType, out string pFileName)
		{
			pFileName = null;
			foreach (MultipartPart part in MultipartParts(pBody, pContentType))
			{
				if (part.FileName != null)
				{
					pFileName = part.FileName;
					return part.Content;
				}
			}
			return null;
		}

		private sealed class MultipartPart
		{
			public string Name;
			public string FileName;
			public byte[] Content;
		}

		private static List<MultipartPart> MultipartParts(byte[] pBody, string pContentType)
		{
			List<MultipartPart> parts = new List<MultipartPart>();
			if (pContentType == null || !pContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
			{
				return parts;
			}
			string boundary = null;
			foreach (string parameter in pContentType.Split(';'))
			{
				string trimmed = parameter.Trim();
				if (trimmed.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
				{
					boundary = trimmed.Substring("boundary=".Length).Trim('"');
				}
			}
			if (string.IsNullOrEmpty(boundary))
			{
				return parts;
			}
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
			int position = IndexOf(pBody, delimiter, 0);
			while (position >= 0)
			{
				int partStart = position + delimiter.Length;
				if (partStart + 2 <= pBody.Length && pBody[partStart] == '-' && pBody[partStart + 1] == '-')
				{
					break;
				}
				int next = IndexOf(pBody, delimiter, partStart);
				if (next < 0)
				{
					break;
				}
				int headersEnd = IndexOf(pBody, headerEnd, partStart);
				if (headersEnd > 0 && headersEnd < next)
				{
					string headers = Encoding.UTF8.GetString(pBody, partStart, headersEnd - partStart);
					int contentStart = headersEnd + headerEnd.Length;
					// The part ends with CRLF before the next delimiter.
					int contentEnd = next - 2;
					MultipartPart part = new MultipartPart();
					part.Name = HeaderParameter(headers, "name");
					part.FileName = HeaderParameter(headers, "filename");
					part.Content = new byte[Math.Max(0, contentEnd - contentStart)];
					Array.Copy(pBody, contentStart, part.Content, 0, part.Content.Length);
					parts.Add(part);
				}
				position = next;
			}
			return parts;
		}

		/// <summary>A parameter of the part's Content-Disposition header (quoted or not), or null.</summary>
		private static string HeaderParameter(string pHeaders, string pName)
		{
			foreach (string line in pHeaders.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				foreach (string parameter in line.Split(';'))
				{
					int equals = parameter.IndexOf('=');
					if (equals > 0 && string.Equals(parameter.Substring(0, equals).Trim(), pName, StringComparison.OrdinalIgnoreCase))
					{
						return parameter.Substring(equals + 1).Trim().Trim('"');
					}
				}
			}
			return null;
		}

		private static int IndexOf(byte[] pHaystack, byte[] pNeedle, int pFrom)
		{
			for (int i = pFrom; i <= pHaystack.Length - pNeedle.Length; i++)
			{
				int j = 0;
				while (j < pNeedle.Length && pHaystack[i + j] == pNeedle[j])
				{
					j++;
				}
				if (j == pNeedle.Length)
				{
					return i;
				}
			}
			return -1;
		}

		private static void Reply(HttpListenerContext pContext, int pStatus, string pContentType, byte[] pBody)
		{
			HttpListenerResponse response = pContext.Response;
			response.StatusCode = pStatus;
			response.ContentType = pContentType;
			response.ContentLength64 = pBody.Length;
			response.OutputStream.Write(pBody, 0, pBody.Length);
			response.OutputStream.Close();
		}

		private static int FreePort(string pHost)
		{
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Parse(pHost), 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}
	}
}

// Stand-in for the game's API server: a minimal HTTP server on 127.0.0.1 that decrypts ApiManager's
// requests, runs each command against the in-memory state and the tables, and encrypts the reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GameServerStub
{
	/// <summary>
	/// The game server for one run: Start(port) listens on 127.0.0.1 (port 0 takes any free port)
	/// and returns the URL to give the game as GAME_SERVER_URL; Stop ends it. State lives in memory.
	/// </summary>
	public partial class GameServer
	{
		const string RequestKey = "REQUEST_KEY_PLACEHOLDER";
		const string ResponseKey = "RESPONSE_KEY_PLACEHOLDER";

		delegate JObject Command(Call call);

		class Entry
		{
			public Command run;
			public bool session;
		}

		readonly Dictionary<string, Entry> commands = new Dictionary<string, Entry>();
		readonly Random random = new Random();
		TcpListener listener;
		Thread acceptThread;

		public ServerTables Tables { get; private set; }
		public ServerState State { get; private set; }
		public string Url { get; private set; }

		/// <summary>Where the room server listens; handed out with room create and join.</summary>
		public string RoomServerHost { get; set; }
		public int RoomServerPort { get; set; }
		/// <summary>The tutorial level a new account starts at: -1, a new user (the default), or a
		/// finished tutorial (--tutorial-done), to reach the lobby without playing it.</summary>
		public int NewAccountTutorial = -1;

		public GameServer() : this(Path.Combine(AppContext.BaseDirectory, "Resources"))
		{
		}

		/// <summary>resourcesDir holds TableData/ (the game's tables) as src/Resources does.</summary>
		public GameServer(string resourcesDir)
		{
			Tables = new ServerTables(resourcesDir);
			State = new ServerState();
			RoomServerHost = "127.0.0.1";
			RoomServerPort = 5081;
			AddAccountCommands();
			AddUnitCommands();
			AddGachaCommands();
			AddFriendCommands();
			AddQuestCommands();
			AddMailCommands();
			AddShopCommands();
			AddMultiCommands();
		}

		public string Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
			RoomServerPort = StartRoomServer(port == 0 ? 0 : RoomServerPort);
			acceptThread = new Thread(AcceptLoop);
			acceptThread.IsBackground = true;
			acceptThread.Start();
			return Url;
		}

		public void Stop()
		{
			if (listener == null)
				return;
			listener.Stop();
			listener = null;
			acceptThread.Join(2000);
		}

		void Add(string name, bool session, Command run)
		{
			commands[name] = new Entry { run = run, session = session };
		}

		/// <summary>Local time without a zone, as the client compares it with its own clock.</summary>
		internal static DateTime Now
		{
			get { return DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified); }
		}

		#region HTTP
		void AcceptLoop()
		{
			TcpListener l = listener;
			while (true)
			{
				TcpClient client;
				try { client = l.AcceptTcpClient(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(delegate { Serve(client); });
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					string method, path;
					byte[] body = ReadRequest(stream, out method, out path);
					if (method == "GET")
					{
						// Banner and dungeon images: a blank 1x1 picture for any name under /res/.
						if (path.StartsWith("/res/"))
							WriteResponse(stream, "200 OK", "image/png", BlankPng);
						else
							WriteResponse(stream, "404 Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"));
						return;
					}
					string reply;
					try
					{
						reply = Handle(Encoding.UTF8.GetString(body));
					}
					catch (FormatException)
					{
						WriteResponse(stream, "400 Bad Request", "text/plain", Encoding.UTF8.GetBytes("bad request"));
						return;
					}
					WriteResponse(stream, "200 OK", "text/plain", Encoding.UTF8.GetBytes(reply));
				}
				catch (Exception)
				{
					// A broken or cut-off connection: nothing to answer.
				}
			}
		}

		static byte[] ReadRequest(Stream stream, out string method, out string path)
		{
			MemoryStream head = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				head.WriteByte((byte)b);
				byte[] h = head.GetBuffer();
				int n = (int)head.Length;
				if (n >= 4 && h[n - 4] == '\r' && h[n - 3] == '\n' && h[n - 2] == '\r' && h[n - 1] == '\n')
					break;
			}
			string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
			string[] first = lines[0].Split(' ');
			if (first.Length < 2)
				throw new IOException("bad request line");
			method = first[0];
			path = first[1];
			int length = 0;
			foreach (string line in lines)
			{
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					length = int.Parse(line.Substring(15).Trim());
			}
			byte[] body = new byte[length];
			int read = 0;
			while (read < length)
			{
				int n = stream.Read(body, read, length - read);
				if (n <= 0)
					throw new IOException("body cut short");
				read += n;
			}
			return body;
		}

		static void WriteResponse(Stream stream, string status, string type, byte[] body)
		{
			string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
			byte[] h = Encoding.ASCII.GetBytes(head);
			stream.Write(h, 0, h.Length);
			stream.Write(body, 0, body.Length);
			stream.Flush();
		}

		static readonly byte[] BlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
		#endregion

		#region Commands
		/// <summary>
		/// One encrypted request in, one encrypted reply out: res_result tells success or the error
		/// code, and a logged-in caller also gets its sync_result flags.
		/// </summary>
		string Handle(string encrypted)
		{
			JObject request;
			try
			{
				request = JObject.Parse(FGCrypt.AesDecryptBase64(encrypted, RequestKey));
			}
			catch (Exception e)
			{
				throw new FormatException(e.Message);
			}

			JObject reply;
			lock (State)
			{
				Call call = new Call(request);
				try
				{
					// A game command is "<game prefix>_EX_<name>" (with the prefix spelled more than one
					// way in ApiManager); it is looked up by its "EX_<name>" part.
					string name = (string)request["CMD"];
					if (name != null) name = System.Text.RegularExpressions.Regex.Replace(name, "^[A-Z]+_(?=EX_)", "");
					Entry entry;
					if (name == null || !commands.TryGetValue(name, out entry))
						throw new ApiError(ApiErrorType.WrongRequest, "Unknown command " + name + ".");
					if (entry.session)
						call.User = CheckSession(request);
					reply = entry.run(call) ?? new JObject();
					reply["res_result"] = new JObject { { "result", true }, { "err_code", ApiErrorType.OK }, { "err_msg", "" } };
				}
				catch (ApiError e)
				{
					reply = Refusal(e.Code, e.Message);
				}
				catch (Exception e)
				{
					// A request the commands did not foresee (a null entry, a wrong type) still gets an answer.
					reply = Refusal(ApiErrorType.UnknownError, e.GetType().Name + ": " + e.Message);
				}
				if (call.User != null)
					reply["sync_result"] = SyncResult(call.User);
			}
			return FGCrypt.AesEncryptBase64(reply.ToString(Formatting.None), ResponseKey);
		}

		static JObject Refusal(int code, string message)
		{
			return new JObject { { "res_result", new JObject { { "result", false }, { "err_code", code }, { "err_msg", message } } } };
		}

		Account CheckSession(JObject request)
		{
			JToken oid = request["user_oid"];
			JToken key = request["sessionkey"];
			Account acc;
			if (oid == null || key == null || !State.Accounts.TryGetValue(oid.Value<long>(), out acc) || acc.SessionKey != key.Value<long>())
				throw new ApiError(ApiErrorType.FailLogon, "Your session has ended. Please log in again.");
			return acc;
		}

		/// <summary>A command's parameters, read leniently (numbers may come as strings).</summary>
		class Call
		{
			public readonly JObject Params;
			public Account User;

			public Call(JObject request)
			{
				Params = request;
			}

			JToken Get(string key)
			{
				JToken t = Params[key];
				if (t == null || t.Type == JTokenType.Null)
					throw new ApiError(ApiErrorType.ParamNotValidError, "Missing parameter " + key + ".");
				return t;
			}

			public bool Has(string key)
			{
				JToken t = Params[key];
				return t != null && t.Type != JTokenType.Null;
			}

			public int Int(string key)
			{
				try { return Get(key).Value<int>(); }
				catch (FormatException) { throw new ApiError(ApiErrorType.ParamNotValidError, "Bad parameter " + key + "."); }
			}

			public long Long(string key)
			{
				try { return Get(key).Value<long>(); }
				catch (FormatException) { throw new ApiError(ApiErrorType.ParamNotValidError, "Bad parameter " + key + "."); }
			}

			public string Str(string key)
			{
				return Get(key).Value<string>();
			}

			public bool Bool(string key)
			{
				return Get(key).Value<bool>();
			}

			/// <summary>A JSON array, or a string holding one; missing gives an empty array.</summary>
			public long[] Longs(string key)
			{
				if (!Has(key))
					return new long[0];
				return Json(key).Select(t => t.Value<long>()).ToArray();
			}

			/// <summary>Nested JSON, whether sent as JSON or as a string of JSON.</summary>
			public JToken Json(string key)
			{
				JToken t = Get(key);
				return t.Type == JTokenType.String ? JToken.Parse((string)t) : t;
			}
		}

		/// <summary>A refusal: the command answers res_result false with this code and message.</summary>
		class ApiError : Exception
		{
			public readonly int Code;

			public ApiError(int code, string message) : base(message)
			{
				Code = code;
			}
		}
		#endregion

		#region JSON
		static readonly JsonSerializer Wire = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new WireContractResolver() });

		/// <summary>A game object as the client reads it: only its JsonProperty fields go on the wire.</summary>
		static JToken ToJson(object o)
		{
			return o == null ? (JToken)JValue.CreateNull() : JToken.FromObject(o, Wire);
		}

		/// <summary>
		/// Types that name their wire fields with JsonProperty send only those (so client-side
		/// helpers such as ApiUserFriend.userCharacter stay out); other types send their fields.
		/// </summary>
		class WireContractResolver : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				IList<JsonProperty> all = base.CreateProperties(type, memberSerialization);
				bool named = type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
					.Any(m => m.GetCustomAttribute<JsonPropertyAttribute>() != null);
				if (!named)
					return all;
				return all.Where(p => p.AttributeProvider.GetAttributes(typeof(JsonPropertyAttribute), true).Count > 0).ToList();
			}
		}
		#endregion
	}
}

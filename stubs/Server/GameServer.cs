// Stands in for the game's server. A small HTTP server on 127.0.0.1 only (System.Net.HttpListener)
// that answers every API path the game's ComManager calls (PHP.ADRS_*), in the shapes ComManager
// reads: the request is the form field "request" holding JSON; the answer is gzip, JSON (or
// MessagePack where the request asks for it, with Content-Type application/x-msgpack) of the form
// {"code": n, "session_id": s, "result": ..., "error_msg": m}; authorization sets the session as
// the RTDSESSID cookie and every other call needs it. Answers come from the request and a small
// state held in memory (ServerState.cs): users made by create-user, sessions made by authorize,
// units, friends, presents, quest orders, bills, trees; the users are kept in GameServerState.json
// in the game's data folder (GAME_DATA_PATH, when set as it starts): written when they change,
// read when it starts. Masters, level data and products come from the files in Data/ (ServerData.cs). A request sent again with the same token after a success
// gets the same answer without being applied twice. Tests and host/ start it with
// GameServer.Start(port) and end it with Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using MessagePack;
using MessagePack.Resolvers;

namespace GameServerStandIn
{
	/// <summary>The result codes, numbered as the game's CommunicationRTD.PROC_CODE.</summary>
	public enum Code
	{
		OK = 0,
		ERROR = 1,
		RETRY = 2,
		TIMEOUT_RETRY = 3,
		DB_DEADLOCK = 4,
		RESTART = 5,
		SERVER_MENTENANCE = 6,
		INVALID_VERSION = 7,
		INVAILD_USR = 8,
		MOVE_DATA_FAILD = 9,
		NG_NAME = 10,
		MULTI_MAINTENANCE = 11,
		NO_USER = 20,
		ALREADY_FRIEND = 21,
		FRIEND_OVER = 22,
		ACTION_POINT_FULL = 30,
		BUY_MAX_FRIEND_LIMIT = 31,
		INVALID_PURCHASE = 40,
		PURCHASE_DIFFERENT = 41,
		PURCHASE_OUT_OF_PERIOD = 42,
		PURCHASE_OVER_LIMIT = 43,
		PURCHASE_STOP = 44,
		YORITREE_RETURN_TITLE = 50,
	}

	/// <summary>What a handler gives back: a code, the result and, for some calls, more fields.</summary>
	sealed class Answer
	{
		public Code Code;
		public JsonNode Result;
		public string ErrorMsg;
		public JsonObject Extra;
	}

	/// <summary>One request being answered.</summary>
	sealed class Call
	{
		public string Path;
		public JsonObject Req;
		public User User;
		public string SessionId;
		public DateTime Now;
		public bool UseMsgPack;
	}

	/// <summary>An answer ready to send.</summary>
	sealed class Reply
	{
		public int Status = 200;
		public byte[] Body;
		public string ContentType;
		public bool Gzip;
		public string SetSession;
		public bool Ok;
	}

	public sealed partial class GameServer
	{
		public const string SessionCookie = "RTDSESSID";
		/// <summary>The oldest client version let in.</summary>
		public const string MinVersion = "10.0.0";
		const int SessionLifeSec = 3600;
		const string JsonType = "application/json; charset=utf-8";
		const string MsgPackType = "application/x-msgpack";

		delegate Answer Handler(Call call);

		sealed class Route
		{
			public Handler Handler;
			public bool NeedSession;
		}

		static readonly MessagePackSerializerOptions s_MsgPack = ContractlessStandardResolver.Options;

		readonly HttpListener m_Listener = new HttpListener();
		readonly Dictionary<string, Route> m_Routes = new Dictionary<string, Route>();
		readonly object m_Lock = new object();
		readonly ServerData m_Data;
		readonly ServerState m_State = new ServerState();
		readonly string m_StateFile;
		Task m_Loop;
		const string StateFileName = "GameServerState.json";

		/// <summary>The port it listens on, on 127.0.0.1.</summary>
		public int Port { get; private set; }

		/// <summary>"127.0.0.1:port": the value for the game's GAME_SERVER setting.</summary>
		public string Address { get { return "127.0.0.1:" + Port; } }

		/// <summary>Answers every call with SERVER_MENTENANCE while set.</summary>
		public bool Maintenance { get; set; }

		/// <summary>The multiplay maintenance check answers MULTI_MAINTENANCE while set.</summary>
		public bool MultiMaintenance { get; set; }

		/// <summary>The product list answers PURCHASE_STOP while set.</summary>
		public bool PurchaseStop { get; set; }

		/// <summary>Gives a player count units of the kind, as a long-time player holds them.</summary>
		public void GiveUnits(uint userId, int unitId, int count)
		{
			lock (m_Lock)
			{
				for (int i = 0; i < count; i++) m_State.FindUser(userId).AddUnit(unitId, 1);
				Keep();
			}
		}

		/// <summary>The tries of a map event a player has spent.</summary>
		public int MapEventCount(uint userId, uint eventId)
		{
			lock (m_Lock)
			{
				int count;
				m_State.FindUser(userId).MapEventCount.TryGetValue(eventId, out count);
				return count;
			}
		}

		/// <summary>Starts a server on 127.0.0.1:port (0 for a free port), with the shipped data.</summary>
		public static GameServer Start(int port)
		{
			return Start(port, null);
		}

		/// <summary>As Start(port), with the data of another folder (laid out as Data/).</summary>
		public static GameServer Start(int port, string dataDir)
		{
			GameServer server = new GameServer(dataDir ?? DefaultDataDir());
			server.Listen(port);
			return server;
		}

		GameServer(string dataDir)
		{
			m_Data = new ServerData(dataDir);
			RegisterRoutes();
			string folder = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
				m_StateFile = Path.Combine(folder, StateFileName);
				m_State.Load(m_StateFile);
			}
		}

		/// <summary>Writes the state to its file (when it has one and the state changed).</summary>
		void Keep()
		{
			if (m_StateFile != null) m_State.Save(m_StateFile);
		}

		/// <summary>Data/ as copied beside this assembly.</summary>
		static string DefaultDataDir()
		{
			return Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "GameServerData");
		}

		void Add(string path, Handler handler, bool needSession = true)
		{
			m_Routes[path] = new Route { Handler = handler, NeedSession = needSession };
		}

		void Listen(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_Listener.Start();
			m_Loop = Task.Run(AcceptLoop);
		}

		/// <summary>Stops listening; requests on the way are dropped.</summary>
		public void Stop()
		{
			if (!m_Listener.IsListening) return;
			m_Listener.Stop();
			m_Listener.Close();
			try
			{
				if (m_Loop != null) m_Loop.Wait(TimeSpan.FromSeconds(5));
			}
			catch (AggregateException)
			{
			}
		}

		async Task AcceptLoop()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await m_Listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			Reply reply;
			try
			{
				reply = Answer(ctx.Request);
			}
			catch (Exception e)
			{
				reply = Text(500, "server error: " + e.Message);
			}
			try
			{
				Send(ctx.Response, reply);
			}
			catch (Exception)
			{
				// The client went away.
			}
		}

		static Reply Text(int status, string text)
		{
			return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text), ContentType = "text/plain; charset=utf-8" };
		}

		Reply Answer(HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath;
			if (path.StartsWith(BundleFolder + "/", StringComparison.Ordinal)) return Bundle(request.HttpMethod, path.Substring(BundleFolder.Length + 1));
			Route route;
			if (!m_Routes.TryGetValue(path, out route)) return Text(404, "no such API: " + path);
			if (request.HttpMethod != "POST") return Text(405, "POST only");

			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			string json = HttpUtility.ParseQueryString(body)["request"];
			JsonObject req = null;
			if (!string.IsNullOrEmpty(json))
			{
				try
				{
					req = JsonNode.Parse(json) as JsonObject;
				}
				catch (JsonException)
				{
				}
			}
			if (req == null) return Text(400, "the form field \"request\" holds no JSON object");

			Call call = new Call
			{
				Path = path,
				Req = req,
				Now = DateTime.Now,
				SessionId = ReadSessionCookie(request.Headers["Cookie"]),
			};
			lock (m_Lock)
			{
				return Dispatch(route, call);
			}
		}

		static string ReadSessionCookie(string header)
		{
			if (string.IsNullOrEmpty(header)) return null;
			foreach (string part in header.Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith(SessionCookie + "=", StringComparison.Ordinal))
				{
					string v = p.Substring(SessionCookie.Length + 1);
					return v.Length > 0 ? v : null;
				}
			}
			return null;
		}

		Reply Dispatch(Route route, Call call)
		{
			if (CompareVersion(Json.Str(call.Req, "ver"), MinVersion) < 0) return Encode(call, Fail(Code.INVALID_VERSION, "update the app"));
			if (Maintenance) return Encode(call, Fail(Code.SERVER_MENTENANCE, "maintenance"));

			string token = Json.Str(call.Req, "token");
			if (route.NeedSession)
			{
				Session s = m_State.FindSession(call.SessionId, call.Now, SessionLifeSec);
				if (s == null) return Encode(call, Fail(Code.RETRY, "no session"));
				call.User = m_State.Users[s.UserId];
				// The same request sent again after it went through: the same answer, not applied twice.
				if (token != null && Json.Int(call.Req, "retry") > 0 && call.User.LastToken == token && call.User.LastPath == call.Path && call.User.LastReply != null)
				{
					return call.User.LastReply;
				}
			}

			Reply reply = Encode(call, route.Handler(call));
			if (route.NeedSession && reply.Ok && token != null)
			{
				call.User.LastToken = token;
				call.User.LastPath = call.Path;
				call.User.LastReply = reply;
			}
			if (reply.Ok) Keep();
			return reply;
		}

		/// <summary>"10.0.0" against another; a missing version is the oldest.</summary>
		static int CompareVersion(string a, string b)
		{
			Version va, vb;
			if (!Version.TryParse(a ?? "", out va)) return -1;
			if (!Version.TryParse(b, out vb)) return 1;
			return va.CompareTo(vb);
		}

		Reply Encode(Call call, Answer answer)
		{
			bool ok = answer.Code == Code.OK;
			JsonObject o = new JsonObject();
			o["code"] = (int)answer.Code;
			o["session_id"] = ok ? call.SessionId : null;
			if (answer.ErrorMsg != null) o["error_msg"] = answer.ErrorMsg;
			if (answer.Extra != null)
			{
				foreach (KeyValuePair<string, JsonNode> kv in answer.Extra) o[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
			}
			if (answer.Result != null) o["result"] = answer.Result;

			Reply reply = new Reply { Gzip = true, Ok = ok, SetSession = ok ? call.SessionId : null };
			if (call.UseMsgPack && ok)
			{
				reply.Body = MessagePackSerializer.Serialize(typeof(object), Json.ToPlain(o), s_MsgPack);
				reply.ContentType = MsgPackType;
			}
			else
			{
				reply.Body = Encoding.UTF8.GetBytes(o.ToJsonString());
				reply.ContentType = JsonType;
			}
			return reply;
		}

		static void Send(HttpListenerResponse response, Reply reply)
		{
			byte[] body = reply.Body;
			response.StatusCode = reply.Status;
			response.ContentType = reply.ContentType;
			if (reply.SetSession != null) response.AppendHeader("Set-Cookie", SessionCookie + "=" + reply.SetSession + "; path=/");
			if (reply.Gzip)
			{
				MemoryStream ms = new MemoryStream();
				using (GZipStream gz = new GZipStream(ms, CompressionLevel.Fastest, true))
				{
					gz.Write(body, 0, body.Length);
				}
				body = ms.ToArray();
				response.AppendHeader("Content-Encoding", "gzip");
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.OutputStream.Close();
		}

		static Answer Ok(JsonNode result)
		{
			return new Answer { Code = Code.OK, Result = result };
		}

		static Answer Fail(Code code, string message)
		{
			return new Answer { Code = code, ErrorMsg = message };
		}
	}

	/// <summary>Reading request fields and turning JSON into plain values for MessagePack.</summary>
	static class Json
	{
		public static string Str(JsonObject o, string key)
		{
			JsonNode n;
			if (o == null || !o.TryGetPropertyValue(key, out n) || n == null) return null;
			JsonValue v = n as JsonValue;
			if (v == null) return null;
			JsonElement e;
			if (v.TryGetValue(out e)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			string s;
			if (v.TryGetValue(out s)) return s;
			return v.ToJsonString();
		}

		public static long Long(JsonObject o, string key, long def = 0)
		{
			string s = Str(o, key);
			long v;
			if (s != null && long.TryParse(s, out v)) return v;
			double d;
			if (s != null && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return (long)d;
			return def;
		}

		public static int Int(JsonObject o, string key, int def = 0)
		{
			return (int)Long(o, key, def);
		}

		public static double Double(JsonObject o, string key)
		{
			string s = Str(o, key);
			double d;
			return s != null && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		public static JsonObject Obj(JsonObject o, string key)
		{
			JsonNode n;
			return o != null && o.TryGetPropertyValue(key, out n) ? n as JsonObject : null;
		}

		public static JsonArray Arr(JsonObject o, string key)
		{
			JsonNode n;
			return o != null && o.TryGetPropertyValue(key, out n) ? n as JsonArray : null;
		}

		/// <summary>Dictionaries, lists, longs, doubles, strings and bools of a JSON tree.</summary>
		public static object ToPlain(JsonNode node)
		{
			if (node == null) return null;
			using (JsonDocument doc = JsonDocument.Parse(node.ToJsonString()))
			{
				return ToPlain(doc.RootElement);
			}
		}

		static object ToPlain(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					{
						Dictionary<string, object> d = new Dictionary<string, object>();
						foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToPlain(p.Value);
						return d;
					}
				case JsonValueKind.Array:
					{
						List<object> l = new List<object>();
						foreach (JsonElement x in e.EnumerateArray()) l.Add(ToPlain(x));
						return l;
					}
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					{
						long l;
						if (e.TryGetInt64(out l)) return l;
						return e.GetDouble();
					}
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static JsonArray Bytes(byte[] bytes)
		{
			JsonArray a = new JsonArray();
			foreach (byte b in bytes) a.Add((int)b);
			return a;
		}

		public static string Date(DateTime t)
		{
			return t.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}

// Stands in for the game's server: an HttpListener on 127.0.0.1 that answers the game's API with JSON
// {"code":0,"data":{...}} (or {"code":N,"message":"..."}), built from a small in-memory state seeded from
// seed.json beside this file and changed by the calls that change it. This file holds the listener, the
// routing, the request parsing (GET query, POST form) and the state; each area's answers are in its own
// file (GameServer.Login.cs, ...), as methods marked [Api("path")] or [Page("first segment")].
// A request path is /DOMAIN/API-PATH: DOMAIN is "sys" (system properties and accounts) or a game server's
// prefix (the servers of the server list are all this listener).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer : IDisposable
{
	/// <summary>The setting of the port (0 or unset: a free one).</summary>
	public const string PortSetting = "GAME_SERVER_PORT";

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ApiAttribute : Attribute
	{
		public readonly string Path;
		public ApiAttribute(string path) { Path = path; }
	}

	/// <summary>A handler of every path under a first segment that answers other than API JSON.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class PageAttribute : Attribute
	{
		public readonly string Segment;
		public PageAttribute(string segment) { Segment = segment; }
	}

	/// <summary>A failure answered as {"code":Code,"message":...}.</summary>
	public class ApiError : Exception
	{
		public readonly int Code;
		/// <summary>The fresh data a call that found it changed answers with (sent as "modified").</summary>
		public JToken Modified;
		public ApiError(int code, string message) : base(message) { Code = code; }
	}

	public class Request
	{
		public string Method;
		public string Domain;
		public string Path;
		public readonly Dictionary<string, string> Params = new Dictionary<string, string>();
		public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();
		/// <summary>A cookie the answer sets ("name=value").</summary>
		public string SetCookie;

		public string this[string key] { get { string v; return Params.TryGetValue(key, out v) ? v : null; } }

		public string Need(string key)
		{
			string v = this[key];
			if (string.IsNullOrEmpty(v)) throw new ApiError(BadRequest, "Missing " + key);
			return v;
		}
	}

	public class Reply
	{
		public int Status = 200;
		public string ContentType = "text/plain; charset=utf-8";
		public byte[] Body = new byte[0];
	}

	// error codes (the game's APIErrorCode)
	public const int BadRequest = 1000, UnknownPath = 1001, InvalidToken = 1002;

	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, Func<Request, JToken>> apis = new Dictionary<string, Func<Request, JToken>>();
	readonly Dictionary<string, Func<Request, Reply>> pages = new Dictionary<string, Func<Request, Reply>>();
	readonly string seedPath;
	readonly Thread thread;

	/// <summary>The state; lock it to read it while the server runs.</summary>
	public JObject State;
	public readonly object Lock = new object();

	/// <summary>"http://127.0.0.1:PORT"</summary>
	public string BaseUrl { get; private set; }

	/// <summary>Starts the server on the port of the setting (a free one when 0 or unset), seeded from the seed file.</summary>
	public static GameServer Start(string seedPath = null)
	{
		int port;
		int.TryParse(Environment.GetEnvironmentVariable(PortSetting), out port);
		return new GameServer(port, seedPath ?? Path.Combine(AppContext.BaseDirectory, "GameServer", "seed.json"));
	}

	GameServer(int port, string seedPath)
	{
		this.seedPath = seedPath;
		Reset();
		foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			foreach (ApiAttribute api in m.GetCustomAttributes<ApiAttribute>())
				apis[api.Path] = (Func<Request, JToken>)m.CreateDelegate(typeof(Func<Request, JToken>), this);
			PageAttribute page = m.GetCustomAttribute<PageAttribute>();
			if (page != null) pages[page.Segment] = (Func<Request, Reply>)m.CreateDelegate(typeof(Func<Request, Reply>), this);
		}
		if (port == 0) port = FreePort();
		BaseUrl = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(BaseUrl + "/");
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
		thread.Start();
	}

	static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>Puts the state back to the seed.</summary>
	public void Reset()
	{
		lock (Lock)
		{
			State = JObject.Parse(File.ReadAllText(seedPath));
			ResetArea();
		}
	}

	// Areas that keep state outside State clear it here.
	partial void ResetArea();

	public void Dispose()
	{
		try { listener.Stop(); listener.Close(); }
		catch (ObjectDisposedException) { }
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); }
			catch (Exception) { return; }
			if (ctx.Request.IsWebSocketRequest) { AcceptWebSocket(ctx); continue; }
			try { Answer(ctx); }
			catch (Exception e) { Console.Error.WriteLine("GameServer: " + e); }
			finally { ctx.Response.Close(); }
		}
	}

	void Answer(HttpListenerContext ctx)
	{
		Request req = Parse(ctx.Request);
		Reply reply;
		lock (Lock)
		{
			Func<Request, Reply> page;
			if (pages.TryGetValue(req.Domain, out page)) reply = page(req);
			else reply = Json(CallApi(req));
		}
		if (req.SetCookie != null) ctx.Response.Headers.Add("Set-Cookie", req.SetCookie + "; Path=/");
		ctx.Response.StatusCode = reply.Status;
		ctx.Response.ContentType = reply.ContentType;
		ctx.Response.ContentLength64 = reply.Body.Length;
		ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
	}

	JObject CallApi(Request req)
	{
		try
		{
			Func<Request, JToken> api;
			if (!apis.TryGetValue(req.Path, out api)) throw new ApiError(UnknownPath, "Unknown API " + req.Path);
			return new JObject { ["code"] = 0, ["data"] = api(req) ?? new JObject(), ["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
		}
		catch (ApiError e)
		{
			JObject body = new JObject { ["code"] = e.Code, ["message"] = e.Message, ["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
			if (e.Modified != null) body["modified"] = e.Modified;
			return body;
		}
	}

	static Reply Json(JObject body)
	{
		return new Reply { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(body.ToString(Formatting.None)) };
	}

	static Request Parse(HttpListenerRequest r)
	{
		Request req = new Request { Method = r.HttpMethod };
		string path = r.Url.AbsolutePath.Trim('/');
		int slash = path.IndexOf('/');
		req.Domain = slash < 0 ? path : path.Substring(0, slash);
		req.Path = slash < 0 ? "" : path.Substring(slash + 1);
		ReadPairs(r.Url.Query.TrimStart('?'), req.Params);
		if (r.HasEntityBody)
		{
			using (StreamReader reader = new StreamReader(r.InputStream, Encoding.UTF8))
				ReadPairs(reader.ReadToEnd(), req.Params);
		}
		string cookies = r.Headers["Cookie"];
		if (cookies != null)
		{
			foreach (string c in cookies.Split(';'))
			{
				int eq = c.IndexOf('=');
				if (eq > 0) req.Cookies[c.Substring(0, eq).Trim()] = c.Substring(eq + 1).Trim();
			}
		}
		return req;
	}

	// Reads "a=1&b=2" (form url-encoding) into the table.
	static void ReadPairs(string text, Dictionary<string, string> into)
	{
		if (string.IsNullOrEmpty(text)) return;
		foreach (string pair in text.Split('&'))
		{
			if (pair.Length == 0) continue;
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			into[Unescape(key)] = Unescape(value);
		}
	}

	static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
}

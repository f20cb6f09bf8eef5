// Stand-in for the game's server: a real HTTP server (HttpListener on 127.0.0.1, a free port) that answers the game's
// POST routes with JSON: the time left in the week and the plays each user reported. Known routes set N_TOKEN and N_SECRET.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public static class GameServer
{
	static readonly object gate = new object();
	static readonly Dictionary<string, int> plays = new Dictionary<string, int>();
	static HttpListener listener;
	static string baseUrl;

	// Starts a new server (with no plays kept) and returns its base URL, or the running one's.
	public static string Start()
	{
		lock (gate)
		{
			if (listener != null) return baseUrl;
			lock (plays) plays.Clear();
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			baseUrl = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl + "/");
			listener.Start();
			HttpListener running = listener;
			Thread loop = new Thread(() => Serve(running));
			loop.IsBackground = true;
			loop.Start();
			return baseUrl;
		}
	}

	public static void Stop()
	{
		HttpListener running;
		lock (gate) { running = listener; listener = null; baseUrl = null; }
		if (running != null) running.Close();
	}

	static void Serve(HttpListener running)
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = running.GetContext(); }
			catch (Exception) { return; } // closed by Stop
			ThreadPool.QueueUserWorkItem(_ => Handle(context));
		}
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			string path = context.Request.Url.AbsolutePath.TrimEnd('/');
			if (path != "/facebook/weektime" && path != "/facebook/update_plays" && path != "/facebook/query_plays")
			{
				response.StatusCode = 404;
				Reply(response, "{}");
				return;
			}
			response.Headers["N_TOKEN"] = NewHex();
			response.Headers["N_SECRET"] = NewHex();
			if (context.Request.HttpMethod != "POST") { response.StatusCode = 405; Reply(response, "{}"); return; }
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			Dictionary<string, object> args = MiniJSON.Json.Deserialize(body) as Dictionary<string, object>;
			if (args == null) { response.StatusCode = 400; Reply(response, "{}"); return; }
			Reply(response, Answer(path, args));
		}
		catch (Exception e)
		{
			try { response.StatusCode = 500; Reply(response, MiniJSON.Json.Serialize(e.Message)); }
			catch (Exception) { }
		}
	}

	static string Answer(string path, Dictionary<string, object> args)
	{
		if (path == "/facebook/weektime")
		{
			DateTime now = DateTime.UtcNow;
			DateTime next = now.AddDays(7 - (int)now.DayOfWeek) - now.TimeOfDay;
			return ((long)(next - now).TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
		}
		if (path == "/facebook/update_plays")
		{
			object user, count;
			if (!args.TryGetValue("userId", out user) || user == null || !args.TryGetValue("plays", out count))
				throw new ArgumentException("userId and plays are needed");
			int n = Convert.ToInt32(count, CultureInfo.InvariantCulture);
			lock (plays) plays[user.ToString()] = n;
			return "{}";
		}
		Dictionary<string, object> result = new Dictionary<string, object>();
		object ids;
		if (args.TryGetValue("ids", out ids) && ids is List<object>)
			lock (plays)
				foreach (object id in (List<object>)ids)
				{
					if (id == null) continue;
					int n;
					result[id.ToString()] = plays.TryGetValue(id.ToString(), out n) ? n : 0;
				}
		return MiniJSON.Json.Serialize(result);
	}

	static string NewHex() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(); }

	static void Reply(HttpListenerResponse response, string json)
	{
		byte[] data = Encoding.UTF8.GetBytes(json);
		response.ContentType = "application/json";
		response.ContentLength64 = data.Length;
		response.OutputStream.Write(data, 0, data.Length);
		response.Close();
	}
}

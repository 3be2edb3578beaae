// Stand-in for the game's own score and config server (what SynDataHandler asks), a small HTTP
// server on 127.0.0.1. The game's URL stays as written: the standard http_proxy setting points the
// game's WWW at this server, which answers requests in proxy form too. It answers:
//   netTime             the server's date and time
//   android.html        the remote config, from android.json beside it
//   update              form field data: RC4 hex of {"fbid","scores"}; the scores are stored
//   update?friend=1     RC4 hex of {"friends":[ids]} in, RC4 hex of {id:[scores]} out for known ids
// Scores are kept in a JSON file (the setting GAME_SERVER_DATA, default server.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MiniJSON;

public class GameServer : IDisposable
{
	readonly TcpListener m_listener;
	readonly string m_strDataPath;
	readonly object m_lock = new object();
	volatile bool m_bStopped;

	public int Port { get; private set; }

	public GameServer(int port, string dataPath)
	{
		m_strDataPath = dataPath;
		m_listener = new TcpListener(IPAddress.Loopback, port);
		m_listener.Start();
		Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public void Dispose() { m_bStopped = true; m_listener.Stop(); }

	void Accept()
	{
		while (!m_bStopped)
		{
			TcpClient client;
			try { client = m_listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			try
			{
				string requestLine = ReadLine(stream);
				if (string.IsNullOrEmpty(requestLine)) return;
				int length = 0;
				string header;
				while (!string.IsNullOrEmpty(header = ReadLine(stream)))
					if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15).Trim());
				byte[] body = new byte[length];
				for (int read = 0; read < length;) read += stream.Read(body, read, length - read);
				string[] parts = requestLine.Split(' ');
				int status;
				string answer = Answer(parts[1], Encoding.UTF8.GetString(body), out status);
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
				stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
				stream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e) { Console.WriteLine("GameServer: " + e.Message); }
		}
	}

	static string ReadLine(Stream s)
	{
		StringBuilder sb = new StringBuilder();
		int b;
		while ((b = s.ReadByte()) >= 0 && b != '\n') if (b != '\r') sb.Append((char)b);
		return sb.ToString();
	}

	/// <summary>The answer to one request: its target (origin or proxy form) and its form body.</summary>
	public string Answer(string target, string body, out int status)
	{
		status = 200;
		string path = target.Contains("://") ? new Uri(target).PathAndQuery : target;
		string query = path.Contains("?") ? path.Substring(path.IndexOf('?') + 1) : "";
		path = path.Split('?')[0];
		string name = path.Substring(path.LastIndexOf('/') + 1);
		if (name == "netTime") return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		if (name == "android.html") return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "android.json"));
		if (name == "update")
		{
			string data = Form(body, "data");
			Dictionary<string, object> request = Json.Deserialize(Rc4Helper.DecodeRC4(data)) as Dictionary<string, object>;
			lock (m_lock)
			{
				Dictionary<string, object> scores = Load();
				if (query.Contains("friend=1"))
				{
					Dictionary<string, object> result = new Dictionary<string, object>();
					foreach (object id in (List<object>)request["friends"])
						if (scores.ContainsKey((string)id)) result[(string)id] = scores[(string)id];
					return Rc4Helper.EncodeRC4(Json.Serialize(result));
				}
				scores[(string)request["fbid"]] = request["scores"];
				File.WriteAllText(m_strDataPath, Json.Serialize(scores));
				return Rc4Helper.EncodeRC4("{\"result\":0}");
			}
		}
		status = 404;
		return "Not Found";
	}

	Dictionary<string, object> Load()
	{
		return File.Exists(m_strDataPath) ? (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(m_strDataPath)) : new Dictionary<string, object>();
	}

	static string Form(string body, string field)
	{
		foreach (string pair in body.Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == field) return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
		}
		return "";
	}
}

// Stand-in for the game's login backend: HTTP login and user detail, users kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;

class LoginBackend
{
	class User { public int id; public int coins = 5000; public int gems = 20; }

	readonly List<User> users = new List<User>();
	readonly Dictionary<string, User> byDevice = new Dictionary<string, User>();
	readonly HttpListener listener = new HttpListener();

	public void Start(int port)
	{
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}) { IsBackground = true }.Start();
	}

	void Handle(HttpListenerContext ctx)
	{
		try
		{
			string path = ctx.Request.Url.AbsolutePath;
			string text = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			bool post = ctx.Request.HttpMethod == "POST";
			int status = 400;
			object body = null;
			if (post && path == "/ludo_supreme/user/login")
			{
				string device = Field(text, "device_id");
				if (!string.IsNullOrEmpty(device))
				{
					User u;
					lock (users)
					{
						if (!byDevice.TryGetValue(device, out u))
						{
							u = new User { id = users.Count + 1 };
							users.Add(u);
							byDevice[device] = u;
						}
					}
					body = new
					{
						responseCode = 200,
						token_type = "Bearer",
						accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)),
						user = new { u.id, u.coins, u.gems, country_code = "in" }
					};
				}
			}
			else if (post && path == "/ludo_supreme/user/detail")
			{
				int id;
				lock (users)
				{
					if (int.TryParse(Field(text, "id"), out id) && id >= 1 && id <= users.Count)
					{
						User u = users[id - 1];
						body = new { responseCode = 200, u.id, u.coins, u.gems, country_code = "in" };
					}
				}
			}
			else status = 404;
			if (body == null) body = new { responseCode = status };
			else status = 200;
			byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}
		catch { }
		try { ctx.Response.Close(); } catch { }
	}

	// A field of the JSON body as text (string or number), or null.
	static string Field(string json, string name)
	{
		try
		{
			JsonElement e = JsonDocument.Parse(json).RootElement.GetProperty(name);
			return e.ValueKind == JsonValueKind.Number ? e.GetRawText() : e.GetString();
		}
		catch { return null; }
	}
}

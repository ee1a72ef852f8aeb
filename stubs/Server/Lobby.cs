// Stand-in for the game's game server: lobby (quick play, private tables, challenges) and tables, '|' text lines over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class LineConn
{
	public readonly TcpClient Client;
	public readonly StreamReader In;
	readonly StreamWriter output;
	public string FbId;
	public int Seat = -1;

	public LineConn(TcpClient client)
	{
		Client = client;
		In = new StreamReader(client.GetStream(), new UTF8Encoding(false));
		output = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
	}

	public void Send(string line)
	{
		try { lock (output) output.WriteLine(line); } catch { }
	}

	// Accepts connections on the listener, each on its own thread, until the listener stops.
	public static void Serve(TcpListener listener, Func<LineConn, bool> onConnect, Action<LineConn, string[]> onLine, Action<LineConn> onClose)
	{
		new Thread(() =>
		{
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); } catch { return; }
				new Thread(() =>
				{
					LineConn c = new LineConn(client);
					if (onConnect(c))
					{
						try
						{
							string line;
							while ((line = c.In.ReadLine()) != null)
								try { onLine(c, line.TrimEnd('\r').Split('|')); } catch { }
						}
						catch { }
						onClose(c);
					}
					client.Close();
				}) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
	}
}

class Lobby
{
	readonly List<LineConn> conns = new List<LineConn>();
	readonly Dictionary<string, List<LineConn>> queues = new Dictionary<string, List<LineConn>>();

	public void Start(int port)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		LineConn.Serve(listener, c => { lock (this) conns.Add(c); return true; }, OnLine, c =>
		{
			lock (this)
			{
				conns.Remove(c);
				foreach (List<LineConn> q in queues.Values) q.Remove(c);
			}
		});
	}

	void OnLine(LineConn c, string[] f)
	{
		lock (this)
		{
			if (f[0] == "CWHO")
				c.FbId = f.Length > 3 ? f[3] : "";
			else if (f[0] == "CPLAY")
			{
				int players = int.Parse(f[4]);
				if (players == 1)
					c.Send("STABLE|" + GameTable.Create(2));
				else if (players == 2 || players == 4)
				{
					string key = players + "|" + f[5];
					List<LineConn> q;
					if (!queues.TryGetValue(key, out q)) queues[key] = q = new List<LineConn>();
					if (!q.Contains(c)) q.Add(c);
					if (q.Count == players)
					{
						int port = GameTable.Create(players);
						foreach (LineConn p in q) p.Send("STABLE|" + port);
						q.Clear();
					}
				}
			}
			else if (f[0] == "CCHALLANGE" && f[4] != "")
			{
				foreach (LineConn o in conns)
					if (o.FbId == f[4]) o.Send("SCHALLENGE|" + f[1] + "|" + f[3] + "|" + f[6]);
			}
		}
	}
}

class GameTable
{
	LineConn[] seats;
	string[] names;
	int taken, connected;
	bool started;
	TcpListener listener;

	// Opens a table for `size` players on a free port and returns the port (the table ID).
	public static int Create(int size)
	{
		GameTable t = new GameTable { seats = new LineConn[size], names = new string[size] };
		t.listener = new TcpListener(IPAddress.Loopback, 0);
		t.listener.Start();
		LineConn.Serve(t.listener, t.OnConnect, t.OnLine, t.OnClose);
		return ((IPEndPoint)t.listener.LocalEndpoint).Port;
	}

	bool OnConnect(LineConn c)
	{
		lock (this)
		{
			if (taken == seats.Length) return false;
			c.Seat = taken++;
			seats[c.Seat] = c;
			connected++;
			c.Send("SID|" + c.Seat);
			return true;
		}
	}

	void OnLine(LineConn c, string[] f)
	{
		lock (this)
		{
			string rest = string.Join("|", f, 1, f.Length - 1);
			if (f[0] == "CWHO")
			{
				names[c.Seat] = f[1];
				SendAll(null, "SPLAYERS|" + string.Join("|", names, 0, taken));
				if (!started && taken == seats.Length && Array.TrueForAll(names, n => n != null))
				{
					started = true;
					SendAll(null, "STURN|0");
				}
			}
			else if (f[0] == "CDICE" || f[0] == "CGOTI")
				SendAll(c, "S" + f[0].Substring(1) + "|" + rest);
			else if (f[0] == "CTURN")
				SendAll(null, "STURN|" + rest);
		}
	}

	void OnClose(LineConn c)
	{
		lock (this)
		{
			seats[c.Seat] = null;
			SendAll(null, "SLEFT|" + c.Seat);
			if (--connected == 0) listener.Stop();
		}
	}

	// Sends to every connected seat except `skip`.
	void SendAll(LineConn skip, string line)
	{
		foreach (LineConn s in seats)
			if (s != null && s != skip) s.Send(line);
	}
}

// Tests the server stand-in: four quick-play clients are matched to one table, seated 0..3 and started.
using System;
using System.IO;
using System.Net.Sockets;
using Xunit;

public class ServerMatchTests
{
	class TestClient
	{
		readonly TcpClient tcp;
		readonly StreamReader reader;
		readonly StreamWriter writer;

		public TestClient(int port)
		{
			tcp = new TcpClient("127.0.0.1", port);
			reader = new StreamReader(tcp.GetStream());
			writer = new StreamWriter(tcp.GetStream()) { NewLine = "\n", AutoFlush = true };
		}

		public void Send(string line) { writer.WriteLine(line); }

		// Next line, or null if none arrives within the timeout.
		public string Read(int ms = 2000)
		{
			tcp.ReceiveTimeout = ms;
			try { return reader.ReadLine(); } catch (IOException) { return null; }
		}
	}

	[Fact]
	public void FourPlayersAreMatchedSeatedAndStarted()
	{
		Game.Server();
		TestClient[] lobby = new TestClient[4];
		for (int n = 0; n < 4; n++)
		{
			lobby[n] = new TestClient(4569);
			lobby[n].Send("CWHO|P" + n + "|" + n + "|");
			lobby[n].Send("CPLAY|P" + n + "|" + n + "|0|4|500");
			if (n == 2)
				for (int k = 0; k < 3; k++) Assert.Null(lobby[k].Read(300));
		}
		string table = lobby[0].Read();
		Assert.StartsWith("STABLE|", table);
		for (int n = 1; n < 4; n++) Assert.Equal(table, lobby[n].Read());

		int port = int.Parse(table.Split('|')[1]);
		TestClient[] seats = new TestClient[4];
		for (int n = 0; n < 4; n++)
		{
			seats[n] = new TestClient(port);
			Assert.Equal("SID|" + n, seats[n].Read());
		}
		for (int n = 0; n < 4; n++) seats[n].Send("CWHO|P" + n + "|" + n + "|");
		foreach (TestClient c in seats)
		{
			string line;
			while ((line = c.Read()) != null && line.StartsWith("SPLAYERS|")) { }
			Assert.Equal("STURN|0", line);
		}
	}
}

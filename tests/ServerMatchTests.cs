// Tests the server stand-in: four quick-play clients are matched to one table, seated 0..3 and started.
using Xunit;

public class ServerMatchTests
{
	[Fact]
	public void FourPlayersAreMatchedSeatedAndStarted()
	{
		Game.Server();
		Wire[] lobby = new Wire[4];
		for (int n = 0; n < 4; n++)
		{
			lobby[n] = new Wire(4569);
			lobby[n].Send("CWHO|P" + n + "|" + n + "|");
			lobby[n].Send("CPLAY|P" + n + "|" + n + "|0|4|500");
			if (n == 2)
				for (int k = 0; k < 3; k++) Assert.Null(lobby[k].Read(300));
		}
		string table = lobby[0].Read();
		Assert.StartsWith("STABLE|", table);
		for (int n = 1; n < 4; n++) Assert.Equal(table, lobby[n].Read());

		int port = int.Parse(table.Split('|')[1]);
		Wire[] seats = new Wire[4];
		for (int n = 0; n < 4; n++)
		{
			seats[n] = new Wire(port);
			Assert.Equal("SID|" + n, seats[n].Read());
		}
		for (int n = 0; n < 4; n++) seats[n].Send("CWHO|P" + n + "|" + n + "|");
		foreach (Wire c in seats)
		{
			string line;
			while ((line = c.Read()) != null && line.StartsWith("SPLAYERS|")) { }
			Assert.Equal("STURN|0", line);
		}
	}
}

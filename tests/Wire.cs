// The other end of a connection, played by a test over the wire: lines split by '|'.
using System.IO;
using System.Net.Sockets;

class Wire
{
    readonly TcpClient tcp;
    readonly StreamReader reader;
    readonly StreamWriter writer;

    public Wire(int port)
    {
        tcp = new TcpClient("127.0.0.1", port);
        reader = new StreamReader(tcp.GetStream());
        writer = new StreamWriter(tcp.GetStream()) { NewLine = "\n", AutoFlush = true };
    }

    public void Send(string line) { writer.WriteLine(line); }
    public void Close() { tcp.Close(); }

    // Next line, or null if none arrives within the timeout.
    public string Read(int ms = 3000)
    {
        // The timeout is set per read. A timed-out read throws IOException and returns null.
        tcp.ReceiveTimeout = ms;
        try { return reader.ReadLine(); } catch (IOException) { return null; }
    }

    // The next line that starts with the prefix, skipping others.
    public string ReadUntil(string prefix, int ms = 3000)
    {
        string line;
        // Lines before the match are dropped. The result is null when the timeout or the end of
        // the stream comes first.
        while ((line = Read(ms)) != null && !line.StartsWith(prefix)) { }
        return line;
    }
}

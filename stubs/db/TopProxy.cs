// Part of the database stand-in (MariaDB in place of the contact center's SQL Server, which can't
// be had here): a pass-through TCP proxy between the ODBC driver and MariaDB. It passes every byte
// unchanged except the statement text of client command packets (sequence id 0) of type COM_QUERY
// (0x03) and COM_STMT_PREPARE (0x16), where the T-SQL "SELECT TOP(n) <rest>" that MariaDB does not
// parse becomes "SELECT <rest> LIMIT n", with the packet length fixed.
// Usage: mono TopProxy.exe <listen port> <MariaDB port>   (both on 127.0.0.1)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class TopProxy
{
    static readonly Regex Top = new Regex(@"^(\s*)SELECT\s+TOP\s*\(\s*(\d+)\s*\)\s+(.*?)[\s;]*$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        int serverPort = int.Parse(args[1]);
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            var server = new TcpClient { NoDelay = true };
            client.NoDelay = true;
            try { server.Connect(IPAddress.Loopback, serverPort); }
            catch { client.Close(); continue; }
            NetworkStream fromClient = client.GetStream(), toServer = server.GetStream();
            Start(() => Copy(toServer, fromClient), client, server);
            Start(() => CopyCommands(fromClient, toServer), client, server);
        }
    }

    static void Start(Action pump, TcpClient a, TcpClient b)
    {
        new Thread(() =>
        {
            try { pump(); } catch (Exception) { }
            a.Close();
            b.Close();
        }) { IsBackground = true }.Start();
    }

    static void Copy(Stream from, Stream to)
    {
        var buffer = new byte[65536];
        int n;
        while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
            to.Write(buffer, 0, n);
    }

    /// <summary>Client to server, one packet at a time: 3-byte length, sequence id, payload.</summary>
    static void CopyCommands(Stream from, Stream to)
    {
        var header = new byte[4];
        while (ReadFully(from, header, 4))
        {
            int length = header[0] | header[1] << 8 | header[2] << 16;
            var payload = new byte[length];
            if (!ReadFully(from, payload, length))
                return;
            if (header[3] == 0 && length > 1 && length < 0xFFFFFF && (payload[0] == 0x03 || payload[0] == 0x16))
            {
                string sql = Encoding.UTF8.GetString(payload, 1, length - 1);
                Match m = Top.Match(sql);
                if (m.Success)
                {
                    byte[] text = Encoding.UTF8.GetBytes(m.Groups[1].Value + "SELECT " + m.Groups[3].Value + " LIMIT " + m.Groups[2].Value);
                    byte command = payload[0];
                    payload = new byte[text.Length + 1];
                    payload[0] = command;
                    text.CopyTo(payload, 1);
                    length = payload.Length;
                }
            }
            header[0] = (byte)length;
            header[1] = (byte)(length >> 8);
            header[2] = (byte)(length >> 16);
            var packet = new byte[4 + length];
            header.CopyTo(packet, 0);
            payload.CopyTo(packet, 4);
            to.Write(packet, 0, packet.Length);
        }
    }

    static bool ReadFully(Stream s, byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = s.Read(buffer, read, count - read);
            if (n <= 0)
                return false;
            read += n;
        }
        return true;
    }
}

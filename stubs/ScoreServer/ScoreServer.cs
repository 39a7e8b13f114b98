// Stand-in for the game's score server (savescore.php, getscores.php, getscoresp.php) and for
// the web page that GameManager reads to see a connection. It listens on 127.0.0.1 as an HTTP
// proxy, so the game's URLs stay as they are: http_proxy=http://127.0.0.1:PORT.
// Usage: ScoreServer PORT [SECRET_KEY]. Scores are kept while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class ScoreServer
{
    readonly string secretKey;
    // Each name's best score: height and its text.
    readonly Dictionary<string, (float height, string text)> best = new Dictionary<string, (float, string)>();
    readonly TcpListener listener;

    public ScoreServer(int port, string secretKey = "YOUR_SECRET_KEY")
    {
        this.secretKey = secretKey;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public static void Main(string[] args)
    {
        var server = new ScoreServer(int.Parse(args[0]), args.Length > 1 ? args[1] : "YOUR_SECRET_KEY");
        Console.WriteLine("score server on 127.0.0.1:" + server.Port);
        server.Serve();
    }

    public void Serve()
    {
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Handle(client)).Start();
        }
    }

    void Handle(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            var reader = new StreamReader(stream);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string body;
            lock (best) body = Answer(request.Length > 1 ? request[1] : "/");
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head);
            stream.Write(content);
        }
    }

    public string Answer(string target)
    {
        var uri = new Uri(new Uri("http://localhost/"), target);
        var query = uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
        string Q(string key) { return query.TryGetValue(key, out var v) ? v : ""; }
        var ranked = best.OrderByDescending(s => s.Value.height).ToList();
        switch (uri.AbsolutePath.Split('/').Last())
        {
            case "savescore.php":
                if (Md5(Q("height") + Q("height_txt") + secretKey + Q("uid")) != Q("hash")) return "refused: bad hash";
                float height = float.Parse(Q("height"), CultureInfo.InvariantCulture);
                if (!best.TryGetValue(Q("name"), out var old) || height > old.height) best[Q("name")] = (height, Q("height_txt"));
                return "saved";
            case "getscores.php":
                return Lines(ranked.Take(10));
            case "getscoresp.php":
                int rank = ranked.FindIndex(s => s.Key == Q("name"));
                return rank < 0 ? "" : (rank + 1) + "|" + Lines(ranked.Skip(rank).Take(10));
            default:
                return "<html itemscope itemtype=\"http://schema.org/WebPage\"><body>stand-in page</body></html>";
        }
    }

    static string Lines(IEnumerable<KeyValuePair<string, (float height, string text)>> scores)
    {
        return string.Concat(scores.Select(s => s.Key + ":" + s.Value.text + ";"));
    }

    static string Md5(string s)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
    }
}

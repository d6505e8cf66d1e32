// Stand-in for the game's web servers (scores, forum, analytics, licence, downloads, radio). Not the real servers.
// Usage: dotnet run --project stubs/WebServers -- PORT
// Requests arrive as http://127.0.0.1:PORT/<original-host>/<original path>; routing is by path only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    static string filesDir;
    static readonly List<(string Name, string Score)> scores = new List<(string, string)>();
    static readonly object logLock = new object();

    static int Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out int port)) { Console.Error.WriteLine("usage: WebServers PORT"); return 2; }
        filesDir = FindFilesDir();
        if (filesDir == null) { Console.Error.WriteLine("files/ folder not found (set WEB_STANDIN_FILES)"); return 1; }
        foreach (string line in File.ReadAllLines(Path.Combine(filesDir, "scores.txt")))
        {
            string t = line.Trim();
            int sp = t.LastIndexOf(' ');
            if (sp > 0) scores.Add((t.Substring(0, sp).Trim(), t.Substring(sp + 1)));
        }
        var listener = new HttpListener();
        string prefix = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(prefix);
        listener.Start();
        Log("Listening on " + prefix);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            Task.Run(() => Handle(ctx));
        }
    }

    static string FindFilesDir()
    {
        string env = Environment.GetEnvironmentVariable("WEB_STANDIN_FILES");
        if (!string.IsNullOrEmpty(env)) return env;
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "WebServers.csproj")) && File.Exists(Path.Combine(d.FullName, "files", "scores.txt")))
                return Path.Combine(d.FullName, "files");
        return null;
    }

    static void Log(string line)
    {
        lock (logLock) { Console.Out.WriteLine(line); Console.Out.Flush(); }
    }

    static void Handle(HttpListenerContext ctx)
    {
        try
        {
            string raw = ctx.Request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = WebUtility.UrlDecode(q < 0 ? raw : raw.Substring(0, q));
            var fields = new List<KeyValuePair<string, string>>();
            if (q >= 0) ParseUrlEncoded(raw.Substring(q + 1), fields);
            ParseBody(ctx.Request, fields);

            string trimmed = path.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            string host = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            string rest = slash < 0 ? "/" : trimmed.Substring(slash);
            Log((ctx.Request.HttpMethod + " " + host + " " + rest + " " + string.Join("&", fields.Select(f => f.Key + "=" + f.Value))).TrimEnd());

            Func<string, string> get = k => fields.LastOrDefault(f => f.Key == k).Value ?? "";
            int status = 200;
            byte[] body;
            if (path.EndsWith("/display.php")) body = Utf8(Display());
            else if (path.EndsWith("/addscore.php")) body = Utf8(AddScore(get("name"), get("score"), get("hash")));
            else if (path.EndsWith("/forum/validuser.php")) body = Utf8(ValidUser(get("forum_user")));
            else if (path.Contains("/analytics/") && path.EndsWith(".php")) body = Utf8("OK");
            else if ((path.Contains("/pppelmfhustyeurmnv/") || path.Contains("/api/")) && path.EndsWith(".php"))
                body = Utf8(path.EndsWith("SQLCheckDates2.php") ? "Error. There is no purchase from this email address" : "");
            else
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                string file = Path.Combine(filesDir, name);
                if (name.Length > 0 && name != "." && name != ".." && name.IndexOf('\\') < 0 && File.Exists(file)) body = File.ReadAllBytes(file);
                else { status = 404; body = Utf8("Not found"); }
            }
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = path.EndsWith(".ogg") ? "application/octet-stream" : "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e) { Console.Error.WriteLine("error: " + e.Message); try { ctx.Response.StatusCode = 500; } catch { } }
        finally { try { ctx.Response.Close(); } catch { } }
    }

    static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s);

    static double ScoreValue(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0;

    static string Display()
    {
        var sb = new StringBuilder();
        lock (scores)
        {
            int rank = 1;
            foreach (var s in scores.OrderByDescending(s => ScoreValue(s.Score)).Take(100))
                sb.Append(rank++).Append(' ').Append(s.Name).Append(' ').Append(s.Score).Append('\n');
        }
        return sb.ToString();
    }

    static string AddScore(string name, string score, string hash)
    {
        byte[] md5 = MD5.HashData(Encoding.UTF8.GetBytes(name + score + "YOUR_SECRET_KEY"));
        if (!string.Equals(hash, Convert.ToHexString(md5).ToLowerInvariant(), StringComparison.Ordinal)) return "Bad hash";
        lock (scores) scores.Add((name, score));
        return "OK";
    }

    static string ValidUser(string user)
    {
        var names = File.ReadAllLines(Path.Combine(filesDir, "forumusers.txt")).Select(l => l.Trim());
        return names.Contains(user.Trim()) ? "EXISTS" : "CLEAR";
    }

    static void ParseUrlEncoded(string text, List<KeyValuePair<string, string>> fields)
    {
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
            fields.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(k), WebUtility.UrlDecode(v)));
        }
    }

    static void ParseBody(HttpListenerRequest req, List<KeyValuePair<string, string>> fields)
    {
        if (!req.HasEntityBody) return;
        byte[] data;
        using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); data = ms.ToArray(); }
        string type = req.ContentType ?? "";
        if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
        { ParseUrlEncoded(Encoding.UTF8.GetString(data), fields); return; }
        int bi = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (!type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || bi < 0) return;
        string boundary = "--" + type.Substring(bi + 9).Split(';')[0].Trim().Trim('"');
        string text = Encoding.Latin1.GetString(data); // byte-preserving; values re-decoded as UTF-8 below
        foreach (string part in text.Split(boundary).Skip(1))
        {
            if (part.StartsWith("--")) break;
            int hdrEnd = part.IndexOf("\r\n\r\n");
            if (hdrEnd < 0) continue;
            string headers = part.Substring(0, hdrEnd);
            int ni = headers.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
            while (ni > 0 && char.IsLetterOrDigit(headers[ni - 1])) ni = headers.IndexOf("name=\"", ni + 1, StringComparison.OrdinalIgnoreCase); // skip filename=
            if (ni < 0) continue;
            int ns = ni + 6, ne = headers.IndexOf('"', ns);
            string value = part.Substring(hdrEnd + 4);
            if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
            string key = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(headers.Substring(ns, ne - ns)));
            fields.Add(new KeyValuePair<string, string>(key, Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value))));
        }
    }
}

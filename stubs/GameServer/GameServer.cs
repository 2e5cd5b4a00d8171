// Stand-in for the game's servers: the game API (https://api.example/api/..., read by MyWebRequest) and the content
// tools' PHP servers (http://*.example/.../php/*.php). An HttpListener on 127.0.0.1 at a free port, started in-process
// by the player and the tests; requests arrive as NBPT_SERVER rewrites them (http://127.0.0.1:PORT/<host>/<path>).
// The API answers each endpoint from one JSON file, GameServer/api/<endpoint>.json next to the binaries (a new
// player's data; an answer for one posted ID: <endpoint>#<ID>.json; a few answers change once the game has posted
// what changes them: <endpoint>@<posted endpoint>[@...].json, an endpoint posted with an ID also as <endpoint>#<ID>,
// remembered in the store's api-posted.txt);
// the tools' servers keep what the tools upload in <dataFolder>-tools and answer lists, data, counts and deletes
// from it. Answer/Reset/Requests are the tests' own hooks; nothing in src/ calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class GameServer
{
    static readonly object gate = new object();
    static HttpListener listener;
    static string baseUrl, toolsFolder;
    static readonly Dictionary<string, KeyValuePair<int, string>> answers = new Dictionary<string, KeyValuePair<int, string>>();
    static readonly List<KeyValuePair<string, Dictionary<string, string>>> requests = new List<KeyValuePair<string, Dictionary<string, string>>>();
    static readonly List<string> posted = new List<string>();   // the API endpoints posted so far, in order, kept in the store
    static string PostedFile { get { return Path.Combine(toolsFolder, "api-posted.txt"); } }

    /// <summary>The API endpoints' JSON files: GameServer/api/ beside the binaries.</summary>
    public static string ApiFolder { get { return Path.Combine(AppContext.BaseDirectory, "GameServer", "api"); } }

    /// <summary>Starts the server (once; a later call only moves the tools' store) and returns its base URL, e.g. "http://127.0.0.1:PORT/".</summary>
    public static string Start(string dataFolder)
    {
        lock (gate)
        {
            // the tools' store follows the latest data folder (each test starts in a fresh one), beside it: the game
            // searches its whole data folder for scenario files, and the studio's servers are no part of it
            toolsFolder = Path.GetFullPath(dataFolder ?? Path.Combine(Path.GetTempPath(), "nbpt")).TrimEnd(Path.DirectorySeparatorChar) + "-tools";
            posted.Clear();
            if (File.Exists(PostedFile)) posted.AddRange(File.ReadAllLines(PostedFile));
            if (listener != null) return baseUrl;
            for (int attempt = 0; ; attempt++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                HttpListener l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { l.Start(); }
                catch (HttpListenerException) { l.Close(); if (attempt < 20) continue; throw; }
                listener = l;
                baseUrl = "http://127.0.0.1:" + port + "/";
                break;
            }
            HttpListener running = listener;
            Task.Run(async () =>
            {
                while (running.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await running.GetContextAsync(); } catch (Exception) { break; }
                    _ = Task.Run(() => Handle(ctx));
                }
            });
            return baseUrl;
        }
    }

    /// <summary>Test hook: the endpoint (e.g. "user/status") answers this JSON with this HTTP status until Reset().
    /// An error answer: Answer("user/status", "{\"errors\":\"auth error\"}", 401).</summary>
    public static void Answer(string endpoint, string json, int status = 200)
    {
        lock (gate) answers[endpoint.Trim('/')] = new KeyValuePair<int, string>(status, json);
    }

    /// <summary>Drops the tests' answers and the recorded requests.</summary>
    public static void Reset()
    {
        lock (gate) { answers.Clear(); requests.Clear(); posted.Clear(); }
    }

    /// <summary>What arrived so far: (endpoint, form fields). API endpoints as the game names them ("user/status"),
    /// tool requests by their php name ("GetItemRegistrationList.php"); a JSON body's top-level keys count as fields,
    /// a file part as its field name with the file name.</summary>
    public static List<KeyValuePair<string, Dictionary<string, string>>> Requests
    {
        get { lock (gate) return requests.ToList(); }
    }

    static void Handle(HttpListenerContext ctx)
    {
        int status = 200;
        byte[] body;
        string type = "application/json; charset=utf-8";
        try
        {
            string[] path = ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            Dictionary<string, string> form = ReadForm(ctx.Request, files);
            string last = path.Length > 0 ? path[path.Length - 1] : "";
            if (last.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
            {
                Record(last, form);
                type = "text/html; charset=utf-8";
                lock (gate) body = Tool(last.Substring(0, last.Length - 4), form, files, ref status, ref type);
            }
            else if (path.Length >= 2 && path[0] == "api.example" && path[1] == "api")
            {
                string endpoint = string.Join("/", path.Skip(2));
                Record(endpoint, form);
                string json = null;
                lock (gate)
                {
                    if (answers.TryGetValue(endpoint, out KeyValuePair<int, string> a)) { status = a.Key; json = a.Value; }
                }
                string file = Path.Combine(ApiFolder, endpoint.Replace('/', Path.DirectorySeparatorChar) + ".json");
                // an answer for one posted ID where one ships: "<endpoint>#<posted value>.json" (the prologue's finish)
                foreach (string v in form.Values)
                    if (v.Length > 0 && v.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(Path.ChangeExtension(file, null) + "#" + v + ".json")) { file = Path.ChangeExtension(file, null) + "#" + v + ".json"; break; }
                // the server's only memory: once the game has posted P (an endpoint, or "<endpoint>#<ID>" for each posted ...ID field),
                // the answer "<endpoint>@<P>.json" (P's "/" as "_") stands for this endpoint where one ships (an event joined, a story
                // read), "<endpoint>@<P>@<Q>.json" once both are; the one whose latest P was posted last counts, then the one naming more
                lock (gate)
                {
                    string stem = Path.GetFileNameWithoutExtension(file);
                    int bestAt = -1, bestParts = 0;
                    foreach (string f in Directory.Exists(Path.GetDirectoryName(file)) ? Directory.GetFiles(Path.GetDirectoryName(file), stem + "@*.json") : new string[0])
                    {
                        string[] parts = Path.GetFileNameWithoutExtension(f).Substring(stem.Length + 1).Split('@');
                        int[] at = parts.Select(part => posted.FindIndex(p => p.Replace('/', '_') == part)).ToArray();
                        if (at.Min() < 0 || at.Max() < bestAt || (at.Max() == bestAt && parts.Length <= bestParts)) continue;
                        file = f; bestAt = at.Max(); bestParts = parts.Length;
                    }
                    foreach (string p in form.Where(f => f.Key.EndsWith("ID") && f.Value.Length > 0).Select(f => endpoint + "#" + f.Value).Prepend(endpoint))
                        if (!posted.Contains(p)) { posted.Add(p); Directory.CreateDirectory(toolsFolder); File.AppendAllLines(PostedFile, new[] { p }); }
                }
                if (json == null && File.Exists(file)) json = File.ReadAllText(file);
                if (json == null) { status = 404; json = "{\"errors\":\"not found\"}"; }
                // "{{field|default}}" inside a JSON string echoes what the game posted (e.g. the scenarioID it asked for);
                // "{{now}}" is the current time in UTC as PHP's DateTime writes it (time/get)
                json = Regex.Replace(json, "\\{\\{(\\w+)(?:\\|([^}]*))?\\}\\}", t =>
                {
                    string quoted = JsonConvert.ToString(t.Groups[1].Value == "now" ? DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture)
                        : form.TryGetValue(t.Groups[1].Value, out string v) ? v : t.Groups[2].Value);
                    return quoted.Substring(1, quoted.Length - 2);
                });
                body = Encoding.UTF8.GetBytes(json);
            }
            else { status = 404; body = Encoding.UTF8.GetBytes("{\"errors\":\"not found\"}"); }
        }
        catch (Exception e) { status = 500; body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { errors = e.Message })); }
        try
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    static void Record(string endpoint, Dictionary<string, string> form)
    {
        lock (gate) requests.Add(new KeyValuePair<string, Dictionary<string, string>>(endpoint, form));
    }

    // ---- forms: query string, x-www-form-urlencoded, multipart/form-data (with file parts), JSON body ----

    static Dictionary<string, string> ReadForm(HttpListenerRequest req, Dictionary<string, byte[]> files)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        UrlEncoded(req.Url.Query.TrimStart('?'), form);
        byte[] data;
        using (MemoryStream ms = new MemoryStream()) { req.InputStream.CopyTo(ms); data = ms.ToArray(); }
        string contentType = req.ContentType ?? "";
        if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
        {
            Match b = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
            // Latin-1 maps each byte to one char, so string searching keeps the byte offsets
            string text = Encoding.Latin1.GetString(data), sep = "--" + b.Groups[1].Value;
            foreach (string part in text.Split(new[] { sep }, StringSplitOptions.None).Skip(1))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                string head = part.Substring(0, split), content = part.Substring(split + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                string name = Regex.Match(head, "name=\"([^\"]*)\"").Groups[1].Value;
                Match fileName = Regex.Match(head, "filename=\"([^\"]*)\"");
                byte[] bytes = Encoding.Latin1.GetBytes(content);
                if (fileName.Success) { files[name] = bytes; form[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(fileName.Groups[1].Value)); }
                else form[name] = Encoding.UTF8.GetString(bytes);
            }
        }
        else if (contentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
        {
            if (JToken.Parse(Encoding.UTF8.GetString(data)) is JObject o)
                foreach (JProperty p in o.Properties())
                    form[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
        }
        else UrlEncoded(Encoding.UTF8.GetString(data), form);
        return form;
    }

    static void UrlEncoded(string text, Dictionary<string, string> form)
    {
        foreach (string pair in text.Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            // a repeated key keeps the last value, as PHP's $_POST does (the tools reuse one form in a loop)
            form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
    }

    // ---- the content tools' servers: one store per kind of record, shared by every tool host ----

    static readonly Dictionary<string, string> kindAlias = new Dictionary<string, string>
    {
        { "upload", "ScenarioDataRegistration" }, { "Scenario", "ScenarioDataRegistration" },
        { "PNG", "Image" }, { "File", "Resources" },
    };

    static string KindFolder(string kind, Dictionary<string, string> form)
    {
        string folder = Path.Combine(toolsFolder, kindAlias.TryGetValue(kind, out string k) ? k : kind);
        foreach (string sub in new[] { "dirname", "dirname1", "dirname2" })
            if (form.TryGetValue(sub, out string d) && Path.GetFileName(d).Length > 0) folder = Path.Combine(folder, Path.GetFileName(d));
        return folder;
    }

    static byte[] Tool(string php, Dictionary<string, string> form, Dictionary<string, byte[]> files, ref int status, ref string type)
    {
        form.TryGetValue("filename", out string fileName);
        fileName = Path.GetFileName(fileName ?? "");
        Match m;
        if (php == "GetResourcesCreateTime")
        {
            DirectoryInfo dir = new DirectoryInfo(KindFolder("Resources", form));
            return Text(dir.Exists ? dir.GetFiles().Length + ":" + dir.GetFiles().Select(f => f.LastWriteTimeUtc.Ticks).DefaultIfEmpty(0).Max() : "0:0");
        }
        if (php == "GetResourcesFileName") return Json(Names(KindFolder("Resources", form)));
        if (php == "GetResourcesDate")
        {
            string folder = KindFolder("Resources", form);
            return Json(Names(folder).ToDictionary(n => n, n => File.GetLastWriteTime(Path.Combine(folder, n)).ToString("yyyy-MM-dd HH:mm:ss")));
        }
        if (php == "DownloadResources") { type = "application/octet-stream"; return Find(KindFolder("Resources", form), fileName); }
        if ((m = Regex.Match(php, "^New(.+)Count$")).Success)
        {
            string folder = KindFolder(m.Groups[1].Value, new Dictionary<string, string>());
            int max = !Directory.Exists(folder) ? 0 : Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => Regex.Match(Path.GetFileNameWithoutExtension(f), "(\\d+)$")).Where(n => n.Success).Select(n => int.Parse(n.Value)).DefaultIfEmpty(0).Max();
            return Text((max + 1).ToString());
        }
        if ((m = Regex.Match(php, "^(?:UpLoad(.+)|upload)$")).Success)
        {
            if (!files.TryGetValue("file", out byte[] content)) { status = 400; return Text("no file"); }
            string folder = KindFolder(m.Groups[1].Success ? m.Groups[1].Value : php, form);
            string name = Path.GetFileName(form["file"]);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), content);
            return Text("uploaded " + name);
        }
        if ((m = Regex.Match(php, "^Get(.+)List$")).Success) return Json(Names(KindFolder(m.Groups[1].Value, form)));
        if ((m = Regex.Match(php, "^Get(.+)Data$")).Success)
        {
            if (m.Groups[1].Value == "Image") type = "application/octet-stream";
            return Find(KindFolder(m.Groups[1].Value, form), fileName);
        }
        if ((m = Regex.Match(php, "^Delete(.+)Data$")).Success)
        {
            string file = Path.Combine(KindFolder(m.Groups[1].Value, form), fileName);
            if (fileName.Length == 0 || !File.Exists(file)) return Text("not found " + fileName);
            File.Delete(file);
            return Text("deleted " + fileName);
        }
        status = 404;
        return Text("not found");
    }

    static string[] Names(string folder)
    {
        if (!Directory.Exists(folder)) return new string[0];
        return Directory.GetFiles(folder).Select(Path.GetFileName)
            .OrderBy(n => Regex.Replace(n, "\\d+", d => d.Value.PadLeft(10, '0')), StringComparer.Ordinal).ToArray();
    }

    /// <summary>A record by name from its kind's folder, else from any store (the event scenario tool reads its
    /// records through GetScenarioData); a missing one answers an empty body, as PHP's failed read echoes nothing.</summary>
    static byte[] Find(string folder, string fileName)
    {
        if (fileName.Length == 0) return new byte[0];
        string file = Path.Combine(folder, fileName);
        if (!File.Exists(file)) file = !Directory.Exists(toolsFolder) ? null : Directory.GetFiles(toolsFolder, fileName, SearchOption.AllDirectories).FirstOrDefault();
        return file == null ? new byte[0] : File.ReadAllBytes(file);
    }

    static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }
    static byte[] Json(object o) { return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)); }
}

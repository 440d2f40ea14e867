// Stand-in for the game's web server: answers the GET endpoints that ApiManager calls with JSON
// whose keys are the fields of the game's response classes, from the data files and from what
// earlier calls stored (in memory, fresh from the files on each Start). Binds 127.0.0.1 only.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace GameServer;

public class Server : IDisposable
{
    public int Port;
    // What the game sent to log and report_mistake, oldest first.
    public readonly List<(string userId, string log)> Logs = new();
    public readonly List<(string userId, string quizId)> Mistakes = new();

    class User { public string name = ""; public long point; }

    // One entry of elections.json; the file lists them oldest first, the running one marked.
    class Election
    {
        public string number { get; set; }
        public string period { get; set; }
        public bool running { get; set; }
        public Dictionary<string, long> points { get; set; }
    }

    static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly HttpListener listener = new();
    readonly string dataDir;
    readonly string quizJson;
    readonly string versionJson;
    readonly List<Election> elections;
    readonly Dictionary<string, User> users = new();
    readonly object gate = new();

    Server(int port, string dataDir)
    {
        Port = port;
        this.dataDir = dataDir;
        quizJson = File.ReadAllText(Path.Combine(dataDir, "quizzes.json"));
        versionJson = File.ReadAllText(Path.Combine(dataDir, "version.json"));
        elections = JsonSerializer.Deserialize<List<Election>>(File.ReadAllText(Path.Combine(dataDir, "elections.json")), Options);
    }

    public static Server Start(int port, string dataDir)
    {
        var server = new Server(port, dataDir);
        server.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.listener.Start();
        _ = server.Loop();
        return server;
    }

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose() => listener.Close();

    async Task Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
            try { Answer(context); }
            catch (Exception e) { Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
        }
    }

    void Answer(HttpListenerContext context)
    {
        string raw = context.Request.RawUrl ?? "/";
        int mark = raw.IndexOf('?');
        string path = Uri.UnescapeDataString((mark < 0 ? raw : raw.Substring(0, mark)).TrimStart('/'));
        var q = HttpUtility.ParseQueryString(mark < 0 ? "" : raw.Substring(mark));

        if (path.StartsWith("quiz/photos/"))
        {
            string file = Path.Combine(dataDir, "photos", Path.GetFileName(path));
            if (File.Exists(file)) Send(context, 200, "image/jpeg", File.ReadAllBytes(file));
            else Send(context, 404, "text/plain", Array.Empty<byte>());
            return;
        }

        string reply;
        lock (gate)
        {
            reply = path switch
            {
                "add_user" => AddUser(q["point"]),
                "edit_user_name" => EditUserName(q["user_id"], q["name"] ?? ""),
                "check_update" => versionJson,
                "quiz" => quizJson,
                "election_result" => Reply(elections.LastOrDefault(e => !e.running)),
                "election_now" => Reply(elections.FirstOrDefault(e => e.running)),
                "election" => Reply(elections.FirstOrDefault(e => e.number == q["number"])),
                "election_history" => Json(new
                {
                    ret = 1,
                    history = elections.Where(e => !e.running).Reverse()
                        .Select(e => new { e.number, e.period, name = Ranked(e).First().Key }),
                }),
                "update_points" => UpdatePoints(q["member"], q["point"], q["user_id"], q["user_point"]),
                "log" => Keep(Logs, q["user_id"], q["log"]),
                "report_mistake" => Keep(Mistakes, q["user_id"], q["quiz_id"]),
                _ => null,
            };
        }
        if (reply == null) Send(context, 404, "text/plain", Array.Empty<byte>());
        else Send(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply));
    }

    string AddUser(string point)
    {
        if (!long.TryParse(point, out long value)) return Json(new { ret = 110, user_id = "" });
        string id = (users.Count + 1).ToString();
        users[id] = new User { point = value };
        return Json(new { ret = 1, user_id = id });
    }

    string EditUserName(string userId, string name)
    {
        int ret;
        if (userId == null || !users.TryGetValue(userId, out var user)) ret = 110;
        else if (new StringInfo(name).LengthInTextElements > 40) ret = 112;
        else if (users.Values.Any(u => u != user && u.name == name)) ret = 111;
        else { user.name = name; ret = 1; }
        return Json(new { ret, user_id = userId ?? "" });
    }

    // Adds the shared points to the member in the running election and the user's points to the user.
    string UpdatePoints(string member, string point, string userId, string userPoint)
    {
        var now = elections.FirstOrDefault(e => e.running);
        if (now == null || member == null || !now.points.ContainsKey(member) || !long.TryParse(point, out long add))
            return Json(new { ret = 0, ret_user = 0 });
        now.points[member] += add;
        int retUser = 0;
        if (userId != null && users.TryGetValue(userId, out var user) && long.TryParse(userPoint, out long addUser))
        {
            user.point += addUser;
            retUser = 1;
        }
        return Json(new { ret = 1, ret_user = retUser });
    }

    static string Keep(List<(string, string)> list, string userId, string value)
    {
        list.Add((userId, value));
        return Json(new { ret = 1 });
    }

    // Highest points first; equal points keep the file's order.
    static IEnumerable<KeyValuePair<string, long>> Ranked(Election e) => e.points.OrderByDescending(p => p.Value);

    static string Reply(Election e)
    {
        if (e == null) return Json(new { ret = 0 });
        return Json(new
        {
            ret = 1,
            e.number,
            e.period,
            // Rank = 1 + members with more points, so equal points share a rank.
            ranking = Ranked(e).Select(p => new
            {
                name = p.Key,
                point = p.Value.ToString(),
                ranking = (1 + e.points.Values.Count(v => v > p.Value)).ToString(),
            }),
        });
    }

    static string Json(object value) => JsonSerializer.Serialize(value, Options);

    static void Send(HttpListenerContext context, int status, string type, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }
}

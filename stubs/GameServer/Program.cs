// Stand-in for the game's score server: an HTTP server on 127.0.0.1 that answers the requests the
// game makes, dispatching on "w": w=save keeps vid, score s and name n (a higher score only) in a
// file beside it; w=top100 answers the best scores, best first, at most 100.
// Usage: GameServer PORT [FILE]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

public class ScoreServer
{
    public class Entry
    {
        public string vid { get; set; }
        public int score { get; set; }
        public string name { get; set; }
    }

    private readonly HttpListener _listener = new HttpListener();
    private readonly string _file;
    private readonly Dictionary<string, Entry> _scores;

    public ScoreServer(int port, string file)
    {
        _file = file;
        _scores = File.Exists(file) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(file)).ToDictionary(e => e.vid) : new Dictionary<string, Entry>();
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public static void Main(string[] args)
    {
        var file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "scores.json");
        var server = new ScoreServer(int.Parse(args[0]), file);
        Console.WriteLine("game server on 127.0.0.1:" + args[0] + ", scores in " + file);
        server.Run();
    }

    /// <summary> Serves requests until Stop. </summary>
    public void Run()
    {
        _listener.Start();
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = _listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            var answer = Answer(context.Request.QueryString);
            var body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    public void Stop() { _listener.Close(); }

    private string Answer(System.Collections.Specialized.NameValueCollection q)
    {
        lock (_scores)
        {
            if (q["w"] == "save" && !string.IsNullOrEmpty(q["vid"]) && int.TryParse(q["s"], out var score))
            {
                if (!_scores.TryGetValue(q["vid"], out var entry) || entry.score < score)
                {
                    _scores[q["vid"]] = new Entry { vid = q["vid"], score = score, name = q["n"] ?? string.Empty };
                    File.WriteAllText(_file, JsonSerializer.Serialize(_scores.Values.ToList()));
                }
                return "{\"data\":{\"saved\":true}}";
            }
            if (q["w"] == "top100")
            {
                var top = _scores.Values.OrderByDescending(e => e.score).Take(100).ToList();
                return JsonSerializer.Serialize(new { data = new { top100 = top } });
            }
            return "{\"error\":\"unknown request\"}";
        }
    }
}

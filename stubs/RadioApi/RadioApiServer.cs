// Stand-in for the radio's web API (the real server can't be had here): a small working server on
// 127.0.0.1 that serves radio-data.json (the radio's API key, news, categories and the song
// now playing), re-read on each request, in the JSON shapes the app parses. A data file it can't
// read gets a plain-text error page (500), as a failing server's.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace RadioApi
{
    public class RadioApiServer : IDisposable
    {
        public const int PageSize = 4;

        readonly HttpListener _listener = new HttpListener();
        readonly string _dataFile;

        public RadioApiServer(string dataFile, int port = 0)
        {
            _dataFile = dataFile;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                int code;
                string body, type = "application/json";
                try { var (status, json) = Answer(context.Request); (code, body) = (status, json.ToString()); }
                catch (Exception e) { (code, body, type) = (500, "Error interno del servidor: " + e.Message, "text/plain"); }
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = code;
                context.Response.ContentType = type + "; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        (int, JObject) Answer(HttpListenerRequest request)
        {
            var data = JObject.Parse(File.ReadAllText(_dataFile));
            if (request.Headers["X-API-KEY"] != (string)data["apiKey"])
                return (401, Refuse("API key inválida"));

            var query = request.QueryString;
            switch (request.Url.AbsolutePath)
            {
                case "/api/mobile/getNewsContent":
                    return (200, Success(new JObject
                    {
                        ["categoriesNews"] = data["categories"],
                        ["lastNews"] = new JArray(data["news"].Take(PageSize))
                    }));
                case "/api/mobile/getMoreNews":
                    var category = query["category"];
                    int.TryParse(query["page"], out var page);
                    var news = data["news"]
                        .Where(n => string.IsNullOrEmpty(category) || n["categories"].Any(c => (string)c["id"] == category))
                        .Skip((page - 1) * PageSize).Take(PageSize).ToList();
                    if (page < 1 || news.Count == 0)
                        return (200, Refuse("No hay más noticias"));
                    return (200, Success(new JObject { ["moreNews"] = new JArray(news) }));
                case "/api/mobile/metaData":
                    return (200, Success(new JObject { ["metaData"] = data["nowPlaying"] }));
                default:
                    return (404, Refuse("Recurso no encontrado"));
            }
        }

        static JObject Success(JObject data) => new JObject { ["status"] = true, ["message"] = "", ["data"] = data };

        static JObject Refuse(string message) => new JObject { ["status"] = false, ["message"] = message };

        public void Dispose() => _listener.Close();
    }
}

// Stands in for the back-end server (which can't be had here): the ASP.NET Core host with POST /aldalin, the
// WebSocket /ws_aldalin, the Google paths, and an in-process handle for tests.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace welbeTra.Stubs.Server
{
    /// <summary>
    /// Build(args) gives the web application (args as for "dotnet run", e.g. --urls). StartAsync(port) runs one on
    /// loopback for a test and returns this handle: addresses, the store, pushes, and stopping.
    /// </summary>
    public class ServerApp : IAsyncDisposable
    {
        public WebApplication App { get; }
        public Store Store => App.Services.GetRequiredService<Store>();
        public Hub Hub => App.Services.GetRequiredService<Hub>();
        public Commands Commands => App.Services.GetRequiredService<Commands>();

        /// <summary>
        /// "http://127.0.0.1:PORT/" – the client's BaseUri (REST is BaseUri + "aldalin").
        /// </summary>
        public string BaseUri => App.Urls.First().TrimEnd('/') + "/";

        /// <summary>
        /// "ws://127.0.0.1:PORT/" – the client's BaseWsUri (socket is BaseWsUri + "ws_aldalin").
        /// </summary>
        public string BaseWsUri => "ws" + BaseUri.Substring(4);

        private ServerApp(WebApplication app) => App = app;

        /// <summary>
        /// The web application; dataFile is the seed (default seed.json beside the assembly).
        /// </summary>
        public static WebApplication Build(string[] args, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var store = Store.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var hub = new Hub();
            builder.Services.AddSingleton(store).AddSingleton(hub).AddSingleton(new Commands(store, hub));
            // Open sockets never end by themselves, so a stop doesn't wait long for them.
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1));
            var app = builder.Build();
            app.UseWebSockets();

            app.MapPost("/aldalin", async (HttpContext context, Commands commands) =>
            {
                using var reader = new StreamReader(context.Request.Body, Encoding.UTF8);
                var response = commands.Handle(await reader.ReadToEndAsync(), context.Request.Headers["Authorization"].ToString());
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.WriteAsync(response.ToString(Formatting.None));
            });

            app.Map("/ws_aldalin", async (HttpContext context, Commands commands) =>
            {
                var token = context.Request.Cookies["Authorization"];
                var claims = store.CheckJwt(token);
                if (!context.WebSockets.IsWebSocketRequest || claims == null)
                {
                    context.Response.StatusCode = claims == null ? 401 : 400;
                    return;
                }
                using var socket = await context.WebSockets.AcceptWebSocketAsync();
                await hub.Run(socket, (string)claims["sub"], text =>
                {
                    // A request sent over the socket is answered like REST, echoing its message_id.
                    var response = commands.Handle(text, token);
                    response["message_id"] = (string)(Try(() => Store.Parse(text))?["message_id"]) ?? "";
                    return response.ToString(Formatting.None);
                });
            });

            app.MapGet("/maps/api/place/autocomplete/json", (HttpRequest r) =>
                Json(Google.Autocomplete(store, r.Query["input"], r.Query["language"], r.Query["types"])));
            app.MapGet("/maps/api/geocode/json", (HttpRequest r) =>
                Json(Google.Geocode(store, r.Query["place_id"], r.Query["address"], r.Query["latlng"], r.Query["language"])));
            return app;
        }

        /// <summary>
        /// Starts a server on 127.0.0.1 (port 0 picks a free one).
        /// </summary>
        public static async Task<ServerApp> StartAsync(int port = 0, string dataFile = null)
        {
            var app = Build(new[] { "--urls", $"http://127.0.0.1:{port}" }, dataFile);
            await app.StartAsync();
            return new ServerApp(app);
        }

        /// <summary>
        /// Acts as another desk: stores the row (set = wire name, e.g. "patients") with a fresh "updated" and
        /// pushes the matching update_* to every connected socket. Returns the stored row.
        /// </summary>
        public JObject Change(string set, JObject row) => Commands.Save(set, row);

        /// <summary>
        /// Pushes any command to every connected socket.
        /// </summary>
        public void Push(string command, JObject data) => Hub.Push(command, data);

        public async Task StopAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
        }

        public ValueTask DisposeAsync() => new ValueTask(StopAsync());

        private static IResult Json(JObject body) => Results.Text(body.ToString(Formatting.None), "application/json; charset=utf-8");

        private static T Try<T>(Func<T> action) where T : class
        {
            try { return action(); }
            catch (JsonException) { return null; }
        }
    }

    /// <summary>
    /// Open WebSockets. Pushes go to every socket as {command, status, data} text frames without message_id;
    /// sends to one socket are serialized.
    /// </summary>
    public class Hub
    {
        private class Client
        {
            public WebSocket Socket;
            public string UserId;
            public readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        }

        private readonly ConcurrentDictionary<Client, bool> _clients = new ConcurrentDictionary<Client, bool>();

        /// <summary>
        /// Number of open sockets.
        /// </summary>
        public int Count => _clients.Count;

        /// <summary>
        /// Ids of the users whose sockets are open.
        /// </summary>
        public string[] UserIds => _clients.Keys.Select(c => c.UserId).ToArray();

        public void Push(string command, JObject data)
        {
            var text = new JObject { ["command"] = command, ["status"] = new JObject { ["code"] = 200, ["message"] = "" }, ["data"] = data }
                .ToString(Formatting.None);
            foreach (var client in _clients.Keys)
                _ = SendAsync(client, text);
        }

        /// <summary>
        /// Keeps the socket until the peer closes it; each text message gets the reply of answer.
        /// </summary>
        public async Task Run(WebSocket socket, string userId, Func<string, string> answer)
        {
            var client = new Client { Socket = socket, UserId = userId };
            _clients[client] = true;
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    var text = Encoding.UTF8.GetString(message.ToArray());
                    message.SetLength(0);
                    if (result.MessageType == WebSocketMessageType.Text)
                        await SendAsync(client, answer(text));
                }
                if (socket.State == WebSocketState.CloseReceived)
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception)
            {
                // Aborted by the peer or by shutdown: the socket just leaves the list.
            }
            finally
            {
                _clients.TryRemove(client, out _);
            }
        }

        private static async Task SendAsync(Client client, string text)
        {
            await client.Gate.WaitAsync();
            try
            {
                if (client.Socket.State == WebSocketState.Open)
                    await client.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception)
            {
                // The socket closed under the send; its receive loop removes it.
            }
            finally
            {
                client.Gate.Release();
            }
        }
    }
}

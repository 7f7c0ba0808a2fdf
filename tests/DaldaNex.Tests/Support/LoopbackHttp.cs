using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DaldaNex.Helper;

namespace DaldaNex.Tests
{
    /// <summary>
    /// The test's own HTTP server on 127.0.0.1: every request is recorded and answered with the reply
    /// the test gives for its path. The client's server-address settings are pointed at it.
    /// </summary>
    public sealed class LoopbackHttp : IDisposable
    {
        public readonly ConcurrentQueue<(string Method, string PathAndQuery, string Body)> Requests = new ConcurrentQueue<(string, string, string)>();
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<string, string, object> reply;
        public int Port { get; }

        /// <param name="reply">(path and query, request body) -> reply: a string (sent as UTF-8 text) or a byte[].</param>
        public LoopbackHttp(Func<string, string, object> reply)
        {
            this.reply = reply;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            ConfigManager.HttpServerHost = "127.0.0.1";
            ConfigManager.HttpServerPort = Port.ToString();
            Task.Run(Loop);
        }

        public string Url => $"http://127.0.0.1:{Port}";

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                Requests.Enqueue((ctx.Request.HttpMethod, ctx.Request.Url.PathAndQuery, body));
                object answer = reply(ctx.Request.Url.PathAndQuery, body) ?? "";
                byte[] data = answer as byte[] ?? Encoding.UTF8.GetBytes(answer.ToString());
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}

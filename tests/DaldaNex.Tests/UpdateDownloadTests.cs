/*
 * Tests UpdateDownload against an HttpListener on a free loopback port that serves one GET and
 * then stops. The cases are a complete transfer with rising progress, a port with nothing
 * listening, and an abort partway through. The finish event reports status 0, 1 or 2 respectively.
 * Where a server was started, the test waits on its task so the listener is stopped before the
 * next test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Update;
using Xunit;

namespace DaldaNex.Tests
{
    public class UpdateDownloadTests
    {
        /// <summary>
        /// Binding port 0 lets the OS pick a free port, which is read and then released. The same
        /// trick yields a port where nothing is listening.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Serves one GET with the given body, writing it in chunks with an optional pause between them.
        static (string url, Task served) Serve(byte[] body, int pauseMs)
        {
            // The length is set before any write, so a Content-Length header is sent. The body
            // goes out in 4096-byte chunks: 50000 bytes is 12 full chunks and one of 848.
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Exceptions are swallowed so that a write failing after the client aborts ends the
            // task quietly, and the finally frees the port.
            var served = Task.Run(async () =>
            {
                try
                {
                    var ctx = await listener.GetContextAsync();
                    ctx.Response.ContentLength64 = body.Length;
                    for (int i = 0; i < body.Length; i += 4096)
                    {
                        await ctx.Response.OutputStream.WriteAsync(body, i, Math.Min(4096, body.Length - i));
                        await ctx.Response.OutputStream.FlushAsync();
                        if (pauseMs > 0) await Task.Delay(pauseMs);
                    }
                    ctx.Response.Close();
                }
                catch (Exception) { }
                finally { listener.Stop(); }
            });
            return ($"http://127.0.0.1:{port}/pkg/setup.exe", served);
        }

        static byte[] Body(int n)
        {
            var b = new byte[n];
            // The fixed seed makes the body the same on every run.
            new Random(7).NextBytes(b);
            return b;
        }

        [Fact]
        public void Download_writes_the_served_bytes_and_reports_progress_to_one()
        {
            var body = Body(50000);
            var (url, served) = Serve(body, 0);
            // GetTempFileName creates an empty file, which the download must replace with exactly
            // the served bytes.
            var file = Path.GetTempFileName();
            var d = new UpdateDownload { URL = url, FileName = file };
            // Starting last at -1 lets the first report of 0 pass the monotonic check.
            double last = -1; bool rising = true; int status = -1;
            d.DownLoadProgressEvent += (s, v) => { if (v < last) rising = false; last = v; };
            d.DownLoadFinishEvent += (s, st, err) => status = st;

            d.DownloadData();

            Assert.Equal(0, status);
            Assert.True(rising);
            // The final report must be exactly 1.0, not just close to it.
            Assert.Equal(1.0, last);
            Assert.Equal(body, File.ReadAllBytes(file));
            File.Delete(file);
            served.Wait(5000);
        }

        [Fact]
        public void Unreachable_url_finishes_with_status_one()
        {
            var file = Path.GetTempFileName();
            // Nothing listens on the fresh port, so the connection is refused and the download
            // must report status 1 with a message.
            var d = new UpdateDownload { URL = $"http://127.0.0.1:{FreePort()}/setup.exe", FileName = file };
            int status = -1; string msg = null;
            d.DownLoadFinishEvent += (s, st, err) => { status = st; msg = err; };

            d.DownloadData();

            Assert.Equal(1, status);
            Assert.False(string.IsNullOrEmpty(msg));
            // The failed download has closed its file, so nothing else holds it.
            new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Delete(file);
        }

        [Fact]
        public void Abort_during_download_finishes_with_status_two_and_removes_the_file()
        {
            // 400000 bytes is 98 chunks with a 50 ms pause after each, about 5 s in all, which
            // leaves time to abort after the first progress report.
            var (url, served) = Serve(Body(400000), 50);
            // Unlike GetTempFileName, this name is not created in advance, so File.Exists being
            // false shows the aborted download removed its own file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
            var d = new UpdateDownload { URL = url, FileName = file };
            // A concurrent queue collects every status raised from the download's thread, so a
            // stray success alongside the abort would be caught.
            var statuses = new System.Collections.Concurrent.ConcurrentQueue<int>();
            var started = new ManualResetEventSlim();
            d.DownLoadProgressEvent += (s, v) => started.Set();
            d.DownLoadFinishEvent += (s, st, err) => statuses.Enqueue(st);

            // DownloadData blocks, so it runs on a pool thread while this thread waits for
            // progress and calls Abort.
            var run = Task.Run(() => d.DownloadData());
            Assert.True(started.Wait(5000));
            d.Abort();
            run.Wait(10000);

            Assert.Contains(2, statuses);
            Assert.DoesNotContain(0, statuses);
            Assert.False(File.Exists(file));
            served.Wait(5000);
        }
    }
}

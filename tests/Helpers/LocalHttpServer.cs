/*
 * Picks a free loopback port, starts an HttpListener on it and answers requests on one background
 * thread, one at a time, from the content registered through Add. The thread ends when Dispose
 * closes the listener, because GetContext then throws. files and UserAgents are shared between
 * that thread and the callers.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BelviLix.Tests.Helpers
{
    /// <summary>
    /// Serves files from memory on 127.0.0.1 and records the requests it gets.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();

        public LocalHttpServer()
        {
            // Binding to port 0 lets the system choose a free port, which is read back and
            // released so the HttpListener can listen on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; }

        public ConcurrentQueue<string> UserAgents { get; } = new ConcurrentQueue<string>();

        public string Add(string path, string text) => Add(path, Encoding.UTF8.GetBytes(text));

        public string Add(string path, byte[] content)
        {
            // A repeated path replaces the earlier content; give the path without a leading slash,
            // since Serve strips it from the request before lookup, e.g. Add("a/b.txt", ...)
            // answers /a/b.txt.
            files[path] = content;
            return BaseUrl + path;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // Queued for every request, including those answered with 404.
                UserAgents.Enqueue(context.Request.UserAgent);
                var response = context.Response;
                if (files.TryGetValue(context.Request.Url.LocalPath.TrimStart('/'), out var body))
                {
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    // Unknown paths get a 404 with an empty body.
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}

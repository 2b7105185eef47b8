/*
 * Serves fixed files over HTTP on a free loopback port for tests. Tests register content by path
 * with Add. A background thread answers each request from that map, or with 404 when the path is
 * unknown. The map is locked because Add runs on the test thread while Serve runs on its own
 * thread. Dispose stops the listener, which makes GetContext throw and ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SoftwareUpdate.Tests
{
    /// <summary>A static HTTP server on 127.0.0.1 that serves the files a test gives it.</summary>
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keys are absolute URL paths such as "/file.xml"; values hold the content type and the
        /// body bytes.
        /// </summary>
        readonly Dictionary<string, Tuple<string, byte[]>> _files = new Dictionary<string, Tuple<string, byte[]>>();

        public int Port { get; }
        public string Http => $"http://127.0.0.1:{Port}";
        public string Https => $"https://127.0.0.1:{Port}";

        public LocalServer()
        {
            Port = FreePort();
            _listener.Prefixes.Add(Http + "/");
            // The listener is started before the thread, so IsListening is already true when
            // Serve's loop first checks it.
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public LocalServer Add(string path, string contentType, byte[] content)
        {
            // Adding the same path again replaces its content. The method returns this so that
            // calls can be chained.
            lock (_files) _files[path] = Tuple.Create(contentType, content);
            return this;
        }

        public LocalServer Add(string path, string contentType, string content) => Add(path, contentType, Encoding.UTF8.GetBytes(content));

        public static int FreePort()
        {
            // Binding to port 0 lets the OS choose a free port, which is read back and then
            // released.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }

                Tuple<string, byte[]> file;
                // AbsolutePath leaves out the query string, so "/a?x=1" is looked up as "/a".
                lock (_files) _files.TryGetValue(context.Request.Url.AbsolutePath, out file);
                var response = context.Response;
                if (file == null)
                {
                    response.StatusCode = 404;
                }
                else
                {
                    response.ContentType = file.Item1;
                    response.ContentLength64 = file.Item2.Length;
                    response.OutputStream.Write(file.Item2, 0, file.Item2.Length);
                }
                // Close sends and ends the response in both branches; without it the client would
                // wait.
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}

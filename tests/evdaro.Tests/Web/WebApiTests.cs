/*
 * Tests WebApi's posting against a local HttpListener host that runs the same
 * BasicAuthenticationAttribute check as the controllers. CheckingHost picks a free loopback port
 * and serves requests on a background loop. For each request it builds a minimal HttpActionContext
 * and HttpContext.Current, and it records path and body only when the attribute sets no response.
 * One test enqueues an object through WebApi and waits for it in Accepted. The other sends
 * requests with missing or wrong credentials and expects 401 with nothing recorded.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http.Controllers;
using evdaro.Application.Web;
using evdaro.Competition;
using Xunit;

namespace evdaro.Tests.Web
{
    /// <summary>
    /// A local web host on 127.0.0.1 that checks each request with BasicAuthenticationAttribute,
    /// as the web API's controllers do, and keeps the accepted bodies.
    /// </summary>
    public sealed class CheckingHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// A BlockingCollection lets a test wait for a body with a timeout through TryTake.
        /// </summary>
        public readonly BlockingCollection<string> Accepted = new BlockingCollection<string>();
        public readonly string Url;

        public CheckingHost()
        {
            // Port 0 makes the OS choose a free port, which is read back and released so
            // HttpListener can register it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "127.0.0.1:" + port;
            listener.Prefixes.Add("http://" + Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, GetContextAsync throws and the catch ends the
                // loop.
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                // Only the URL and the Authorization header are copied; the method is always Post,
                // whatever the client sent.
                var request = new HttpRequestMessage(HttpMethod.Post, context.Request.Url);
                string authorization = context.Request.Headers["Authorization"];
                if (authorization != null)
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                var actionContext = new HttpActionContext { ControllerContext = new HttpControllerContext { Request = request } };
                HttpContext.Current = new HttpContext(new HttpRequest("", context.Request.Url.ToString(), ""), new HttpResponse(TextWriter.Null));

                // A non-null actionContext.Response afterwards means the attribute refused the
                // request.
                new BasicAuthenticationAttribute().OnActionExecuting(actionContext);

                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (actionContext.Response == null)
                    Accepted.Add(context.Request.Url.AbsolutePath + " " + body);
                // The status comes from the attribute's response, otherwise 200.
                context.Response.StatusCode = (int)(actionContext.Response?.StatusCode ?? HttpStatusCode.OK);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class WebApiTests
    {
        [Fact]
        public void EnqueuedObjectIsPostedAsJsonAndAccepted()
        {
            using (var host = new CheckingHost())
            {
                var api = new WebApi(new[] { new WebApiHostSettings { Url = host.Url } });
                try
                {
                    api.Enqueue("api/results", new { Rider = "Anna", Runtime = new Time("1:02.45", false) });
                    // Waits up to 10000 ms for the host to record a body.
                    Assert.True(host.Accepted.TryTake(out string received, 10000), "nothing accepted");
                    // The recorded text is the path, a space, then the JSON body, with the Time
                    // value written as the string "0:01:02.4500".
                    Assert.Equal("/api/results {\"Rider\":\"Anna\",\"Runtime\":\"0:01:02.4500\"}", received);
                }
                finally
                {
                    api.Hosts.ForEach(h => h.Stop());
                }
            }
        }

        /// <summary>
        /// null sends no Authorization header; the other case sends a Basic header that the
        /// attribute must reject.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Basic d3Jvbmc=")]
        public void WrongOrMissingSecretIsRefused(string authorization)
        {
            using (var host = new CheckingHost())
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "http://" + host.Url + "/api/results") { Content = new StringContent("{}") };
                if (authorization != null)
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                var response = client.SendAsync(request).Result;
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                // Serve adds to Accepted before it closes the response, so once the 401 has
                // arrived the count is final.
                Assert.Equal(0, host.Accepted.Count);
            }
        }
    }
}

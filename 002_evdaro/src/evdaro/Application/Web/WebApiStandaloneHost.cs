/*
 * Posts queued objects as JSON to one configured URL from a background thread that the constructor
 * starts. Callers add items with Enqueue and drop pending ones with ClearQueue. The thread takes
 * one item per pass, serializes it with the JSON defaults set by the static constructor, and
 * uploads it with a Basic Authorization header built from the shared-secret hash. Enqueue,
 * ClearQueue and the thread each lock Queue for every access. Failed serialization or uploads are
 * logged, and the item is not retried.
 */
using evdaro.Competition;
using evdaro.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace evdaro.Application.Web
{
    public class WebApiStandaloneHost
    {
        WebApiHostSettings _Settings;

        public WebApiHostSettings Settings { get => _Settings; set => _Settings = value; }
        Thread _Thread;

        static WebApiStandaloneHost()
        {
            // JsonConvert.DefaultSettings is process-wide, so once this type is first used
            // TimeJsonConverter applies to every default JsonConvert call in the program.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>
                {
                    new TimeJsonConverter(),
                }
            };
        }

        public Queue<WebApiObject> Queue = new Queue<WebApiObject>();

        public WebApiStandaloneHost(WebApiHostSettings settings)
        {
            Settings = settings;
            // IsBackground lets the process exit while this thread is still looping.
            _Thread = new Thread(Main) { Name = "HTTP Queue Thread", IsBackground = true };
            _Thread.Start();
        }

        public void Stop()
        {
            _Thread.Abort();
        }

        public void ClearQueue()
        {
            lock (Queue)
            {
                Queue.Clear();
            }
        }

        public void Enqueue(string relativeUrl, object obj)
        {
            lock (Queue)
            {
                Queue.Enqueue(new WebApiObject { RelativeUrl = relativeUrl, Object = obj });
            }
        }

        private void Main()
        {
            while (true)
            {
                WebApiObject obj = null;
                lock (Queue)
                {
                    // At most one item is taken per 100 ms pass, so a burst of 50 items needs
                    // about 5 seconds plus upload time.
                    if (Queue.Count > 0)
                    {
                        obj = Queue.Dequeue();
                    }
                }

                // When Enabled is false the item has already been dequeued and is simply dropped;
                // the upload runs outside the lock, so Enqueue is not held up by a slow request.
                if (obj != null && Settings.Enabled)
                {
                    var url = GetRelativeUrl(obj.RelativeUrl);
                    string json = null;
                    try
                    {
                        json = JsonConvert.SerializeObject(obj.Object);
                    }
                    catch (Exception e)
                    {
                        if (Logging.Logging.DefaultLogging != null)
                            Logging.Logging.DefaultLogging.Log("Error in Convert to JSON: " + obj.Object.GetType().Name, e);
                    }
                    // An item whose serialization threw leaves json null and is skipped.
                    if (!string.IsNullOrEmpty(json))
                    {
                        var wc = new System.Net.WebClient();
                        wc.Encoding = Encoding.UTF8;
                        wc.Headers.Add("Content-Type", "application/json");
                        // The value is the Base64 of the raw hash bytes, which
                        // BasicAuthenticationAttribute decodes and compares with the hash string.
                        wc.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(SHA256.GetDefaultSecretHash()));
                        try
                        {
                            // UploadString sends a POST; on error the base URL is logged and the
                            // item is lost.
                            wc.UploadString(url, json);
                            wc.Dispose();
                        }
                        catch (Exception e)
                        {
                            if (Logging.Logging.DefaultLogging != null)
                                Logging.Logging.DefaultLogging.Log("Error in HTTP Request: " + Settings.Url, e);
                        }
                    }
                }
                Thread.Sleep(100);
            }
        }

        public string GetRelativeUrl(string relativeUrl)
        {
            var url = Settings.Url;
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                url = "http://" + url;
            if (!url.EndsWith("/"))
                url = url + "/";
            url = url + relativeUrl;
            return url;
        }
    }
}

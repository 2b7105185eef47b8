/*
 * Passes each enqueue and each queue clear on to one WebApiStandaloneHost per settings entry. The
 * constructor creates every host, and so starts its sending thread, even when Enabled is false;
 * such hosts discard what they dequeue.
 */
using System.Collections.Generic;
using System.Linq;

namespace evdaro.Application.Web
{
    public class WebApi
    {
        public List<WebApiStandaloneHost> Hosts { get; set; }
        public Queue<WebApiObject> Queue = new Queue<WebApiObject>();

        public WebApi(WebApiHostSettings[] hostSettings)
        {
            Hosts = new List<WebApiStandaloneHost>(hostSettings.Select(w => new WebApiStandaloneHost(w))).ToList();
        }

        public void ClearQueue()
        {
            Hosts.ForEach(w => w.ClearQueue());
        }

        public void Enqueue(string relativeUrl, object obj)
        {
            Hosts.ForEach(w => w.Enqueue(relativeUrl, obj));
        }
    }
}

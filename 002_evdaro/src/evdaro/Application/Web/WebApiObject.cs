/*
 * Pairs a relative URL with the object to be posted there as JSON; WebApiStandaloneHost queues one
 * of these per item.
 */
using Newtonsoft.Json;
using System;

namespace evdaro.Application.Web
{
    public class WebApiObject
    {
        string _RelativeUrl;
        object _Object;

        public string RelativeUrl { get => _RelativeUrl; set => _RelativeUrl = value; }
        public object Object { get => _Object; set => _Object = value; }
    }
}

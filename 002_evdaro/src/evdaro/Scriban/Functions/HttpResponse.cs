/*
 * Holds a request URL, an untyped response and a status code; IsValid is true only for status 200,
 * so other codes such as 204 count as invalid.
 */
namespace evdaro.Scriban.Functions
{
    public class HttpResponse
    {
        private string _Url;
        private object _Response;
        private int _StatusCode;

        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }
        public object Response
        {
            get { return _Response; }
            set { _Response = value; }
        }
        public int StatusCode
        {
            get { return _StatusCode; }
            set { _StatusCode = value; }
        }

        public bool IsValid
        {
            get { return _StatusCode == 200; }
        }
    }
}

/*
 * Serializable TV payload that holds every class of an event, and an empty request message that
 * carries no fields.
 */
namespace ShowJumping.Exchange.Tv
{
    [System.Serializable]
    public class TvEvent
    {
        public System.Collections.Generic.List<TvClass> Classes { get; set; }

        public TvEvent()
        {
            Classes = new System.Collections.Generic.List<TvClass>();
        }
    }

    [System.Serializable]
    public class RequestTvEvent
    {
        
    }
}

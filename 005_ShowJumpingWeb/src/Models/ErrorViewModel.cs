/*
 * A model with one settable string: the id of the request.
 */
namespace ShowJumping.Web.Models
{
    public class ErrorViewModel
    {
        public string RequestId { get; set; }
    }
}

/*
 * Web API action filter that lets a request through only when its Authorization header parameter,
 * Base64-decoded and read as UTF-8, equals the string form of the shared-secret hash from SHA256.
 * Any other request gets a 401 response, which stops the action. WebApiStandaloneHost builds the
 * header value this filter compares.
 */
using evdaro.Competition;
using System;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace evdaro.Application.Web
{
    public class BasicAuthenticationAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (actionContext.Request.Headers.Authorization != null)
            {
                // Only the parameter is compared; the scheme is not checked, and a missing
                // parameter or non-Base64 text makes FromBase64String throw instead of producing a
                // 401.
                byte[] data = System.Convert.FromBase64String(actionContext.Request.Headers.Authorization.Parameter);
                var tokenValue = System.Text.Encoding.UTF8.GetString(data);
                var secretHash = SHA256.GetDefaultSecretHashString();
                if (tokenValue == secretHash)
                {
                    // On a match the request runs under a fixed identity with authentication type
                    // Basic and no roles.
                    HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("evdaro.Application.Web", "Basic"), new string[] { });
                    base.OnActionExecuting(actionContext);
                }
                else
                {
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                }
            }
            else
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
            }
        }
    }
}

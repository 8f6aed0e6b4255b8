// Stand-in for the NuGet packages Microsoft.Owin, Microsoft.Owin.Security, Microsoft.Owin.Host.SystemWeb,
// Microsoft.Owin.Security.Cookies and Microsoft.AspNet.Identity (not served here). There is no OWIN
// pipeline and no Google sign-in (no network): a challenge just redirects to properties.RedirectUri.
using System.Web;
using Microsoft.Owin;
using Microsoft.Owin.Security;

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        public string RedirectUri { get; set; }
    }

    public interface IAuthenticationManager
    {
        void Challenge(AuthenticationProperties properties, params string[] authenticationTypes);
    }
}

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }
    }

    internal class OwinContextStandIn : IOwinContext, IAuthenticationManager
    {
        readonly HttpContextBase http;
        public OwinContextStandIn(HttpContextBase http) { this.http = http; }

        public IAuthenticationManager Authentication => this;

        public void Challenge(AuthenticationProperties properties, params string[] authenticationTypes)
        {
            string target = properties?.RedirectUri;
            http.Response.Redirect(string.IsNullOrEmpty(target) ? http.Request.RawUrl : target, false);
        }
    }
}

namespace Microsoft.Owin.Security.Cookies { }

namespace Microsoft.AspNet.Identity { }

namespace System.Web
{
    public static class HttpContextBaseExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContextBase context) => new OwinContextStandIn(context);
    }
}

// Stand-in for the NuGet package Facebook (Facebook C# SDK), not served here; Facebook is a sign-in
// service and no network is reachable. The login URL goes straight back to redirect_uri with a code;
// the code names the user (code "alice@example.com" signs in alice@example.com), so nothing is canned:
// /Home/Facebook?login_hint=alice@example.com, or /Home/FacebookCallback?code=alice@example.com.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Web;

namespace Facebook
{
    public class FacebookClient
    {
        const string TokenPrefix = "stub-token.";

        public string AccessToken { get; set; }

        /// <summary>Goes straight back to parameters.redirect_uri with ?code=the person signing in.</summary>
        public Uri GetLoginUrl(object parameters)
        {
            var p = ToDictionary(parameters);
            string redirect = p.TryGetValue("redirect_uri", out var r) ? r : "/";
            // The person signing in: login_hint (parameter or query string of the current request), else a new user.
            string code = p.TryGetValue("login_hint", out var hint) && hint != "" ? hint : HttpContext.Current?.Request.QueryString["login_hint"];
            if (string.IsNullOrEmpty(code)) code = "user-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var query = "code=" + Uri.EscapeDataString(code);
            if (p.TryGetValue("state", out var state)) query += "&state=" + Uri.EscapeDataString(state);
            return new Uri(redirect + (redirect.Contains("?") ? "&" : "?") + query);
        }

        /// <summary>"oauth/access_token" with a code gives { access_token, token_type, expires_in }.</summary>
        public object Post(string path, object parameters)
        {
            var p = ToDictionary(parameters);
            dynamic result = new ExpandoObject();
            if (path.TrimStart('/').StartsWith("oauth/access_token"))
            {
                p.TryGetValue("code", out var code);
                result.access_token = TokenPrefix + Uri.EscapeDataString(code ?? "");
                result.token_type = "bearer";
                result.expires_in = 5183944;
            }
            return result;
        }

        /// <summary>"me?..." gives the user the access token was made for.</summary>
        public object Get(string path)
        {
            string token = AccessToken ?? "";
            string code = Uri.UnescapeDataString(token.StartsWith(TokenPrefix) ? token.Substring(TokenPrefix.Length) : token);
            string email = code.Contains("@") ? code : code + "@facebook.invalid";
            string[] names = email.Split('@')[0].Split(new[] { '.', '_' }, 2);

            dynamic me = new ExpandoObject();
            me.id = ((uint)StableHash(email)).ToString();
            me.email = email;
            me.first_name = Capitalize(names[0]);
            me.last_name = names.Length > 1 ? Capitalize(names[1]) : "";
            me.name = (me.first_name + " " + me.last_name).Trim();
            dynamic data = new ExpandoObject();
            data.url = "https://graph.facebook.invalid/" + me.id + "/picture";
            dynamic picture = new ExpandoObject();
            picture.data = data;
            me.picture = picture;
            return me;
        }

        static Dictionary<string, string> ToDictionary(object parameters)
        {
            var d = new Dictionary<string, string>();
            if (parameters != null)
                foreach (var prop in parameters.GetType().GetProperties())
                    d[prop.Name] = Convert.ToString(prop.GetValue(parameters, null));
            return d;
        }

        static string Capitalize(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

        static int StableHash(string s)
        {
            unchecked { int h = 17; foreach (char c in s) h = h * 31 + c; return h; }
        }
    }
}

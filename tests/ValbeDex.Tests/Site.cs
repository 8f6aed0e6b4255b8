/*
 * Starts the site through start.sh on two free loopback ports, with its database and mail folder
 * in a fresh temporary directory, and stops it again on dispose; xUnit shares one such fixture
 * across the "Site" collection. Tests talk to it through Browser, which wraps one HttpClient with
 * its own cookie jar and no redirect following, and turns each response into a Page of status,
 * body and Location. Sql and MailsTo let tests inspect what the site stored and sent. Every
 * external command goes through Run, which returns standard output followed by standard error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests
{
    /// <summary>The site as start.sh serves it, on free loopback ports, with a fresh database and mail folder.</summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// Static, so the walk up to the folder holding start.sh runs once per test process, not
        /// once per fixture.
        /// </summary>
        public static readonly string Root = FindRoot();
        public readonly string SitePath = Path.Combine(Root, "src", "ValbeDex");
        public readonly string Url;
        public readonly string Database;
        public readonly string MailFolder;
        readonly string runDir;
        readonly Dictionary<string, string> environment;

        public SiteFixture()
        {
            // A GUID-named directory gives each fixture instance its own database and mail folder.
            runDir = Path.Combine(Path.GetTempPath(), "valbedex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(runDir);
            Database = Path.Combine(runDir, "test.db");
            MailFolder = Path.Combine(runDir, "mails");
            // PORT is the one tests reach through Url; FCGI_PORT is only passed on to start.sh.
            int port = FreePort(), fcgiPort = FreePort();
            Url = "http://127.0.0.1:" + port;
            environment = new Dictionary<string, string>
            {
                ["PORT"] = port.ToString(), ["FCGI_PORT"] = fcgiPort.ToString(), ["NO_BUILD"] = "1",
                ["RUN_DIR"] = runDir, ["VALBEDEX_DB"] = Database, ["VALBEDEX_MAILS"] = MailFolder,
            };
            // Success is judged only by the database file existing afterwards; the script's output
            // goes into the exception to show why it failed.
            string output = Run("bash", Path.Combine(Root, "start.sh") + " start", environment);
            if (!File.Exists(Database))
                throw new Exception("the site did not start: " + output);
        }

        public void Dispose()
        {
            // Stop gets the same environment as start, so the script sees the same RUN_DIR and
            // ports.
            Run("bash", Path.Combine(Root, "start.sh") + " stop", environment);
        }

        /// <summary>
        /// Each call makes a new Browser with an empty cookie jar, so every browser is a separate
        /// session.
        /// </summary>
        public Browser Browser() => new Browser(Url);

        /// <summary>Runs SQL on the site's database; rows are lines, columns are separated by '|'.</summary>
        public string Sql(string sql) => Run("sqlite3", "\"" + Database + "\" \"" + sql.Replace("\"", "\\\"") + "\"", null).Trim();

        /// <summary>The mails written so far to this address (the .eml texts).</summary>
        public List<string> MailsTo(string address) =>
            Directory.Exists(MailFolder)
                ? Directory.GetFiles(MailFolder, "*.eml").Select(File.ReadAllText)
                    .Where(m => Regex.IsMatch(m, "^To: .*" + Regex.Escape(address), RegexOptions.Multiline | RegexOptions.IgnoreCase)).ToList()
                : new List<string>();

        static string Run(string file, string arguments, Dictionary<string, string> env)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // With null, the child inherits this process's environment unchanged; otherwise these
            // entries overwrite or add to it.
            if (env != null)
                foreach (var pair in env)
                    info.EnvironmentVariables[pair.Key] = pair.Value;
            using (var process = Process.Start(info))
            {
                // Standard error is drained in the background while standard output is read, so
                // neither pipe can fill and stall the child.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped before returning so
            // the site can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    /// <summary>
    /// Test classes marked [Collection("Site")] share one SiteFixture, created before the first of
    /// them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    public class Page
    {
        public int Status;
        public string Body;
        /// <summary>
        /// Null when the response has no Location header.
        /// </summary>
        public string Location;
    }

    /// <summary>A user's browser: keeps its cookies (the session), does not follow redirects.</summary>
    public class Browser
    {
        readonly HttpClient client;

        public Browser(string url)
        {
            // With redirects off, tests see the 3xx status and its Location instead of the target
            // page.
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false };
            client = new HttpClient(handler) { BaseAddress = new Uri(url), Timeout = TimeSpan.FromMinutes(3) };
        }

        public Page Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, path));

        public Page Post(string path, params (string name, string value)[] fields) =>
            Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = Form(fields) });

        /// <summary>A post as the pages' scripts make it (X-Requested-With: XMLHttpRequest).</summary>
        public Page Ajax(string path, params (string name, string value)[] fields)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = Form(fields) };
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            // Sets the Referer header to the site's root URL, alongside the XMLHttpRequest marker.
            request.Headers.Referrer = client.BaseAddress;
            return Send(request);
        }

        public Page Upload(string path, string fieldName, string fileName, byte[] content, params (string name, string value)[] fields)
        {
            var form = new MultipartFormDataContent();
            foreach (var field in fields)
                form.Add(new StringContent(field.value), field.name);
            // The file part is added after the plain fields.
            form.Add(new ByteArrayContent(content), fieldName, fileName);
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = form });
        }

        /// <summary>Signs up through the join form of the home page; the answer is the new profile id (or "Exist").</summary>
        public Page Join(string email, string username, string password, bool isSeller) =>
            Ajax("/Home/JoinAllano", ("email", email), ("username", username), ("password", password), ("isSeller", isSeller ? "true" : "false"),
                ("isFacebook", "false"), ("isGoogle", "false"), ("AppID", ""));

        /// <summary>Signs in through the sign-in form of the home page; the answer is the profile id.</summary>
        public Page ClientLogin(string email, string password) =>
            Ajax("/Home/ClientLogin", ("email", email), ("password", password), ("isFacebook", "false"), ("isGoogle", "false"), ("AppID", ""));

        /// <summary>Signs in as the seeded administrator through the form of /AdminLogin.</summary>
        public Page SignInAdmin(string userName = "admin", string password = "Admin@123")
        {
            // The regex expects the name attribute before value in the hidden input; with no match
            // the token is an empty string.
            string token = Regex.Match(Get("/AdminLogin").Body, "name=\"__RequestVerificationToken\"[^>]*value=\"([^\"]+)\"").Groups[1].Value;
            return Ajax("/AdminLogin", ("__RequestVerificationToken", token), ("UserName", userName), ("Password", password));
        }

        static FormUrlEncodedContent Form((string name, string value)[] fields) =>
            new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value ?? "")));

        Page Send(HttpRequestMessage request)
        {
            // Blocks on the task; the body is read before the response is disposed, and Location
            // is kept as the server sent it, relative or absolute.
            using (var response = client.SendAsync(request).Result)
                return new Page
                {
                    Status = (int)response.StatusCode,
                    Body = response.Content.ReadAsStringAsync().Result,
                    Location = response.Headers.Location?.ToString(),
                };
        }
    }
}

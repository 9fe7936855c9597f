/*
 * Brings the example site up and down around the test run and gives the tests two ways to visit
 * it. ExampleSite runs scripts/start.sh with the port when xunit creates the "Site" collection
 * fixture, and runs it again with stop when the fixture is disposed. Every class marked
 * [Collection("Site")] shares that one instance. Visitor talks plain HTTP to the page and keeps
 * the last URL and HTML, so that PostBack can send back the page's hidden fields. Browser drives a
 * headless Chromium over its DevTools websocket when a test needs the page's scripts to run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LanraVexGallery.Tests
{
    /// <summary>
    /// Starts the example site (scripts/start.sh: PostgreSQL with the example data, the FastCGI server and nginx) once for the tests.
    /// </summary>
    public class ExampleSite : IDisposable
    {
        /// <summary>
        /// Port that start.sh is told to serve on; Visitor.PageUrl builds every request URL from
        /// it, so changing it here moves both.
        /// </summary>
        public const int Port = 18080;
        /// <summary>
        /// Resolved in the static initializer, before any constructor runs, so Run has its
        /// WorkingDirectory even for the first start.
        /// </summary>
        public static readonly string Root = FindRoot();

        public ExampleSite()
        {
            // Blocks until start.sh exits; a non-zero exit throws from the constructor, and xunit
            // then fails every test of the collection.
            Run("bash", "scripts/start.sh " + Port);
        }

        public void Dispose()
        {
            // Passes stop ahead of the port, so the same script tears down what the constructor
            // started.
            Run("bash", "scripts/start.sh stop " + Port);
        }

        /// <summary>
        /// Walks up from the test binaries' folder to the first ancestor that holds
        /// scripts/start.sh and returns it as the root. If none has it, Parent becomes null at the
        /// top of the drive and the loop throws a NullReferenceException.
        /// </summary>
        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "scripts", "start.sh"))) dir = dir.Parent;
            return dir.FullName;
        }

        private static void Run(string file, string arguments)
        {
            // UseShellExecute must be false for EnvironmentVariables to apply; the child gets this
            // process's environment plus SKIP_BUILD.
            var start = new ProcessStartInfo(file, arguments) { WorkingDirectory = Root, UseShellExecute = false };
            start.EnvironmentVariables["SKIP_BUILD"] = "1";
            using (var process = Process.Start(start))
            {
                // Waits without a timeout, then turns a non-zero code into an exception naming the
                // command, e.g. "bash scripts/start.sh 18080 exited with 1".
                process.WaitForExit();
                if (process.ExitCode != 0) throw new Exception(file + " " + arguments + " exited with " + process.ExitCode);
            }
        }
    }

    /// <summary>
    /// Through ICollectionFixture, the classes in this collection share one ExampleSite, and xunit
    /// runs them one after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<ExampleSite> { }

    /// <summary>
    /// A visitor of the example page: GETs a tab, posts back with the form's own fields, signed in by the "user" cookie.
    /// </summary>
    public class Visitor
    {
        /// <summary>
        /// Redirects are not followed, so a test can read a 302 and its Location. Cookies are not
        /// stored, so the only cookie sent is the user header that Send adds.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });
        /// <summary>
        /// Null for an anonymous visitor; otherwise sent on every request as the user cookie.
        /// </summary>
        private readonly string user;
        /// <summary>
        /// Url, Html and Response hold the last exchange. PostBack posts to Url and reads its
        /// fields from Html, so Get must come first.
        /// </summary>
        public string Url { get; private set; }
        public string Html { get; private set; }
        public HttpResponseMessage Response { get; private set; }

        public Visitor(string user = null, string accept = null)
        {
            this.user = user;
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (X11; Linux x86_64)");
            if (accept != null) client.DefaultRequestHeaders.Add("Accept", accept);
        }

        public static string PageUrl(string query)
        {
            return "http://127.0.0.1:" + ExampleSite.Port + "/Default.aspx?" + query;
        }

        public Visitor Get(string query)
        {
            // Remembered, query included, so later postbacks go to the same address.
            Url = PageUrl(query);
            return Send(new HttpRequestMessage(HttpMethod.Get, Url));
        }

        /// <summary>
        /// Imitates an ASP.NET postback. Every hidden input of the last page is sent back, with
        /// __EVENTTARGET set to the control's UniqueID and __EVENTARGUMENT set to its argument,
        /// e.g. "Page$2" for a grid pager.
        /// </summary>
        public Visitor PostBack(string target, string argument = "")
        {
            var fields = new Dictionary<string, string>();
            // Only hidden inputs are collected, and the pattern needs type="hidden" in double
            // quotes. An input whose name or value is missing yields an empty string, and a later
            // input with the same name overwrites an earlier one.
            foreach (Match input in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                string name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                // Values are HTML-decoded here because the markup escapes them;
                // FormUrlEncodedContent encodes them again for the body.
                fields[name] = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            // Set after the loop so they override any hidden __EVENTTARGET or __EVENTARGUMENT
            // fields the page itself rendered.
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = argument;
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(fields) });
        }

        private Visitor Send(HttpRequestMessage request)
        {
            // Added per request as a raw header because the handler has UseCookies turned off.
            if (user != null) request.Headers.Add("Cookie", "user=" + user);
            // Blocks on the async calls and keeps the response whatever its status, so callers can
            // check redirects and error pages.
            Response = client.SendAsync(request).Result;
            Html = Response.Content.ReadAsStringAsync().Result;
            return this;
        }

        /// <summary>Texts of the elements of a CSS class, e.g. the media titles of the grid.</summary>
        public string[] Texts(string cssClass)
        {
            // Captures the text after the opening tag up to the first '<'. Only elements whose
            // class attribute is exactly cssClass in double quotes match, e.g. <span
            // class="ng-media-title">Red</span> gives "Red". cssClass goes into the pattern
            // unescaped.
            return Regex.Matches(Html, "class=\"" + cssClass + "\"[^>]*>([^<]*)<").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }

        public string[] Hrefs(string cssClass)
        {
            // Needs href to follow the class attribute after exactly one space; anchors written
            // another way are not found, and the result is then empty.
            return Regex.Matches(Html, "class=\"" + cssClass + "\" href=\"([^\"]*)\"").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }
    }

    /// <summary>
    /// Headless Chromium driven through its DevTools protocol: opens a page and runs a script in it, as a visitor clicking.
    /// </summary>
    public static class Browser
    {
        /// <summary>
        /// Starts Chromium with a fresh profile folder and remote debugging on port 18090, then
        /// looks up the page's websocket URL. It evaluates the script in that page and returns the
        /// value the script produces.
        /// </summary>
        public static string Run(string url, string script)
        {
            string profile = Path.Combine(Path.GetTempPath(), "lvg-chromium-" + Guid.NewGuid());
            var start = new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                "--disable-component-update --disable-sync --remote-debugging-port=18090 --user-data-dir=" + profile + " \"" + url + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var chromium = Process.Start(start))
            {
                try
                {
                    string socketUrl = null;
                    // Up to 100 tries, 200 ms apart, so roughly 20 seconds. A WebException while
                    // Chromium is not yet listening just retries; if no page target appears,
                    // socketUrl stays null and new Uri throws below.
                    for (int i = 0; i < 100 && socketUrl == null; i++, Thread.Sleep(200))
                    {
                        try
                        {
                            socketUrl = JArray.Parse(new WebClient().DownloadString("http://127.0.0.1:18090/json/list"))
                                .Where(t => (string)t["type"] == "page").Select(t => (string)t["webSocketDebuggerUrl"]).FirstOrDefault();
                        }
                        catch (WebException) { }
                    }
                    using (var socket = new ClientWebSocket())
                    {
                        socket.ConnectAsync(new Uri(socketUrl), CancellationToken.None).Wait();
                        // The script runs only once the document is complete and
                        // window.LanraVexLightbox exists, and then after 300 ms more. Its return
                        // value, or the promise it returns, resolves the outer promise.
                        string wrapped = "new Promise(function (done) { (function ready() { if (document.readyState === 'complete' && window.LanraVexLightbox) setTimeout(function () { " +
                            "Promise.resolve((function () { " + script + " })()).then(done); }, 300); else setTimeout(ready, 100); })(); })";
                        // awaitPromise makes the answer wait for that promise, and returnByValue
                        // puts the plain value in result.result.value. Id 1 picks the answer out
                        // from the other DevTools messages.
                        var command = new JObject { ["id"] = 1, ["method"] = "Runtime.evaluate", ["params"] = new JObject { ["expression"] = wrapped, ["awaitPromise"] = true, ["returnByValue"] = true } };
                        Action evaluate = () => socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(command.ToString())), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                        evaluate();
                        // Reads whole messages until the answer with id 1 arrives; any other
                        // message is parsed and dropped.
                        while (true)
                        {
                            var message = new StringBuilder();
                            // A message may span several frames, so chunks are appended until
                            // EndOfMessage.
                            var buffer = new byte[65536];
                            WebSocketReceiveResult received;
                            do
                            {
                                received = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                                message.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
                            } while (!received.EndOfMessage);
                            JObject answer = JObject.Parse(message.ToString());
                            // It ran in the blank page before the navigation to the url: run it again in the page.
                            if ((int?)answer["id"] == 1 && (string)answer["error"]?["message"] == "Execution context was destroyed.") evaluate();
                            else if ((int?)answer["id"] == 1) return (string)answer["result"]["result"]["value"];
                        }
                    }
                }
                finally
                {
                    // Runs even when the script fails, so no Chromium keeps port 18090. An
                    // IOException while deleting the profile is ignored.
                    chromium.Kill();
                    chromium.WaitForExit();
                    try { Directory.Delete(profile, true); } catch (IOException) { }
                }
            }
        }
    }
}

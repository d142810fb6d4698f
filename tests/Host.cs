/*
 * Sends HTTP requests to the test site and keeps the status, Location header and body of the last
 * response. One Host reuses its cookies across calls, so the ASP.NET session carries from one
 * request to the next.
 */
using System;
using System.IO;
using System.Net;

namespace EvolutionLibrary.Tests
{
    /// <summary>Requests to the tests' pages (tests/site) served by Mono's ASP.NET host (tests/run.sh).</summary>
    class Host
    {
        public const string Site = "http://127.0.0.1:8180/";
        /// <summary>
        /// Points at the .run/tests folder four levels up from the test binaries; HostTests reads
        /// webagent.log from there.
        /// </summary>
        public static readonly string State = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.run/tests"));
        readonly CookieContainer cookies = new CookieContainer();

        public int Status;
        public string Location, Body;

        public Host Get(string pathAndQuery, string form = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Site + pathAndQuery);
            // Redirects are not followed, so tests can read the 302 status and its Location.
            request.AllowAutoRedirect = false;
            request.CookieContainer = cookies;
            request.Timeout = 120000;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (var writer = new StreamWriter(request.GetRequestStream()))
                    writer.Write(form);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Status = (int)response.StatusCode;
                Location = response.Headers["Location"];
                Body = reader.ReadToEnd();
            }
            // Returns itself so that a Get can be chained straight into Location or Body.
            return this;
        }
    }
}

// Stand-in for the maker's ZALTEVAN.Comun.Net library (not available here): the response of the
// WebAgent API, a query string builder and a small REST client that makes real HTTP GET requests.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace ZALTEVAN.Comun.Net
{
    /// <summary>Generic answer of the WebAgent API, as JavaScriptSerializer fills it.</summary>
    public class GenericResponse
    {
        public bool result { get; set; }
        public int eCodigoCausa { get; set; }
        public string sTextoCausa { get; set; }
    }

    public class QueryStringBuilder
    {
        private readonly NameValueCollection values = new NameValueCollection();

        public QueryStringBuilder addOrUpdate(string name, string value)
        {
            values[name] = value;
            return this;
        }

        public override string ToString()
        {
            return string.Join("&", values.AllKeys.Select(k => HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(values[k])));
        }
    }

    public class RestClient
    {
        private readonly UriBuilder uri;

        public RestClient()
        {
            uri = new UriBuilder();
        }

        public RestClient(string baseUrl)
        {
            uri = new UriBuilder(baseUrl);
        }

        public RestClient Host(string host)
        {
            uri.Host = host;
            return this;
        }

        public RestClient Scheme(string scheme)
        {
            uri.Scheme = scheme;
            return this;
        }

        public RestClient BasePath(string basePath)
        {
            uri.Path = basePath;
            return this;
        }

        public Uri GetUri()
        {
            return uri.Uri;
        }

        /// <summary>GET base/action?query and return the body; a failed request throws.</summary>
        public string MakeRequest(string action, QueryStringBuilder query, string extra = null)
        {
            var request = new UriBuilder(uri.Uri) { Query = query == null ? "" : query.ToString() };
            request.Path = request.Path.TrimEnd('/') + "/" + action;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(request.Uri);
            }
        }
    }
}

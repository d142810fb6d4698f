using System;
using System.Configuration;
using System.Data.Odbc;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EvolutionLibrary.Tests
{
    /// <summary>A request with a query string and an InProc session, as a script page has it.</summary>
    static class Web
    {
        public const string Contact = "IdSujeto=1&IdCampanya=10&IdAgente=7&IdSesionAgente=70&IdTrans=500&SentidoContacto=1&Localizador=600111222&Dnis=900100100&IdCallingDevice=600111222";

        static Web()
        {
            // Outside a host, Mono's System.Web replaces the settings reader with one that maps the
            // request's path to a web site; the test's own config file (Web.config's twin) is kept.
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object testConfig = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            field.SetValue(null, testConfig);
        }

        public static HttpContext Request(string query = "")
        {
            var context = new HttpContext(new SimpleWorkerRequest("/app", AppDomain.CurrentDomain.BaseDirectory, "Default.aspx", query, new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            return HttpContext.Current = context;
        }

        /// <summary>A request that starts the contact, as a script page's Page_Load does.</summary>
        public static void Init(string query = Contact)
        {
            Request(query);
            Zaltevan.Evolution.EvolutionLibrary.Gestion.Init(HttpContext.Current.Request.QueryString);
        }

        public static object Scalar(string sql)
        {
            using (var connection = new OdbcConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            using (var command = new OdbcCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}

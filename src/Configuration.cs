/*
 * Exposes web.config connection strings and appSettings as static read-only properties that reread
 * ConfigurationManager on every access and keep no state of their own. The numeric getters share
 * one pattern: a missing or empty key is turned into a thrown exception, so the same catch block
 * that handles unparseable or out-of-range text also supplies the default. The string getters
 * return a fallback directly instead. Only the log path default depends on the current HTTP
 * request.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Collections.Generic;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// this is the class that actually handles the reading from the web.config file
    /// and other appropriate places for configuration information.  Almost all static
    /// members that would be needed anywhere in theapp should be placed here.
    /// N.B.  if adding new parameters into web.config, also be sure to add them in this
    /// class
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Looks up the "ConnectionString" entry twice. When it is absent the result is an empty
        /// string rather than null; otherwise ToString on the settings entry yields its connection
        /// string text.
        /// </summary>
        public static string EvolutionDbConnectionString {
            get {
                return
                    ConfigurationManager.ConnectionStrings["ConnectionString"] == null
                        ? ""
                        : ConfigurationManager.ConnectionStrings["ConnectionString"].ToString();
            }
        }

        /// <summary>
        /// Same pattern as the main connection string, for the "EvolutionDbDoc" entry, so callers
        /// see "" when it is not configured.
        /// </summary>
        public static string EvolutionDbDocConnectionString {
            get {
                return ConfigurationManager.ConnectionStrings["EvolutionDbDoc"] == null
                           ? ""
                           : ConfigurationManager.ConnectionStrings["EvolutionDbDoc"].ToString();
            }
        }

        public static string TracesLogsPath {
            get {
                string s = "";

                // A configured LogsPath is returned verbatim, without being checked for existence
                // or made absolute.
                if (ConfigurationManager.AppSettings["LogsPath"] != string.Empty && ConfigurationManager.AppSettings["LogsPath"] != null)//si se ha puesto, usamos lo que hay
                {
                    s = ConfigurationManager.AppSettings["LogsPath"];
                }
                else//si no, usamos el valor por defecto
                {
                    // The fallback maps the application root to a physical folder and appends
                    // App_Data\Logs, so it needs HttpContext.Current with a live request. For a
                    // site rooted at C:\Sites\Evo this gives C:\Sites\Evo\App_Data\Logs.
                    s = Path.Combine(HttpContext.Current.Request.MapPath(HttpContext.Current.Request.ApplicationPath), @"App_Data\Logs");
                }

                return s;
            }
        }

        public static int TracesLogBytes {
            get {
                try {
                    // Missing or empty keys are thrown here only to reach the catch below. That
                    // catch also handles text Convert.ToInt32 cannot parse or that overflows an
                    // int, so "abc", "99999999999" and "" all yield 10000000.
                    if (ConfigurationManager.AppSettings["LogBytes"] == string.Empty || ConfigurationManager.AppSettings["LogBytes"] == null) {
                        throw new Exception();
                    }
                    return Convert.ToInt32(ConfigurationManager.AppSettings["LogBytes"]);
                }
                catch {
                    return 10000000;
                }
            }
        }

        /// <summary>
        /// Same fallback scheme as TracesLogBytes, with a default of 10. No lower bound is
        /// enforced, so 0 or a negative number passes through.
        /// </summary>
        public static int TracesMaxLogNum {
            get {
                try {
                    if (ConfigurationManager.AppSettings["MaxLogNum"] == string.Empty || ConfigurationManager.AppSettings["MaxLogNum"] == null) {
                        throw new Exception();
                    }
                    return Convert.ToInt32(ConfigurationManager.AppSettings["MaxLogNum"]);
                }
                catch {
                    return 10;
                }
            }
        }

        /// <summary>
        /// Returned as an int rather than a bool, so any parseable value reaches the caller, not
        /// only 0 or 1. The default is 1.
        /// </summary>
        public static int TracesWriteToFile {
            get {
                try {
                    if (ConfigurationManager.AppSettings["WriteToFile"] == string.Empty || ConfigurationManager.AppSettings["WriteToFile"] == null) {
                        throw new Exception();
                    }
                    return Convert.ToInt32(ConfigurationManager.AppSettings["WriteToFile"]);
                }
                catch {
                    return 1;
                }
            }
        }

        public static string TracesFileName {
            get {
                // Unlike the numeric settings, whitespace-only values are also treated as unset
                // here and give "EvoScript.log".
                if (string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LogsFileName"])) {
                    return "EvoScript.log";
                }
                return ConfigurationManager.AppSettings["LogsFileName"];
            }
        }

        /// <summary>
        /// Default level is 4 when the key is missing, empty or not an integer; any parseable
        /// integer is returned unchecked.
        /// </summary>
        public static int TracesTraceLevel {
            get {
                try {
                    if (ConfigurationManager.AppSettings["TraceLevel"] == string.Empty || ConfigurationManager.AppSettings["TraceLevel"] == null) {
                        throw new Exception();
                    }
                    return Convert.ToInt32(ConfigurationManager.AppSettings["TraceLevel"]);
                }
                catch {
                    return 4;
                }
            }
        }

        public static bool ShowLogMilliseconds {
            get {
                try {
                    if (ConfigurationManager.AppSettings["ShowLogMilliseconds"] == string.Empty || ConfigurationManager.AppSettings["ShowLogMilliseconds"] == null) {
                        throw new Exception();
                    }
                    // Only the exact integer 1 means true, so "0" or "2" gives false. Unparseable
                    // text such as "yes" falls into the catch and gives true.
                    return Convert.ToInt32(ConfigurationManager.AppSettings["ShowLogMilliseconds"]) == 1;
                }
                catch {
                    return true;
                }
            }
        }

        public static int TracesBufferSize {
            get {
                try {
                    if (ConfigurationManager.AppSettings["LogBufferSize"] == string.Empty || ConfigurationManager.AppSettings["LogBufferSize"] == null) {
                        throw new Exception();
                    }
                    int n = Convert.ToInt32(ConfigurationManager.AppSettings["LogBufferSize"]);
                    // Negative sizes are rejected by reusing the catch, so "-5" yields 60000. Zero
                    // is accepted and returned as is.
                    if (n < 0) {
                        throw new Exception();
                    }
                    return n;
                }
                catch {
                    return 60000;
                } 
            }
        }

        /// <summary>
        /// Same rule as ShowLogMilliseconds: 1 is true and any other integer is false. An absent,
        /// empty or unparseable value defaults to true.
        /// </summary>
        public static bool TracesAsync {
            get {
                try {
                    if (ConfigurationManager.AppSettings["LogAsync"] == string.Empty || ConfigurationManager.AppSettings["LogAsync"] == null) {
                        throw new Exception();
                    }
                    return Convert.ToInt32(ConfigurationManager.AppSettings["LogAsync"]) == 1;
                }
                catch {
                    return true;
                }
            }
        }

        /// <summary>
        ///  scriptserver url taken from web.config to let us run scripts that are located outside of the the standard www directory
        /// </summary>
        public static string ScriptServerSysUrl => ConfigurationManager.AppSettings["ScriptServerUrl"] + "/Sys/";

        public static string EvolutionServer
        {
            get
            {
                try
                {
                    // Only null or empty fall back to "localhost". A whitespace value is returned
                    // unchanged because no parsing happens here, so the catch is reached only
                    // through this throw.
                    if (ConfigurationManager.AppSettings["EvolutionServer"] == string.Empty || ConfigurationManager.AppSettings["EvolutionServer"] == null)
                    {
                        throw new KeyNotFoundException();
                    }
                    return ConfigurationManager.AppSettings["EvolutionServer"];
                }
                catch { return "localhost"; }
            }
        }

        /// <summary>
        /// Default port 3777 applies to absent, empty or non-integer text. The value is not
        /// range-checked against valid port numbers.
        /// </summary>
        public static int EvolutionServerMiscPort
        {
            get
            {
                try
                {
                    if (ConfigurationManager.AppSettings["EvolutionServerMiscPort"] == string.Empty || ConfigurationManager.AppSettings["EvolutionServerMiscPort"] == null)
                    {
                        throw new KeyNotFoundException();
                    }
                    return Convert.ToInt32(ConfigurationManager.AppSettings["EvolutionServerMiscPort"]);
                }
                catch { return 3777; }
            }
        }

        /// <summary>
        /// Nombre de la clase que se ha de pasar al servidor de Evolution
        /// para que los datos del terminal se traten en la zona indicada
        /// </summary>
        public static string ZoneNameClass => ConfigurationManager.AppSettings["ZoneNameClass"] == null
                    ? ""
                    : ConfigurationManager.AppSettings["ZoneNameClass"];

        /// <summary>
        /// Defaults to 180 on the same conditions as the other integer settings.
        /// </summary>
        public static int EvolutionServerMiscDelayToCloseSocket
        {
            get
            {
                try
                {
                    if (ConfigurationManager.AppSettings["EvolutionServerMiscDelayToCloseSocket"] == string.Empty || ConfigurationManager.AppSettings["EvolutionServerMiscDelayToCloseSocket"] == null)
                    {
                        throw new KeyNotFoundException();
                    }
                    return Convert.ToInt32(ConfigurationManager.AppSettings["EvolutionServerMiscDelayToCloseSocket"]);
                }
                catch { return 180; }
            }
        }
    }
}

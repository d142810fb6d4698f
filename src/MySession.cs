using System;
using System.Web;
using System.Web.SessionState;
namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Clase privada para acceso a las variables de sesión del proyecto.
    /// Si se modifica el nombre de alguna variable es necesario tenerlo en cuenta en el método Clear().
    /// </summary>
    static class MySession
    {
        /// <summary>
        /// Every member reads HttpContext.Current.Session, so none of them works outside a request
        /// that has session state.
        /// </summary>
        internal static HttpSessionState Session
        {
            get
            {
                return HttpContext.Current.Session;
            }
        }
        /// <summary>
        /// Objeto de sesión Cliente
        /// </summary>
        internal static Models.Cliente Cliente
        {
            get
            {
                // A missing key gives null. The cast throws if another type was stored under the
                // key, and this holds for every getter here.
                return (Models.Cliente)HttpContext.Current.Session[ObjectNames.Cliente];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Cliente] = value;
            }
        }

        /// <summary>
        /// Objeto de sesión Customer
        /// </summary>
        internal static Models.Customer Customer
        {
            get
            {
                return (Models.Customer)HttpContext.Current.Session[ObjectNames.Customer];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Customer] = value;
            }
        }

        internal static Models.Agent Agent
        {
            get
            {
                return (Models.Agent)HttpContext.Current.Session[ObjectNames.Agent];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Agent] = value;
            }
        }

        /// <summary>
        /// Objeto de sesión Agente
        /// </summary>
        internal static Models.Agente Agente
        {
            get
            {
                return (Models.Agente)HttpContext.Current.Session[ObjectNames.Agente];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Agente] = value;
            }
        }

        /// <summary>
        /// Objeto de sesión Campanya
        /// </summary>
        internal static Models.Campanya Campanya
        {

            get
            {
                return (Models.Campanya)HttpContext.Current.Session[ObjectNames.Campanya];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Campanya] = value;
            }
        }

        /// <summary>
        /// Objeto de sesión Campaign
        /// </summary>
        internal static Models.Campaign Campaign
        {

            get
            {
                return (Models.Campaign)HttpContext.Current.Session[ObjectNames.Campaign];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Campaign] = value;
            }
        }

        /// <summary>
        /// Objeto de sesión Transaccion
        /// </summary>
        internal static Models.Transaccion Transaccion
        {
            get
            {
                return (Models.Transaccion)HttpContext.Current.Session[ObjectNames.Transaccion];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Transaccion] = value;
            }
        }

        /// <summary>
        /// Objeto de sesión Transaction
        /// </summary>
        internal static Models.Transaction Transaction
        {
            get
            {
                return (Models.Transaction)HttpContext.Current.Session[ObjectNames.Transaction];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.Transaction] = value;
            }
        }

        /// <summary>
        /// Objeto Comm, de comunicación con el CMT de IAGENT.
        /// Se puede invocar desde el Misc Service.
        /// </summary>
        internal static Comm.ZaltevanCommMiscWrapper EvoCommMisc
        {
            get
            {
                // The wrapper is stored under EvoCommMiscWrapper, and Clear stops and disposes
                // whatever is held there.
                return (Comm.ZaltevanCommMiscWrapper)HttpContext.Current.Session[ObjectNames.EvoCommMiscWrapper];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.EvoCommMiscWrapper] = value;
            }
        }

        internal static int SessionIdHash
        {
            get
            {
                int sessionHash;
                // On the first read no value is stored, and Convert.ToString of null gives an
                // empty string that does not parse. The hash of SessionID is then stored, and
                // later reads return that stored value.
                if (!int.TryParse(Convert.ToString(HttpContext.Current.Session[ObjectNames.SessionIdHash]), out sessionHash))
                {
                    sessionHash = HttpContext.Current.Session.SessionID.GetHashCode();
                    HttpContext.Current.Session[ObjectNames.SessionIdHash] = sessionHash;
                }
                return sessionHash;
            }
        }

        /// <summary>
        /// Object so store session AgentAppModel
        /// </summary>
        internal static AgentAppModel AgentApp
        {
            get
            {
                return (AgentAppModel)HttpContext.Current.Session[ObjectNames.AgentApp];
            }
            set
            {
                HttpContext.Current.Session[ObjectNames.AgentApp] = value;
            }
        }

        /// <summary>
        /// Borra los objetos relacionados con cliente, campanya y transaccion de la sesión actual.
        /// </summary>
        /// <remarks>!!! SI SE CAMBIAN LOS NOMBRES DE LAS VARIABLES ES NECESARIO CAMBIARLOS EN ESTE MÉTODO !!!</remarks>
        internal static void Clear()
        {
            // ----------------------
            // stop comunications
            // -------------------
            if (MySession.EvoCommMisc != null)
            {
                // The connection is stopped only when it was started, and always before Dispose.
                // Gestion.Init reaches Clear when the campaign, transaction, agent or agent
                // session changes.
                if (MySession.EvoCommMisc.IsConnectionStarted()) MySession.EvoCommMisc.Stop();

                // ---------------------
                // dispose evocomm, free resources
                // ----------------
                MySession.EvoCommMisc.Dispose();
            }

            
            if (Cliente != null)
            {
                Cliente = null;
            }
            if (Customer != null)
            {
                Customer = null;
            }
            if (Agente != null)
            {
                Agente = null;
            }
            if (Agent != null)
            {
                Agent = null;
            }
            if (Campanya != null)
            {
                Campanya = null;
            }
            if (Campaign != null)
            {
                Campaign = null;
            }
            if (Transaccion != null)
            {
                Transaccion = null;
            }
            if (Transaction != null)
            {
                Transaction = null;
            }

            if (AgentApp != null)
            {
                AgentApp = null;
            }

            // Removes every item, including keys not reset above such as SessionIdHash. Unlike
            // Abandon, this keeps the same session id.
            HttpContext.Current.Session.Clear();
        }

        /// <summary>
        /// Se trata de una clase que define los nombres de objetos 
        /// utilizados por este proyecto para guardar variables de sesión.
        /// </summary>
        public static class ObjectNames
        {
            /// <summary>
            /// These strings are the session keys. Renaming one leaves values already stored in
            /// live sessions under the old name, where neither the getters nor the per-key resets
            /// in Clear reach them.
            /// </summary>
            public const string Cliente = "SYS_CLIENTE";
            public const string Agente = "SYS_AGENTE";
            public const string Campanya = "SYS_CAMPANYA";
            public const string Transaccion = "SYS_TRANSACCION";
            public const string EvoCommMisc = "SYS_EVOCOMMMISC";
            public const string EvoCommMiscWrapper = "SYS_EVOCOMMMISCWRAPPER";
            public const string SessionIdHash = "SessionIdHash";
            public const string AgentApp = "SYS_AGENTAPP";
            public const string Customer = "SYS_CUSTOMER";
            public const string Agent = "SYS_AGENT";
            public const string Campaign = "SYS_CAMPAIGN";
            public const string Transaction = "SYS_TRANSACTION";
        }
    };
}

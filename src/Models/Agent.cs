/*
 * Reads one agent row from the vwAgente view through Dapper over ODBC, and falls back to a
 * placeholder agent when no row matches. Each internal constructor hands off to a Load overload.
 * The id-based overload queries the row, the dynamic overload unpacks it or uses defaults, and the
 * decimal-typed overload copies each column, turning DBNull into null. LastName reads the
 * LegacyLastName app setting on every get and set to choose which of two stored surnames it
 * exposes.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using System.Web.Configuration;
using Dapper;
using System.ComponentModel;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    public class Agent
    {
        #region Properties


        public long AgentId { get; set; }
        public string Name { get; set; }
        public string SecondName { get; set; }
        /// <summary>
        /// Backs SecondLastName, and LastName in legacy mode; Load fills it from the query's
        /// LastName column, which is Apellido2.
        /// </summary>
        private string lastName { get; set; }

        /// <summary>
        /// When LegacyLastName is true this reads and writes the lastName field. Otherwise it
        /// aliases SecondName, so assigning LastName overwrites SecondName. If the setting is
        /// missing or unparsable, bool.Parse throws, the exception is caught and legacy stays
        /// false.
        /// </summary>
        public string LastName
        {
            get
            {
                bool legacy = false;
                try
                {
                    legacy = bool.Parse(WebConfigurationManager.AppSettings["LegacyLastName"]);
                }
                catch (Exception e)
                {
                }
                return legacy ? lastName : SecondName;
            }
            set
            {
                bool legacy = false;
                try
                {
                    legacy = bool.Parse(WebConfigurationManager.AppSettings["LegacyLastName"]);
                }
                catch (Exception e)
                {
                }

                if (legacy)
                {
                    lastName = value;
                }
                else
                {
                    SecondName = value;
                }
            }
        }

        /// <summary>
        /// Maps to the lastName field whatever the legacy setting is, so in legacy mode it returns
        /// the same value as LastName.
        /// </summary>
        public string SecondLastName
        {
            get { return lastName; }
            set { lastName = value; }
        }//2nd LastName (like in spanish societies)
        public string PersonalId { get; set; }
        public string Login { get; set; }
        public int Type { get; set; }
        public string LoginAcd { get; set; }
        public AgentSession Session { get; set; }
        public string Email { get; set; }
        public string Credentials { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Starts as the placeholder agent: ids and type are -1 and the text fields are "?".
        /// </summary>
        internal Agent()
        {
            LoadDefaultAgent();
        }

        internal Agent(long agentId, long idAgentSession)
        {
            Load(agentId, idAgentSession);
        }
        #endregion

        #region LoadData

        /// <summary>
        /// Opens a connection for each call and disposes it on exit; any failure is logged through
        /// Traces.Error and then rethrown with its original stack.
        /// </summary>
        internal void Load(long agentId, long idAgentSession)
        {
            try
            {
                using (var connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    connection.Open();

                    var sql = string.Format(@"SELECT 
	                                    IdAgente as AgentId,
                                        Nombre as Name,
	                                    Apellido1 as SecondName,
	                                    Apellido2 as LastName,
	                                    Dni as PersonalId,
	                                    Login,
	                                    idtipo AS Type,
	                                    LoginAcd,
                                        Email,
                                        Credentials
                                    FROM
	                                    vwAgente
                                    WHERE
                                        IdAgente = {0}",
                        agentId
                        );

                    // FirstOrDefault yields null when the id matches no row, and the dynamic
                    // overload turns that null into the placeholder agent.
                    this.Load(connection.Query(sql).FirstOrDefault(), idAgentSession);
                }
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }
        }


        /// <summary>
        /// The query's column aliases become members of the dynamic row. Because the arguments are
        /// dynamic, the overload is bound at run time, so AgentId must convert to decimal.
        /// </summary>
        internal void Load(dynamic agent, long idAgentSession)
        {
            if (agent == null)
            {
                LoadDefaultAgent();
                return;
            }

            this.Load(
                agent.AgentId,
                agent.Name,
                agent.SecondName,
                agent.LastName,
                agent.PersonalId,
                agent.Type,
                agent.Login,
                agent.LoginAcd,
                idAgentSession,
                agent.Email,
                agent.Credentials
            );
        }

        /// <summary>
        /// agentId and type are taken as decimal because the database returns numeric columns that
        /// way. For example, type 3.0m becomes 3. A DBNull or null type becomes -1.
        /// </summary>
        internal void Load(decimal agentId, object name, object secondName, object lastName, object personalId, object type, object login, object loginAcd, long idAgentSession, object email, object credentials)
        {
            AgentId = (long)agentId;
            Name = name != DBNull.Value ? (string)name : null;
            SecondName = secondName != DBNull.Value ? (string)secondName : null;
            this.lastName = lastName != DBNull.Value ? (string)lastName : null;
            PersonalId = personalId != DBNull.Value ? (string)personalId : null;
            // Unboxing needs type to be a boxed decimal; a boxed int or another numeric type
            // throws InvalidCastException instead of being converted.
            Type = type != DBNull.Value && type != null ? (int)(decimal)type : -1;
            Login = login != DBNull.Value ? (string)login : null;
            LoginAcd = loginAcd != DBNull.Value ? (string)loginAcd : null;
            // Each load builds a new AgentSession from idAgentSession, which replaces any earlier
            // one.
            Session = new AgentSession(idAgentSession);
            Email = email != DBNull.Value ? (string)email : null;
            Credentials = credentials != DBNull.Value ? (string)credentials : null;
        }

        internal void LoadDefaultAgent()
        {
            // Passes -1m so type takes the decimal unboxing path and comes out as -1; the int -1
            // arguments widen to decimal and long.
            Load(-1, "?", "?", "?", "?", -1m, "?", "?", -1, "?", "?");
        }

        #endregion

        #region Overrides to remove from Intelisense

        /// <summary>
        /// Each member below is declared new so it can carry EditorBrowsable(Never). Each one only
        /// forwards to object, and calls made through an object reference still reach the
        /// originals.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new string ToString() => base.ToString();
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB) => object.Equals(objA, objB);
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Equals(object obj) => base.Equals(obj);
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB) => object.ReferenceEquals(objA, objB);
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new int GetHashCode() => base.GetHashCode();
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType() => base.GetType();

        #endregion
    }
}

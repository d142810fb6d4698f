using Dapper;
using System;
using System.ComponentModel;
using System.Data.Odbc;
using System.Linq;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>
    /// Holds an agent's open session and workstation; -1 in both ids means no session.
    /// </summary>
    public class AgentSession
    {
        #region Properties
        /// <summary>
        /// The identifier of the current opened agent session
        /// </summary>
        public long AgentSessionId { get; set; }

        /// <summary>
        /// The identifier of the agent worktop
        /// </summary>
        public long WorkTopId { get; set; }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Creates an agent sessio element for an unlogged agent
        /// </summary>
        internal AgentSession()
        {
            LoadDefaultAgentSession();
        }

        /// <summary>
        /// Creates an agent session element from a given agentSessionId
        /// </summary>
        /// <param name="agentSessionId">The agent session identifier to load</param>
        internal AgentSession(long agentSessionId)
        {
            // Ids of zero or below are never queried and give the default session directly.
            if (agentSessionId <= 0)
            {
                LoadDefaultAgentSession();
            }
            else
            {
                this.Load(agentSessionId);
            }
        }
        
        #endregion Constructors

        #region Functionality
        /// <summary>
        /// Loads the agent session from the database if exists
        /// </summary>
        /// <param name="agentSessionId">The agent session identifier load</param>
        internal void Load(long agentSessionId)
        {
            try
            {
                using (OdbcConnection opened = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    opened.Open();
                    // The id is a long formatted into the text, so only digits and a possible sign
                    // can reach the query.
                    string query = string.Format(
                                    @"SELECT
	                                    IdSesionAgente as AgentSessionId, 
	                                    IdPuestoTrabajo as WorkTopId
                                    FROM
	                                    SesionAgente
                                    WHERE
                                        IdSesionAgente = {0}",
                                            agentSessionId);

                    // If found, take the first one, otherwise load the default session
                    AgentSession found = opened.Query<AgentSession>(query).FirstOrDefault();
                    // With no matching row, FirstOrDefault yields null and the Load overload falls
                    // back to the default session.
                    this.Load(found);
                }
            }
            catch (Exception exc)
            {
                Traces.Error(exc);
                throw;
            }
        }

        /// <summary>
        /// Fills the agent session from another agent session
        /// </summary>
        /// <param name="agentSession">The agent session to fill this element</param>
        internal void Load(AgentSession agentSession)
        {
            // A null source resets this instance to -1 and -1 instead of throwing.
            if (agentSession == null)
            {
                LoadDefaultAgentSession();
            }
            else
            {
                this.Load(agentSession.AgentSessionId, agentSession.WorkTopId);
            }
        }

        /// <summary>
        /// Complete the properties of the agent session
        /// </summary>
        /// <param name="agentSessionId">The agent session identifier</param>
        /// <param name="workTopId">The agent worktop identifier</param>
        internal void Load(long agentSessionId, long workTopId)
        {
            this.AgentSessionId = agentSessionId;
            this.WorkTopId = workTopId;
        }

        /// <summary>
        /// Loads the default agent session before log-in in
        /// </summary>
        internal void LoadDefaultAgentSession()
        {
            // -1 and -1 to keep it not undefined
            this.Load(-1, -1);
        }
    
        #endregion Functionality

        #region Useless Methods
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            return base.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new int GetHashCode()
        {
            return base.GetHashCode();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType()
        {
            return base.GetType();
        }
        #endregion Useless Methods
    }
}

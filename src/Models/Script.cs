/*
 * Holds a script's id, Url and start page and fills them from the database, from another Script or
 * from explicit values. Load(long) reads the row whose IDSCRIPT matches and hands it to
 * Load(Script). When no row comes back, Load(Script) falls back to the default script, id -1 and
 * Url "?". Every path ends in the three-value Load, and the hidden object members only call
 * through to the object ones.
 */
using System;
using System.ComponentModel;
using System.Data.Odbc;
using System.Linq;
using Dapper;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>Represent a serie of contacts's information structure that will be handled by an agent until a concluding disposition</summary>
    public class Script
    {
        /// <summary>Gets or sets the unique identifier of the script.</summary>
        public long ScriptId { get; set; }

        /// <summary>Gets the URL where is allocated the script.</summary>
        public string Url { get; set; }

        /// <summary>Gets the start url.</summary>
        public string StartPage { get; set; }

        internal Script()
        {
            LoadDefaultScript();
        }

        internal Script(long scriptId)
        {
            Load(scriptId);
        }

        internal Script(Script script)
        {
            Load(script);
        }

        internal Script(long scriptId, string url, string startPage = null)
        {
            Load(scriptId, url, startPage);
        }

        internal void Load(long scriptId)
        {
            try
            {
                using (OdbcConnection conn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    // The aliases ScriptId and Url let Dapper map the row onto those properties;
                    // StartPage is not selected, so it ends up null after a database load.
                    conn.Open();
                    string query = $@"SELECT
	                                    IDSCRIPT as ScriptId, 
	                                    Url 
                                    FROM
	                                    ARGUMENTARIOS
                                    WHERE
                                        IDSCRIPT = {scriptId}";

                    // FirstOrDefault gives null when no row has that id, and Load(Script) then
                    // resets to the default script instead of failing, so an unknown id 99 leaves
                    // ScriptId at -1.
                    Load(conn.Query<Script>(query).FirstOrDefault());
                }
            }
            catch (Exception ex)
            {
                // Failures in opening or querying are traced and then rethrown with their original
                // stack, so callers still see them.
                Traces.Error(ex);
                throw;
            }
        }

        internal void Load(Script script)
        {
            // A null script resets to the default script. Otherwise the id, Url and StartPage are
            // copied.
            if (script == null)
                LoadDefaultScript();
            else
                Load(script.ScriptId, script.Url, script.StartPage);
        }

        internal void Load(long scriptId, string url, string startPage = null)
        {
            ScriptId = scriptId;
            Url = url;
            StartPage = startPage;
        }

        internal void LoadDefaultScript()
        {
            // StartPage stays null through the optional argument.
            Load(-1, "?");
        }

        /// <summary>
        /// Hides the inherited member from IntelliSense while keeping object behavior.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new string ToString()
        {
            return base.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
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
    }
}

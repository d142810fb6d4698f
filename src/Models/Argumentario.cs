/*
 * Holds one script record (id, URL, start page) and fills it from the ARGUMENTARIOS table over
 * ODBC, from another instance, from explicit values or from defaults. Every constructor and loader
 * ends in the three-value Load, so all assignment happens in one place. A missing row and a null
 * source both give the defaults -1 and "?". The hidden members at the end keep object's behaviour
 * but are not offered in editors.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Dapper;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    public class Argumentario
    {
        #region Properties

        public long IdArgumentario { get; set; }
        public string Url { get; set; }
        public string PaginaInicio { get; set; }
        
        #endregion

        #region Load methods

        internal Argumentario()
        {
            LoadDefaultArgumentario();
        }

        internal Argumentario(long idArgumentario)
        {
            Load(idArgumentario);
        }

        internal Argumentario(Argumentario argumentario)
        {
            Load(argumentario);
        }

        internal Argumentario(long idArgumentario, string url, string paginaInicio = null)
        {
            Load(idArgumentario, url, paginaInicio);
        }

        /// <summary>
        /// Reads the row whose IDSCRIPT equals the id, bound through Dapper to the positional ODBC
        /// parameter. Only IDSCRIPT and Url are selected, so PaginaInicio comes back null. If no
        /// row matches, FirstOrDefault gives null and the object falls back to the defaults. Any
        /// database error is logged and then rethrown unchanged.
        /// </summary>
        internal void Load(long idArgumentario)
        {
            try
            {
                using (var conn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();
                    var strQuery = @"SELECT
	                                    IDSCRIPT as IdArgumentario, 
	                                    Url 
                                    FROM
	                                    ARGUMENTARIOS
                                    WHERE
                                        IDSCRIPT = ?";
                    Load(conn.Query<Argumentario>(strQuery, new { idArgumentario }).FirstOrDefault());
                }
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// A null source resets this instance to the defaults; otherwise its three values are
        /// copied into this instance.
        /// </summary>
        internal void Load(Argumentario argumentario)
        {
            if (argumentario == null)
            {
                LoadDefaultArgumentario();
                return;
            }
            Load(argumentario.IdArgumentario, argumentario.Url, argumentario.PaginaInicio);
        }

        internal void Load(long idArgumentario, string url, string paginaInicio = null)
        {
            IdArgumentario = idArgumentario;
            Url = url;
            PaginaInicio = paginaInicio;
        }

        internal void LoadDefaultArgumentario()
        {
            // paginaInicio is omitted here, so PaginaInicio is set to null.
            Load(-1, "?");
        }
        
        #endregion

        #region Overrides Nothing

        [EditorBrowsable(EditorBrowsableState.Never)]
        new public string ToString()
        {
            return base.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        new public static bool Equals(object objA, object objB)
        {
            return Object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        new public bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        new public static bool ReferenceEquals(object objA, object objB)
        {
            // Uses == on object operands, which compares references, the same as
            // object.ReferenceEquals.
            return objA == objB;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        new public int GetHashCode()
        {
            return base.GetHashCode();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        new public Type GetType()
        {
            return base.GetType();
        }
        #endregion
    }
}

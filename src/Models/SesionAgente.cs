using Dapper;
using System;
using System.Linq;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>
    /// Holds the agent session and work position ids; every load path ends in Load(id, id), so both
    /// fields are always set together.
    /// </summary>
    public class SesionAgente
    {
        public Int64 IdSesionAgente { get; set; }
        public Int64 IdPuestoTrabajo { get; set; }

        /// <summary>
        /// Constructor
        /// No instanciable de forma externa
        /// </summary>
        internal SesionAgente()
        {
            // A new instance starts with both ids at -1, so a session is never left at zero.
            LoadDefaultSesionAgente();
        }

        /// <summary>
        /// Metodo que carga un SesionAgente de base de datos
        /// No tiene constructor por defecto
        /// </summary>
        /// <param name="idSesionAgente">Id del SesionAgente a instanciar</param>
        internal SesionAgente(Int64 idSesionAgente)
        {
            // Zero and negative ids skip the database and leave the -1 default values.
            if (idSesionAgente <= 0)
            {
                LoadDefaultSesionAgente();
            }
            else
            {
                Load(idSesionAgente);
            }
        }

        /// <summary>
        /// Cargar informacion de un SesionAgente de base de datos
        /// </summary>
        /// <param name="idSesionAgente">Id del SesionAgente a instanciar</param>
        internal void Load(Int64 idSesionAgente)
        {
            try
            {
                using (var conn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();
                    String sQuery =
                        @"SELECT
	                                    IdSesionAgente, 
	                                    IdPuestoTrabajo 
                                    FROM
	                                    SesionAgente
                                    WHERE
                                        IdSesionAgente = ?";
                    // Dapper maps the columns onto a throwaway SesionAgente; when no row matches,
                    // FirstOrDefault gives null and the defaults are loaded.
                    this.Load(conn.Query<SesionAgente>(sQuery, new { idSesionAgente }).FirstOrDefault());
                }
            }
            catch (Exception ex)
            {
                // The error is traced and rethrown, so a failed query still reaches the caller.
                Traces.Error(ex);
                throw;
            }
        }

        internal void Load(SesionAgente sesionAgente)
        {
            if (sesionAgente == null)
            {
                LoadDefaultSesionAgente();
            }
            else
            {
                this.Load(sesionAgente.IdSesionAgente, sesionAgente.IdPuestoTrabajo);
            }
        }
        internal void Load(Int64 idSesionAgente, Int64 idPuestoTrabajo)
        {
            IdSesionAgente = idSesionAgente;
            IdPuestoTrabajo = idPuestoTrabajo;
        }

        /// <summary>
        /// Load default SesionAgente
        /// </summary>
        internal void LoadDefaultSesionAgente()
        {
            // -1 marks "no session"; callers can test IdSesionAgente <= 0 for it.
            this.Load(-1, -1);
        }
    }
}

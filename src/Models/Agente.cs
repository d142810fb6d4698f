/*
 * Represents one agent, read by id from the vwAgente view over ODBC with Dapper, or filled with
 * placeholder values when no row matches. The three Load overloads form a chain: the id overload
 * queries, the dynamic overload picks either the row or the default, and the field overload
 * converts each column and sets every property. Every path ends in the field overload, so each
 * load replaces all properties and builds a new SesionAgente from the session id. Construction is
 * internal, and the object members are redeclared only to hide them from editor browsing.
 */
namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    using Dapper;
    using Zaltevan.Evolution.EvolutionLibrary;
    using System;
    using System.ComponentModel;
    using System.Linq;

    public class Agente
    {
        public long IdAgente { get; set; }
        public string Nombre { get; set; }
        public string Apellido1 { get; set; }
        public string Apellido2 { get; set; }
        public string Dni { get; set; }
        public string Login { get; set; }
        public int Tipo { get; set; }
        public string LoginAcd { get; set; }

        /// <summary>
        /// Rebuilt on every Load from the session id passed in, so a reload replaces the previous
        /// session object, and the default agent gets one with id -1.
        /// </summary>
        public SesionAgente Sesion { get; set; }

        /// <summary>
        /// Because the default data goes through the same field overload, even this constructor
        /// sets Sesion, with session id -1.
        /// </summary>
        internal Agente()
        {
            //agente que sconstruye el objeto, no puede instanciarse directamente, aunque lo hace por dentro del internal Gestion, este constructor crea un agente de datos default
            LoadDefaultAgente();
        }

        internal Agente(long idAgente, long idSesionAgente)
        {
            //agente que sconstruye el objeto, no puede instanciarse directamente, aunque lo hace por dentro del internal Gestion
            //accede al bd para cargar los datos del agente
            Load(idAgente, idSesionAgente);
        }

        /// <summary>
        /// Reads at most one row. Any error, from opening the connection to loading the fields, is
        /// traced and rethrown with throw, which keeps the original stack. The connection is
        /// disposed either way.
        /// </summary>
        internal void Load(long idAgente, long idSesionAgente)
        {
            try
            {
                using (var conn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();

                    string cmdAgente = string.Format(@"SELECT 
	                                    IdAgente,
                                        Nombre,
	                                    Apellido1,
	                                    Apellido2,
	                                    Dni,
	                                    Login,
	                                    idtipo AS Tipo,
	                                    LoginAcd
                                    FROM
	                                    vwAgente
                                    WHERE
                                        IdAgente = {0}", idAgente);

                    // FirstOrDefault yields null when no agent has the id, and the dynamic
                    // overload then falls back to the default agent instead of failing. Dapper
                    // names the row members by column alias, which is why idtipo is selected AS
                    // Tipo.
                    var myAgente = conn.Query(cmdAgente).FirstOrDefault();
                    Load(myAgente, idSesionAgente);
                }
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Because agente is dynamic, the call below is bound at run time to the field overload, so
        /// agente.IdAgente must convert implicitly to decimal, and the other members pass through
        /// as object.
        /// </summary>
        internal void Load(dynamic agente, long idSesionAgente)
        {
            if (agente == null)
            {
                LoadDefaultAgente();
            }
            else
            {
                Load(agente.IdAgente,
                     agente.Nombre,
                     agente.Apellido1,
                     agente.Apellido2,
                     agente.Dni,
                     agente.Tipo,
                     agente.Login,
                     agente.LoginAcd,
                     idSesionAgente);
            }
        }

        /// <summary>
        /// Each text field maps DBNull to null and is otherwise cast with (string), so a column of
        /// another type throws InvalidCastException. tipo must arrive boxed as a decimal, as the
        /// default's -1m does, because (int)(decimal) unboxes first and a boxed int would throw.
        /// For example, tipo 3m gives Tipo 3.
        /// </summary>
        internal void Load(decimal idAgente, object nombre, object apellido1, object apellido2, object dni, object tipo, object login, object loginAcd, long idSesionAgente)
        {
            // The decimal id is cast to long, which drops any fraction, so -1m gives -1.
            this.IdAgente = (long)idAgente;
            this.Nombre = nombre == DBNull.Value ? null : (string)nombre;
            this.Apellido1 = apellido1 == DBNull.Value ? null : (string)apellido1;
            this.Apellido2 = apellido2 == DBNull.Value ? null : (string)apellido2;
            this.Dni = dni == DBNull.Value ? null : (string)dni;
            // A null tipo, DBNull or null, becomes -1, the same value the default agent uses.
            this.Tipo = tipo == DBNull.Value || tipo == null ? -1 : (int)(decimal)tipo;
            this.Login = login == DBNull.Value ? null : (string)login;
            this.LoginAcd = loginAcd == DBNull.Value ? null : (string)loginAcd;

            this.Sesion = new SesionAgente(idSesionAgente);
        }

        /// <summary>
        /// Every text field becomes "?", and IdAgente, Tipo and the session id become -1, so a
        /// placeholder agent can be recognised by IdAgente -1.
        /// </summary>
        internal void LoadDefaultAgente()
        {
            //agente default, con todos los datos a ?            
            Load(-1m, "?", "?", "?", "?", -1m, "?", "?", -1);            
        }

        /// <summary>
        /// Each redeclared object member uses new and is hidden from editor browsing. Each body
        /// only delegates to the object version, so results are unchanged, and calls made through
        /// an object reference reach the object methods directly.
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
            // With both operands typed object, == compares references, which matches
            // object.ReferenceEquals.
            return objA == objB;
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

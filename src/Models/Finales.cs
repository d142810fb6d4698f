/*
 * Holds the Final entries of one campaign and serves them to data-bound controls through
 * DataObject select methods. Load(long) clears the list, queries the FINALES table over ODBC for
 * one campaign and builds a Final from each dynamic row Dapper returns. The other Load overloads
 * refill the list from an existing list. The In overloads always return a new Finales, so
 * filtering never changes the source list.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using Dapper;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    [DataObject()]
    public class Finales : List<Final>
    {
        #region constructors

        public Finales() : base() { }

        internal Finales(long idCampanya) : this()
        {
            this.Load(idCampanya);
        }

        internal Finales(Finales listFinales)
        {
            this.Load(listFinales);
        }

        internal Finales(List<Final> listFinales)
        {
            this.Load(listFinales);
        }

        #endregion

        #region Load

        internal void Load(long idCampanya)
        {
            // Clearing first makes a reload replace the contents instead of appending; if an
            // exception occurs after some rows were added, those rows stay in the list.
            this.Clear();

            try
            {
                using (var connection = new OdbcConnection(Evolution.EvolutionLibrary.Configuration.EvolutionDbConnectionString))
                {
                    connection.Open();

                    // The AS aliases set the member names that each dynamic row exposes; the
                    // campaign id is a long, so the formatted text holds only digits and an
                    // optional minus sign.
                    var query = string.Format(@"SELECT 
	                                    IdCampanya,
	                                    IdFinal,
	                                    Descripcion,
	                                    ClaseFinal,
	                                    Contactado,
	                                    PlanAgente AS PlanificacionAgente,
	                                    Minutos,	                                    
                                        nMaxContactos AS MaxContactos,
	                                    nGestionLocalizadores AS GestionLocalizadores
                                    FROM
	                                    FINALES
                                    WHERE
                                        IdCampanya = {0}", idCampanya);


                    foreach (dynamic item in connection.Query(query))
                    {
                        this.Add(new Final(item));
                    }

                }
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                // A bare throw rethrows the same exception with its original stack trace once
                // Traces.Error has received it.
                throw;
            }
        }

        internal void Load(Finales listFinales)
        {
            this.Clear();

            // AddRange copies the membership of the given list, so later additions or removals
            // there do not affect this list; a null argument throws ArgumentNullException.
            this.AddRange(listFinales);
        }

        internal void Load(List<Final> listFinales)
        {
            this.Clear();

            this.AddRange(listFinales);
        }

        #endregion

        #region FiltroIn
        /// <summary>
        /// A null, empty or whitespace filter returns a copy of the whole list; otherwise
        /// ToListOfInt64 turns the text into ids for the overload below.
        /// </summary>
        public Finales In(string filtro = null)
        {
            if (string.IsNullOrWhiteSpace(filtro))
            {
                return new Finales(this);
            }

            return this.In(filtro.ToListOfInt64());
        }

        public Finales In(List<long> lstIdFinal)
        {
            if (lstIdFinal == null)
            {
                return new Finales(this);
            }

            // Keeps, in their original order, the elements whose own In returns true for the id
            // list.
            return new Finales(this.Where(f => f.In(lstIdFinal)).ToList());
        }
        #endregion


        #region DataObject


        /// <summary>
        /// Marked as the default Select method for data-source designers; it returns
        /// Gestion.Campanya.Finales without copying it, unlike the filtered overload, which builds
        /// a new Finales through In.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select, isDefault: true)]
        public static Finales GetFinalesCampanyaActual()
        {
            return Gestion.Campanya.Finales;
        }


        [DataObjectMethod(DataObjectMethodType.Select, isDefault: false)]
        public static Finales GetFinalesCampanyaActual(string filtro = null)
        {
            return Gestion.Campanya.Finales.In(filtro);
        }


        [DataObjectMethod(DataObjectMethodType.Delete, isDefault: true), EditorBrowsable(EditorBrowsableState.Never)]
        public static void Delete_NoImplementado(object o) { }

        [DataObjectMethod(DataObjectMethodType.Insert, isDefault: true), EditorBrowsable(EditorBrowsableState.Never)]
        public static void Insert_NoImplementado(long? idCampanya, long? idFinal, string descripcion, int? claseFinal, int? contactado, int? planificacionAgente, long? minutos, long? maxContactos, int? gestionLocalizadores) { }

        [DataObjectMethod(DataObjectMethodType.Update, isDefault: true), EditorBrowsable(EditorBrowsableState.Never)]
        public static void Update_NoImplementado(long? idCampanya, long? idFinal, string descripcion, int? claseFinal, int? contactado, int? planificacionAgente, long? minutos, long? maxContactos, int? gestionLocalizadores) { }
        #endregion
    }
}

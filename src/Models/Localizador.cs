/*
 * Holds one locator record of a subject and fills it from a DataRow, another Localizador, a
 * dynamic row or plain values. Every path ends in one of two Load overloads that assign all ten
 * fields. The typed overload takes long, int and string values, and the decimal overload converts
 * numeric columns and maps DBNull to null. The DataRow overload converts columns read by name
 * before calling the typed one, while the dynamic overload lets the runtime choose between the
 * two.
 */
using System;
using System.ComponentModel;
using System.Data;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    public class Localizador 
    {
        #region Properties

        

        public long IdLocalizador { get; internal set; }

        public long IdSujeto { get; internal set; }

        public long Orden { get; internal set; }

        public int IdEstado { get; set; }

        public int IdTipo { get; set; }

        /// <summary>
        /// Starts as an empty string, but the Load overloads can set it to null.
        /// </summary>
        private string _localizadorValue = string.Empty;
        public string LocalizadorValue
        {
            get
            {
                return _localizadorValue;
            }
            set
            {
                _localizadorValue = value;
            }
        }

        public string Observaciones { get; set; }

        public long? IdFinal { get; internal set; }

        public int FinalesConsecutivos { get; internal set; }

        private bool _isPrincipal;
        public bool IsPrincipal
        {
            get
            {
                return _isPrincipal;
            }
            set
            {
                _isPrincipal = value;

            }
        }

        #endregion

        #region constructors

        internal Localizador(Localizador localizador)
        {
            this.Load(localizador);
        }

        /// <summary>
        /// A dynamic argument is bound at run time, so one holding a DataRow or a Localizador goes
        /// to those constructors instead.
        /// </summary>
        internal Localizador(dynamic localizador)
        {
            this.Load(localizador);
        }

        internal Localizador(DataRow localizador)
        {
            this.Load(localizador);
        }


        internal Localizador(long idLocalizador, long idSujeto, long orden, int idEstado, int idTipo, string localizador, string observaciones = null, long? idFinal = null, int finalesConsecutivos = 0, bool isPrincipal = false)
        {
            this.Load(idLocalizador, idSujeto, orden, idEstado, idTipo, localizador, observaciones, idFinal, finalesConsecutivos, isPrincipal);
        }

        #endregion

        #region Load

        internal void Load(DataRow localizador)
        {
            if (localizador != null)
            {
                // Convert.ToInt64 and Convert.ToInt32 throw InvalidCastException on DBNull, so
                // these numeric columns must hold a value.
                var idLocalizador      = Convert.ToInt64(localizador["idLocalizador"]);
                var idSujeto           = Convert.ToInt64(localizador["idSujeto"]);
                var nOrden             = Convert.ToInt64(localizador["nOrden"]);
                var idEstado           = Convert.ToInt32(localizador["idEstado"]);
                var idTipo             = Convert.ToInt32(localizador["idTipo"]);
                // Convert.ToString turns DBNull into an empty string here, whereas Observaciones
                // below becomes null.
                var localizadorValue   = Convert.ToString(localizador["Localizador"]);
                var observaciones      = localizador["Observaciones"] != DBNull.Value ? Convert.ToString(localizador["Observaciones"]) : null;
                long parsedIdFinal;
                // DBNull converts to an empty string, which fails to parse and gives null; a
                // stored 42 parses to 42.
                var idFinal            = long.TryParse(Convert.ToString(localizador["idFinal"]), out parsedIdFinal) ? parsedIdFinal : (long?)null;
                var nConsecutivos      = Convert.ToInt32(localizador["nConsecutivos"]);
                // Only exactly 1 gives true; 0, 2 or any other number gives false.
                var bPrincipal         = Convert.ToInt32(localizador["bPrincipal"]) == 1;

                this.Load(idLocalizador, idSujeto, nOrden, idEstado, idTipo, localizadorValue, observaciones, idFinal, nConsecutivos, bPrincipal);
            }
        }

        internal void Load(Localizador localizador)
        {
            if (localizador != null)
            {
                this.Load(localizador.IdLocalizador, localizador.IdSujeto, localizador.Orden, localizador.IdEstado, localizador.IdTipo, localizador.LocalizadorValue, localizador.Observaciones, localizador.IdFinal, localizador.FinalesConsecutivos, localizador.IsPrincipal);
            }
        }

        internal void Load(dynamic localizador)
        {
            if (localizador != null)
            {
                // Every argument is dynamic, so the runtime picks the Load overload from the
                // actual value types: long, int and string values reach the typed overload, and
                // decimal numbers reach the decimal one. Values that fit neither signature make
                // the call fail at run time.
                this.Load(localizador.IdLocalizador, localizador.IdSujeto, localizador.Orden, localizador.IdEstado, localizador.IdTipo, localizador.LocalizadorValue, localizador.Observaciones, localizador.IdFinal, localizador.FinalesConsecutivos, localizador.IsPrincipal);
            }
        }

        /// <summary>
        /// Assigns every field, so reloading an instance keeps nothing from its previous state.
        /// </summary>
        internal void Load(long idLocalizador, long idSujeto, long orden, int idEstado, int idTipo, string localizador, string observaciones = null, long? idFinal = null, int finalesConsecutivos = 0, bool isPrincipal = false)
        {
            this.IdLocalizador       = idLocalizador;
            this.IdSujeto            = idSujeto;
            this.Orden               = orden;
            this.IdEstado            = idEstado;
            this.IdTipo              = idTipo;
            this.LocalizadorValue    = localizador;
            this.Observaciones       = observaciones;
            this.IdFinal             = idFinal;
            this.FinalesConsecutivos = finalesConsecutivos;
            this._isPrincipal        = isPrincipal;
        }


        internal void Load(decimal idLocalizador, decimal idSujeto, decimal orden, decimal idEstado, decimal idTipo, object localizador, object observaciones, object idFinal, decimal finalesConsecutivos, decimal isPrincipal)
        {
            // Decimal-to-integer casts drop any fraction toward zero, so 7.9M becomes 7, and they
            // throw OverflowException when the value is out of range.
            this.IdLocalizador       = (long)idLocalizador;
            this.IdSujeto            = (long)idSujeto;
            this.Orden               = (long)orden;
            this.IdEstado            = (int)idEstado;
            this.IdTipo              = (int)idTipo;
            // DBNull becomes null; any other value is cast directly, so it must already be a
            // string.
            this.LocalizadorValue    = localizador != DBNull.Value  ? (string)localizador  : null;
            this.Observaciones       = observaciones != DBNull.Value ? (string)observaciones : null;
            // A non-null idFinal must be a boxed decimal, because the unboxing cast fails for
            // other boxed types such as long.
            this.IdFinal             = idFinal == DBNull.Value || idFinal == null ? null : (long?)((decimal)idFinal);
            this.FinalesConsecutivos = (int)finalesConsecutivos;
            // 1M and 1.0M both count as principal; any other value gives false.
            this._isPrincipal        = (isPrincipal == 1M);
        }

        #endregion


        #region Object Inherits
        /// <summary>
        /// These members hide the object members with new and only forward to them, and
        /// EditorBrowsable(Never) keeps them out of editor member lists; calls through an object
        /// reference still reach the originals.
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
        #endregion
    }
}

/*
 * Holds the client's additional key/value data for one subject in a dictionary that is filled from
 * tbDatosCliente on first use of the indexer or the list. Values written through the indexer are
 * cut to 250 characters and keys to 40. Save hands every entry to its DatoCliente, together with
 * IdSujeto and the key. DatosAdicionalesCliente exposes the current client's data, reached through
 * Gestion.Cliente.DatosCliente, as a data object for web binding: the select loads the dictionary,
 * and the update writes only once that load has happened.
 */
using Dapper;
using Zaltevan.Evolution.EvolutionLibrary;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Web;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    #region DicDatosCliente

    public class DicDatosCliente
    {
        #region campos/propiedades

        /// <summary>
        /// Keyed by clave. Keys read from the table go in as stored, while keys set through the
        /// indexer are cut to keyMaxLen first.
        /// </summary>
        private Dictionary<string, DatoCliente> internalDic;
        public const int keyMaxLen = 40;
        public const int valueMaxLen = 250;
        /// <summary>
        /// Set only after Load has read every row, so a failed Load leaves it unset and the next
        /// access tries again.
        /// </summary>
        internal bool bLoaded;

        internal long IdSujeto { get; set; }

        #endregion

        #region Indexador

        /// <summary>
        /// Acceso al dato del cliente con la clave especificada
        /// </summary>
        /// <param name="s">clave del dato</param>
        /// <returns>el valor del dato o null si no existe la clave</returns>
        public string this[string s]
        {
            // A missing or null key throws inside the try and comes back as null. A load error,
            // however, is raised before the try and propagates to the caller.
            get
            {
                if(!bLoaded)
                    Load();
                try
                {
                    // The key is cut as it was when stored.
                    return Convert.ToString(internalDic[StringExtensionMethods.Substring(s, keyMaxLen)].Value);
                }
                catch
                {
                    return null;
                }
            }
            // Load runs before the try, so a load error reaches the caller as the wrapped
            // exception from Load and does not pass through this handler.
            set
            {
                if(!bLoaded)
                    Load();
                // Any failure while setting, such as a null key, is traced and rethrown to the
                // caller.
                try
                {
                    // The key is cut to keyMaxLen before the lookup, so a longer key finds the
                    // entry that an earlier set stored under its prefix.
                    s = StringExtensionMethods.Substring(s, keyMaxLen);
                    // bChanged takes bLoaded, which is true by now because Load above either
                    // succeeded or threw, so each newly added key is marked changed.
                    if(internalDic.ContainsKey(s))
                        internalDic[s].Value = StringExtensionMethods.Substring(value, valueMaxLen);
                    else
                        internalDic.Add(s, new DatoCliente(StringExtensionMethods.Substring(value, valueMaxLen)) { bChanged = bLoaded});
                }
                catch (Exception ex)
                {
                    Traces.Error(ex);
                    throw;
                }
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Nothing is read here. The table is queried on first use, so constructing one for a
        /// subject makes no database call.
        /// </summary>
        internal DicDatosCliente(long idSujeto)
        {
            bLoaded = false;
            internalDic = new Dictionary<string, DatoCliente>();
            IdSujeto = idSujeto;
        }

        #endregion

        #region métodos

        /// <summary>
        /// Clearing first makes a repeated Load replace the entries instead of merging with them.
        /// Two rows with the same clave make Add throw, and that error, like any other here, is
        /// traced and rethrown as a new Exception that carries only the message, with no inner
        /// exception.
        /// </summary>
        internal void Load()
        {
            internalDic.Clear();
            try
            {
                DataTable dt = new DataTable();
                using (var conn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();
                    // The subject filter is the numeric IdSujeto written as text. clave and valor
                    // go through Convert.ToString, so a NULL valor becomes an empty string.
                    var cmd = new System.Data.Odbc.OdbcCommand() { CommandText = "Select [clave],[valor] from tbDatosCliente where [idSujeto]=" + IdSujeto.ToString(), Connection = conn, CommandType = CommandType.Text };
                    var a = new System.Data.Odbc.OdbcDataAdapter(cmd);
                    a.Fill(dt);
                    foreach(DataRow dr in dt.Rows)
                    {
                        Add(Convert.ToString(dr["clave"]), new DatoCliente(Convert.ToString(dr["valor"])));
                    }
                    conn.Close();
                }
                bLoaded = true;
            }
            catch(Exception ex)
            {
                Traces.Error(ex);
                throw new Exception("Error al cargar datos de cliente: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes entry by entry, so an exception from one DatoCliente stops the loop and leaves
        /// later entries unsaved. Before any Load the dictionary is empty, so nothing is written.
        /// </summary>
        public void Save()
        {
            foreach(var v in internalDic)
                v.Value.Save(IdSujeto, v.Key);
        }

        void Add(string str, DatoCliente dc)
        {
            internalDic.Add(str, dc);
        }

        internal List<DatosAdicionalesCliente> GetDatosAdicionales()
        {
            // The list is what a page selects first, so it loads the data that an update needs.
            if (!bLoaded)
                Load();
            var l = new List<DatosAdicionalesCliente>();
            // Keys are copied to a list before the loop, and each Value is cast with (string). The
            // result is a snapshot, so editing an item changes nothing until it comes back through
            // the update method.
            internalDic.Keys.ToList().ForEach(k => l.Add(new DatosAdicionalesCliente(k, (string)internalDic[k].Value)));
            return l;
        }

        #endregion

        #region miembros de object ocultos

        /// <summary>
        /// Object members are redeclared with new and hidden from editor browsing. Each delegates
        /// to the object version, so behaviour is unchanged.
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

        #endregion
    }

    #endregion

    #region DatosAdicionales

    //clase para Web
    [DataObject]
    public class DatosAdicionalesCliente
    {
        /// <summary>
        /// DataObjectField takes primary key, identity, nullable and length in that order, so Clave
        /// is a non-nullable identity key of length keyMaxLen, 40.
        /// </summary>
        [DataObjectField(true, true, false, DicDatosCliente.keyMaxLen)]
        public string Clave { get; set; }

        /// <summary>
        /// Valor is a nullable non-key field of length valueMaxLen, 250, and a longer value is cut
        /// by the indexer on update.
        /// </summary>
        [DataObjectField(false, false, true, DicDatosCliente.valueMaxLen)]
        public string Valor { get; set; }

        /// <summary>
        /// The public parameterless constructor lets data binding create an item, with both fields
        /// null.
        /// </summary>
        public DatosAdicionalesCliente() : this(null, null)
        {
        }

        internal DatosAdicionalesCliente(string clave, string valor)
        {
            Clave = clave;
            Valor = valor;
        }

        [DataObjectMethod(DataObjectMethodType.Select, true)]
        public static List<DatosAdicionalesCliente> GetDatosAdicionalesClienteActual()
        {
            // Each call builds a new list from Gestion.Cliente.DatosCliente, so the page sees the
            // dictionary's current contents.
            return Gestion.Cliente.DatosCliente.GetDatosAdicionales();
        }

        [DataObjectMethod(DataObjectMethodType.Update, true)]
        public static bool UpdateDatosAdicionalesClienteActual(DatosAdicionalesCliente dato)
        {
            // Without a prior load, nothing is written and false is returned. Once loaded, the key
            // and value go through the indexer, so they are cut to 40 and 250 characters. The
            // whole dictionary is then saved, not only this entry, and a key absent from the
            // dictionary is added and marked changed.
            if (Gestion.Cliente.DatosCliente.bLoaded)
            {
                Gestion.Cliente.DatosCliente[dato.Clave] = dato.Valor;
                Gestion.Cliente.DatosCliente.Save();
                return true;
            }
            else
                return false;
        }

        [DataObjectMethod(DataObjectMethodType.Delete, true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Delete_NoImplementado(DatosAdicionalesCliente dato)
        {
            //no implementado
        }

        [DataObjectMethod(DataObjectMethodType.Insert, true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Insert_NoImplementado(DatosAdicionalesCliente dato)
        {
            //no implementado
        }

        #region miembros de object ocultos

        /// <summary>
        /// These are the same hidden object members as in DicDatosCliente, each delegating to the
        /// object version.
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

        #endregion
    }
    #endregion
}

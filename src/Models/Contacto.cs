/*
 * Represents one contact and its optional document row, read from tbContactos with a LEFT JOIN on
 * tbContactosDoc over ODBC. A contact can be loaded by transaction and agent, taking the newest
 * match, or from a DataRow, or lazily. In the lazy case the id-only constructor stores just the
 * id, and the first read of Origen, Destino, Canal, Document or Tratado runs the by-id query.
 * Every load path ends in the eight-argument Load, which sets the _contactoLoaded flag that gates
 * this lazy query.
 */
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    public class Contacto
    {
        #region Private Vars
        /// <summary>
        /// Every load path sets this, the default load included. The public setters of the lazy
        /// properties leave it alone, so values assigned before any load are overwritten by the
        /// query that the next getter triggers.
        /// </summary>
        private bool _contactoLoaded;
        private string _origen;
        private string _destino;
        private Document _document;
        private bool _tratado;
        /// <summary>
        /// Holds the transaction id from the last load.
        /// </summary>
        private long _idTransaccion;
        #endregion
        #region Properties

        public long IdContacto { get; set; }

        public string Origen
        {
            get
            {
                if (!_contactoLoaded) Load(IdContacto);
                return _origen;
            }
            set { _origen = value; }
        }

        public string Destino
        {
            get
            {
                if (!_contactoLoaded) Load(IdContacto);
                return _destino;
            }
            set { _destino = value; }
        }

        /// <summary>
        /// -1 marks an unknown channel, the same value used when nCanal is DBNull.
        /// </summary>
        private int _canal = -1;
        public int Canal
        {
            get
            {
                if (!_contactoLoaded) Load(IdContacto);
                return _canal;
            }
            set { _canal = value; }
        }

        /// <summary>
        /// Reads Canal, so it can trigger the lazy load. The number is parsed into ChannelType and
        /// shown by its description; if parsing fails, the raw number is shown as text.
        /// </summary>
        public string CanalString
        {
            get
            {
                ChannelType canal;
                return Enum.TryParse(Canal.ToString(), out canal) ? canal.ToDescription() : Canal.ToString();
            }
        }

        public Document Document
        {
            get
            {
                if (!_contactoLoaded) Load(IdContacto);
                return _document;
            }
            set { _document = value; }
        }

        public bool Tratado
        {
            get
            {
                if (!_contactoLoaded) Load(IdContacto);
                return _tratado;
            }
            set
            {
                // Skips the round trip when nothing changes. If the contact was never loaded, the
                // getter loads the stored value first.
                if (Tratado == value)
                    return;
                // The cached _tratado changes only after the UPDATE succeeds; on failure it keeps
                // its old value and the exception is logged and rethrown. For a contact with no
                // tbContactosDoc row the UPDATE changes no rows, but the cached value still
                // becomes value.
                try
                {
                    using (var connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    {
                        connection.Open();

                        using (var command = new OdbcCommand
                        {
                            Connection = connection,
                            CommandType = CommandType.Text,
                            CommandText = @" UPDATE tbContactosDoc SET     bTreated = " + (value ? "1" : "0") +
                            @" WHERE     idContacto  = " + IdContacto
                        })
                        {
                            command.ExecuteNonQuery();
                        }

                        connection.Close();
                    }

                    _tratado = value;
                }
                catch (Exception ex)
                {
                    Traces.Error(ex);
                    throw;
                }
            }
        }

        #endregion
        #region Constructors
        internal Contacto()
        {
            LoadDefaultContacto();
        }

        /// <summary>
        /// Loads at once the newest contact with nSentido 1 for this transaction and agent.
        /// </summary>
        internal Contacto(long idTransaccion, long idAgente)
        {
            Load(idTransaccion, idAgente);
        }


        /// <summary>
        /// Stores only the id; nothing is queried until a lazy property is read.
        /// </summary>
        internal Contacto(long idContacto)
        {
            IdContacto = idContacto;
        }


        #endregion
        #region LoadData
        /// <summary>
        /// TOP(1) with ORDER BY idContacto DESC picks the highest contact id among the rows with
        /// nSentido = 1. If nothing matches, the contact becomes the placeholder, with IdContacto
        /// set to -1.
        /// </summary>
        private void Load(long idTransaccion, long idAgente)
        {
            try
            {
                using (var connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    connection.Open();

                    using (var command = new OdbcCommand
                    {
                        Connection = connection,
                        CommandType = CommandType.Text,
                        CommandText = @" SELECT TOP(1) " +
                        @"  c.idContacto, c.idTransaccion, c.nCanal, c.sOrigen, c.sDestino, c.tFinal, d.idDocument, d.sSubject, d.bTreated " +
                        @" FROM " +
                        @"  tbContactos AS c " +
                        @"  LEFT JOIN tbContactosDoc AS d ON c.idContacto = d.idContacto " +
                        @" WHERE " +
                        @"  c.idTransaccion = " + idTransaccion +
                        @"  AND c.idAgente = " + idAgente +
                        @"  AND c.nSentido = 1  " +
                        @" ORDER BY " +
                        @"  c.idContacto DESC"
                    })
                    {
                        var adapter = new OdbcDataAdapter(command);
                        var table = new DataTable();
                        adapter.Fill(table);

                        if (table?.Rows != null && table.Rows.Count > 0)
                        {
                            Load(table.Rows[0]);
                        }
                        else
                        {
                            LoadDefaultContacto();//Load default Contacto;
                        }
                    }

                    connection.Close();
                }

                _contactoLoaded = true;
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Runs on the first read of a lazy property. If the id matches nothing, the placeholder
        /// values are loaded and then IdContacto is restored, because the default load resets it to
        /// -1. The flag is still set, so the query is not repeated.
        /// </summary>
        private void Load(long idContacto)
        {
            try
            {
                using (var connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    connection.Open();

                    using (var command = new OdbcCommand
                    {
                        Connection = connection,
                        CommandType = CommandType.Text,
                        CommandText = @" SELECT " +
                        @"  c.idContacto, c.idTransaccion, c.nCanal, c.sOrigen, c.sDestino, c.tFinal, d.idDocument, d.sSubject, d.bTreated " +
                        @" FROM " +
                        @"  tbContactos AS c " +
                        @"  LEFT JOIN tbContactosDoc AS d ON c.idContacto = d.idContacto " +
                        @" WHERE " +
                        @"  c.idContacto = " + idContacto
                    })
                    {
                        var adapter = new OdbcDataAdapter(command);
                        var table = new DataTable();
                        adapter.Fill(table);

                        if (table?.Rows != null && table.Rows.Count > 0)
                        {
                            Load(table.Rows[0]);
                        }
                        else
                        {
                            LoadDefaultContacto();
                            IdContacto = idContacto;
                        }
                    }

                    connection.Close();
                }

                _contactoLoaded = true;
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Handles the NULLs from the LEFT JOIN. A DBNull nCanal or idDocument becomes -1, and a
        /// DBNull bTreated becomes true, so a contact with no document row reads as treated.
        /// bTreated goes through Convert.ToInt32 first, so 0 gives false and 1 gives true. A DBNull
        /// text column becomes an empty string through Convert.ToString.
        /// </summary>
        internal void Load(DataRow contacto)
        {
            Load(
                Convert.ToInt64(contacto[@"idTransaccion"]),
                Convert.ToInt64(contacto[@"idContacto"]),
                contacto[@"nCanal"] != DBNull.Value ? Convert.ToInt32(contacto[@"nCanal"]) : -1,
                Convert.ToString(contacto[@"sOrigen"]),
                Convert.ToString(contacto[@"sDestino"]),
                contacto[@"idDocument"] != DBNull.Value ? Convert.ToInt64(contacto[@"idDocument"]) : -1,
                Convert.ToString(contacto[@"sSubject"]),
                contacto[@"bTreated"] != DBNull.Value ? Convert.ToBoolean(Convert.ToInt32(contacto[@"bTreated"])) : true
            );
        }

        /// <summary>
        /// Sets tratado false, unlike a row with no document, which reads as treated.
        /// </summary>
        internal void LoadDefaultContacto()
        {
            Load(-1, -1, -1, @"?", @"?", -1, @"?", false);//Load default contacto;
        }

        /// <summary>
        /// Writes _tratado directly, because the Tratado setter would issue an UPDATE. A Document
        /// with id and subject is built only when idDocument is positive; -1 or 0 gives an empty
        /// Document and drops the subject.
        /// </summary>
        internal void Load(long idTransaccion, long idContacto, int canal, string origen, string destino,
            long idDocument, string subject, bool tratado)
        {
            _idTransaccion = idTransaccion;
            _tratado = tratado;

            IdContacto = idContacto;
            Canal = canal;
            Origen = origen;
            Destino = destino;
            Document = idDocument > 0 ? new Document(idDocument, subject) : new Document();
            _contactoLoaded = true;
        }
        #endregion

        #region Overrides to remove from Intelisense

        /// <summary>
        /// Each member below forwards to object's behaviour. Declaring them new lets
        /// EditorBrowsable(Never) hide them from IntelliSense, but calls through an object
        /// reference still reach the originals.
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

/*
 * Represents one contact of a transaction, with its channel, origin, target, attached document and
 * treated flag, read from tbContactos left-joined to tbContactosDoc. Each constructor leaves the
 * contact in a different state. The parameterless one fills placeholders, the
 * transaction-and-agent one queries at once, and the contact-id one only stores the id, so the
 * first read of Origin, Target, Channel, Document or Treated runs the query. Both queries feed the
 * DataRow overload, which maps nulls to defaults and hands everything to the eight-argument Load,
 * which sets the fields and marks the contact as loaded. Setting Treated writes the flag straight
 * back to tbContactosDoc.
 */
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Linq;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    public class Contact
    {
        #region Variables

        /// <summary>
        /// Every Load path sets this flag. If a query throws, the flag stays false and the next
        /// lazy read tries again.
        /// </summary>
        private bool _contactLoaded = false;

        #endregion 

        #region Properties

        /// <summary>
        /// Contact Identifier
        /// </summary>
        public long ContactId { get; set; }

        private string _origin;
        /// <summary>
        /// The origin of this contact
        /// </summary>
        public string Origin
        {
            get
            {
                if (!_contactLoaded)
                    Load(this.ContactId);

                return _origin;
            }
            // Setters don't set the loaded flag, so on an unloaded contact an assigned value is
            // replaced by the database value at the first read of any lazy property.
            set
            {
                _origin = value;
            }
        }

        private string _target;
        /// <summary>
        /// The target of this contact
        /// </summary>
        public string Target
        {
            get
            {
                if (!_contactLoaded)
                    Load(this.ContactId);
                return _target;
            }
            set
            {
                _target = value;
            }
        }

        /// <summary>
        /// -1 is the value used when no row is loaded or nCanal is null.
        /// </summary>
        private int _channel = -1;
        /// <summary>
        /// The channel of the contact
        /// </summary>
        public int Channel
        {
            get
            {
                if (!_contactLoaded)
                    Load(this.ContactId);

                return _channel;
            }
            set
            {
                _channel = value;
            }
        }

        /// <summary>
        /// The channel of the contact as string
        /// </summary>
        public string ChannelString
        {
            get
            {
                ChannelType canal;
                // The number is parsed as a ChannelType name or value; a number with no description
                // falls back to its own digits, for example "7".
                if (!Enum.TryParse(this.Channel.ToString(), out canal))
                {
                    return this.Channel.ToString();
                }

                return canal.ToDescription();
            }
        }

        private Document _document;
        /// <summary>
        /// The contact's document
        /// </summary>
        public Document Document
        {
            get
            {
                if (!_contactLoaded)
                    Load(this.ContactId);
                return _document;
            }
            set
            {
                _document = value;
            }
        }

        /// <summary>
        /// Indicates if this contact has been treated
        /// </summary>
        public bool Treated
        {
            get
            {
                if (!_contactLoaded)
                    Load(this.ContactId);
                return _treated;
            }
            set
            {
                // Reading Treated here may itself trigger the lazy load, so the comparison uses
                // the stored value; an unchanged value issues no UPDATE.
                if (Treated != value)
                {
                    try
                    {
                        using (OdbcConnection opened = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                        {
                            opened.Open();
                            // The flag is written as 1 or 0 to the tbContactosDoc row keyed by
                            // this ContactId, on a connection used only for this update.
                            using (OdbcCommand comm = new OdbcCommand
                            {
                                Connection = opened,
                                CommandType = CommandType.Text,
                                CommandText = " UPDATE tbContactosDoc " +
                                                " SET     bTreated = " + (value ? "1" : "0") +
                                                " WHERE     idContacto  = " + this.ContactId.ToString()
                            })
                            {
                                comm.ExecuteNonQuery();
                            }
                            opened.Close();
                        }
                        // The cached flag changes only after the UPDATE returns; if it fails, the
                        // error is traced and rethrown, and the old value is kept.
                        _treated = value;
                    }
                    catch (Exception exc)
                    {
                        Traces.Error(exc);
                        throw;
                    }
                }
            }
        }
        private bool _treated;

        private long _idTransaction;
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Creates a contact by default
        /// </summary>
        internal Contact()
        {
            // Placeholder values mark the contact loaded, so its getters never query the database.
            LoadContactDefault();
        }

        /// <summary>
        /// Creates a contact element from a transaction identifier
        /// </summary>
        /// <param name="transactionId">The transaction the contact has to be retrived from</param>
        internal Contact(long transactionId, long agentId)
        {
            // The query runs during construction, so database errors surface from the constructor
            // itself.
            Load(transactionId, agentId);
        }

        /// <summary>
        /// Creates a contact element from a contact identifier, 
        /// and loads all of the contact details
        /// </summary>
        /// <param name="contactId">The contact identifier to load on this contact</param>
        internal Contact(long contactId)
        {
            // Nothing is read here; the first read of a lazy property fetches the row for this id.
            this.ContactId = contactId;
        }

        #endregion Constructors     

        #region Functionality

        private void Load(long transactionId, long agentId)
        {
            try
            {
                using (OdbcConnection opened = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    opened.Open();
                    // Among contacts of this transaction and agent with nSentido 1, the highest
                    // idContacto wins. The LEFT JOIN keeps contacts that have no tbContactosDoc
                    // row and leaves their document columns null.
                    using (OdbcCommand comm = new OdbcCommand
                    {
                        Connection = opened,
                        CommandType = CommandType.Text,
                        CommandText = "" +
                                    " SELECT TOP(1) " +
                                    "   c.idContacto, c.idTransaccion, c.nCanal, c.sOrigen, c.sDestino, c.tFinal, d.idDocument, d.sSubject, d.bTreated " +
                                    " FROM " +
                                    "   tbContactos AS c " +
                                    "   LEFT JOIN tbContactosDoc AS d ON c.idContacto = d.idContacto " +
                                    " WHERE " +
                                    "   c.idTransaccion = " + transactionId.ToString() +
                                    "  AND c.idAgente = " + agentId.ToString() +
                                    "  AND c.nSentido = 1 " +
                                    " ORDER BY " +
                                    "   c.idContacto DESC"
                    })
                    {

                        OdbcDataAdapter adapter = new OdbcDataAdapter(comm);
                        DataTable dt = new DataTable();
                        adapter.Fill(dt);

                        if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                        {
                            this.Load(dt.Rows[0]);
                        }
                        else
                        {
                            // With no match, ContactId is left at -1 along with the other
                            // placeholders.
                            LoadContactDefault();
                        }
                    }
                    opened.Close();
                }
                _contactLoaded = true;
            }
            catch (Exception exc)
            {
                Traces.Error(exc);
                throw;
            }
        }

        /// <summary>
        /// Gets the contact valued from a contact identifier
        /// </summary>
        /// <param name="contactId">The contact identifier to load on the instance</param>
        private void Load(long contactId)
        {
            try
            {
                using (OdbcConnection opened = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    opened.Open();

                    using (OdbcCommand comm = new OdbcCommand
                    {
                        Connection = opened,
                        CommandType = CommandType.Text,
                        CommandText = "" +
                                    " SELECT " +
                                    "   c.idContacto, c.idTransaccion, c.nCanal, c.sOrigen, c.sDestino, c.tFinal, d.idDocument, d.sSubject, d.bTreated " +
                                    " FROM " +
                                    "   tbContactos AS c " +
                                    "   LEFT JOIN tbContactosDoc AS d ON c.idContacto = d.idContacto " +
                                    " WHERE " +
                                    "   c.idContacto = " + contactId.ToString()
                    })
                    {

                        OdbcDataAdapter adapter = new OdbcDataAdapter(comm);
                        DataTable dt = new DataTable();
                        adapter.Fill(dt);

                        if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                        {
                            this.Load(dt.Rows[0]);
                        }
                        else
                        {
                            LoadContactDefault();
                            // The requested id is set again after the defaults, so ContactId keeps
                            // what the caller asked for even when no row exists.
                            this.ContactId = contactId;
                        }
                    }
                    opened.Close();
                }
                // This is set even when no row was found, so a missing contact is not queried
                // again on every property read.
                _contactLoaded = true;
            }
            catch (Exception exc)
            {
                Traces.Error(exc);
                throw;
            }
        }

        /// <summary>
        /// Fills a contact from a data row
        /// </summary>
        /// <param name="contact">The row to fill this element with</param>
        internal void Load(DataRow contact)
        {
            // Null nCanal gives -1, and null idDocument gives -1 and therefore an empty Document.
            // Null bTreated gives true, which is what a contact with no tbContactosDoc row yields.
            // Convert.ToString turns null text columns into empty strings. A bTreated of 0 gives
            // false, and any other number gives true.
            this.Load(System.Convert.ToInt64(contact["idTransaccion"]),
                      System.Convert.ToInt64(contact["idContacto"]),
                      contact["nCanal"] != DBNull.Value ? System.Convert.ToInt32(contact["nCanal"]) : -1,
                      System.Convert.ToString(contact["sOrigen"]),
                      System.Convert.ToString(contact["sDestino"]),
                      contact["idDocument"] != DBNull.Value ? System.Convert.ToInt64(contact["idDocument"]) : -1L,
                      System.Convert.ToString(contact["sSubject"]),
                      (contact["bTreated"] != DBNull.Value ? System.Convert.ToBoolean(System.Convert.ToInt32(contact["bTreated"])) : true));
        }

        internal void LoadContactDefault()
        {
            // Treated is false in these defaults, unlike a database contact with a null bTreated,
            // which counts as treated.
            Load(-1L, -1L, -1, "?", "?", -1L, "?", false);
        }

        internal void Load(long transactionId, long contactId, int channel, string origin, string target, long idDocument, string subject, bool treated)
        {
            // The backing field is written directly, so Treated's database update is not triggered
            // by loading.
            this._idTransaction = transactionId;
            this._treated = treated;
            this.ContactId = contactId;
            this.Channel = channel;
            this.Origin = origin;
            this.Target = target;
            // Only a positive document id builds a Document with its subject; 0 and -1 both get a
            // parameterless Document.
            this.Document = idDocument > 0 ? new Document(idDocument, subject) : new Document();
            // Marking the contact loaded here stops later getters from querying, whichever path
            // called this method.
            _contactLoaded = true;
        }

        #endregion Functionality

        #region Useless Methods
        /// <summary>
        /// These members only forward to the object implementations and are hidden from
        /// IntelliSense; with new they shadow rather than override, so results don't change with
        /// the static type used.
        /// </summary>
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

/*
 * Holds a customer's extra key/value data in memory and writes changed entries back through ODBC.
 * DicCustomerData loads every stored key and value for its customer on first access. Its indexer
 * cuts keys and values to their maximum lengths and marks new or replaced entries as changed. Save
 * then calls each CustomerData.Save, which runs the stored procedure only for entries marked
 * changed. CustomerAdditionalData exposes the entries to data binding: its Select method loads
 * them, and its Update method writes one value and saves only after that load has happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Odbc;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Configuration;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

namespace Zaltevan.Evolution.EvolutionLibrary.Models{
    /// <summary>
    /// One stored value with a dirty flag; the flag decides whether Save touches the database at
    /// all.
    /// </summary>
    internal class CustomerData{
        protected object _value;
        public bool bChanged { get; set; }

        public object Value
        {
            get { return _value; }
            set
            {
                // Both sides are typed object, so this compares references: assigning the same
                // instance changes nothing, while an equal string held in a different instance
                // still marks the entry changed.
                if (_value != value)
                {
                    bChanged = true;
                    _value = value;
                }
            }
        }

        protected CustomerData(object value)
        {
            Value = value;
            // The setter above marks any new value as changed, so the flag is reset here; a
            // freshly built entry counts as unchanged until its value is replaced.
            bChanged = false;
        }

        public CustomerData(string value)
        {
            Value = value;
            bChanged = false;            
        }

        /// <summary>
        /// Writes this entry for the given customer and key only when bChanged is set; otherwise it
        /// returns without opening a connection.
        /// </summary>
        public void Save(Int64 CustomerId,string key)
        {
            if (bChanged)
            {
                try
                {
                    using (OdbcConnection EvolutionDbConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    using (OdbcCommand EvolutionDbSqlCmd = new OdbcCommand
                    {
                        Connection = EvolutionDbConnection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{CALL sp_InsertarActualizarDatosCliente (?, ?, ?)}"
                    })
                    {
                        EvolutionDbConnection.Open();
                        EvolutionDbSqlCmd.Parameters.Add(
                            new OdbcParameter
                            {
                                ParameterName = "@idSujeto",
                                OdbcType = OdbcType.Numeric,
                                Direction = ParameterDirection.Input,
                                Value = CustomerId
                            });
                        EvolutionDbSqlCmd.Parameters.Add(
                            new OdbcParameter
                            {
                                ParameterName = "@clave",
                                OdbcType = OdbcType.VarChar,
                                Direction = ParameterDirection.Input,
                                Value = key
                            });
                        EvolutionDbSqlCmd.Parameters.Add(
                            new OdbcParameter
                            {
                                ParameterName = "@valor",
                                OdbcType = OdbcType.VarChar,
                                Direction = ParameterDirection.Input,
                                Value = Value
                            });

                        Traces.Debug("Query Customer Data: " + EvolutionDbSqlCmd.CommandText);
                        EvolutionDbSqlCmd.ExecuteNonQuery();
                        // The flag is cleared only after ExecuteNonQuery succeeds, so a failed
                        // write leaves the entry marked and a later Save tries it again.
                        bChanged = false;
                        EvolutionDbConnection.Close();
                    }
                }
                catch (Exception e)
                {
                    Traces.Error(e);
                    // Callers get a plain Exception carrying only the inner message; the original
                    // exception goes to Traces.Error first.
                    throw new Exception("Error saving customer data: " + e.Message);
                }
            }
        }

        
    }

    /// <summary>
    /// Lazily filled map from key to CustomerData for one customer; bLoaded records whether Load
    /// has filled it.
    /// </summary>
    public class DicCustomerData
    {
        private Dictionary<string, CustomerData> internalDic;
        /// <summary>
        /// Longest key and value kept; the indexer cuts input to these, and CustomerAdditionalData
        /// reports the same lengths in its field attributes.
        /// </summary>
        public const int keyMaxLen = 40;
        public const int valueMaxLen = 250;

        internal bool bLoaded;

        internal Int64 CustomerId { get; set; }

		
		public string this[string s]
		{
			get
			{
				// Load runs outside the try, so a database failure here surfaces as Load's
				// exception rather than as a null read.
				if (!bLoaded)

                    Load();
				
				try
				{
					// A missing key throws KeyNotFoundException, which is caught, so an absent key
					// reads as null. The key is cut as it was when stored.
					return Convert.ToString(internalDic[StringExtensionMethods.Substring(s, keyMaxLen)].Value);
				}
				catch
				{
					return null;
				}
			}
			set
			{
				if (!bLoaded)
                    Load();
				
				try
				{
					// The key is cut to keyMaxLen before the lookup, so a longer key finds the entry
					// that an earlier set stored under its prefix.
					s = StringExtensionMethods.Substring(s, keyMaxLen);
					// An existing key takes the new value through the Value setter, which marks it
					// changed. A new key is added with bChanged equal to bLoaded, which is true by
					// now because Load has succeeded, so the next Save writes it.
					if (internalDic.ContainsKey(s))
						internalDic[s].Value = StringExtensionMethods.Substring(value, valueMaxLen);
					else
                        internalDic.Add(s, new CustomerData(StringExtensionMethods.Substring(value, valueMaxLen)) { bChanged = bLoaded });
				}
				catch (Exception e)
				{
					// The exception is logged and rethrown unchanged, unlike Load and
					// CustomerData.Save, which wrap it.
					Traces.Error(e);
					throw;
				}
			}
		}

        internal DicCustomerData(Int64 customerId)
        {
            bLoaded = false;
            internalDic = new Dictionary<string, CustomerData>();
            CustomerId = customerId;
        }
        internal void Load()
		{
			// The dictionary is cleared before querying, so a failure leaves it empty and bLoaded
			// is not set by this call.
			internalDic.Clear();
			try
			{
                DataTable tableResults = new DataTable();

                using (OdbcConnection connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
					connection.Open();

                    OdbcCommand selectCmd = new OdbcCommand { 
                        CommandText = "Select [clave],[valor] from tbDatosCliente where [idSujeto]=?", 
                        Connection = connection, 
                        CommandType = CommandType.Text
                    };
                    selectCmd.Parameters.Add("@idSujeto", OdbcType.Numeric).Value = this.CustomerId;
                    OdbcDataAdapter sda = new OdbcDataAdapter(selectCmd);
                    sda.Fill(tableResults);
				
					// Keys from the table are added as stored, without the keyMaxLen cut the
					// indexer applies; a repeated key makes Dictionary.Add throw, which ends the
					// load through the catch below.
					foreach (DataRow customDataRow in tableResults.Rows)
                        Add(Convert.ToString(customDataRow["clave"]), new CustomerData(Convert.ToString(customDataRow["valor"])));
				
					connection.Close();
                }
				// Set only after every row is added, so a failure part way through leaves the flag
				// as it was and the next read tries the load again.
				bLoaded = true;
			}
			catch (Exception e)
			{
                Traces.Error(e);
                throw new Exception("Error loading customer data: " + e.Message);
			}
		}

        /// <summary>
        /// Each entry decides for itself whether to write. If one throws, the entries after it in
        /// this pass are not written, while those already written have their flags cleared.
        /// </summary>
        public void Save()
        {
            foreach (KeyValuePair<string, CustomerData> kvp in internalDic)
                kvp.Value.Save(CustomerId, kvp.Key);
        }
        private void Add(string str, CustomerData dc)
        {
            internalDic.Add(str, dc);
        }

        internal List<CustomerAdditionalData> GetAdditionalData()
        {
            // The list is what a page selects first, so it loads the data that an update needs.
            if (!bLoaded)
                Load();
            List<CustomerAdditionalData> toRet = new List<CustomerAdditionalData>();

            // Keys are copied to a list first; each Value is cast to string, which holds for
            // entries built by Load and the indexer.
            internalDic.Keys.ToList().ForEach(
                k => toRet.Add(new CustomerAdditionalData(k, (string)internalDic[k].Value))
            );

            return toRet;
        }

        /// <summary>
        /// These new members hide the inherited object members from editor completion for this
        /// type; each only forwards to the object version, so behaviour is unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new string ToString()
        { return base.ToString(); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        { return object.Equals(objA, objB); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Equals(object obj)
        { return base.Equals(obj); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        { return objA == objB; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new int GetHashCode()
        { return base.GetHashCode(); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType()
        { return base.GetType(); }
    }

    [DataObject]
    public class CustomerAdditionalData
    {
        /// <summary>
        /// Key is marked as primary key and identity, not nullable, up to keyMaxLen characters;
        /// Value is nullable, up to valueMaxLen.
        /// </summary>
        [DataObjectField(true, true, false, DicCustomerData.keyMaxLen)]
        public string Key { get; set; }
        [DataObjectField(false, false, true, DicCustomerData.valueMaxLen)]
        public string Value { get; set; }

        /// <summary>
        /// Data binding creates instances through this parameterless constructor before filling Key
        /// and Value.
        /// </summary>
        public CustomerAdditionalData()
            : this(null, null)
        { }
        internal CustomerAdditionalData(string key, string value)
        {
            Key = key;
            Value = value;
        }

        [DataObjectMethod(DataObjectMethodType.Select,true)]
        public static List<CustomerAdditionalData> GetCurrentCustomerAdditionalData()
        { return EvoAPI.Customer.CustomerData.GetAdditionalData(); }

        [DataObjectMethod(DataObjectMethodType.Update, true)]
        public static bool UpdateCurrentCustomerAdditionalData(CustomerAdditionalData data)
        {
            // Without a prior load, nothing is written and the call returns false. With one, the
            // indexer marks the entry changed and Save writes every changed entry for the current
            // customer.
            if (EvoAPI.Customer.CustomerData.bLoaded)
            {
                EvoAPI.Customer.CustomerData[data.Key] = data.Value;
                EvoAPI.Customer.CustomerData.Save();
                return true;
            }
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new string ToString()
        { return base.ToString(); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        { return object.Equals(objA, objB); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Equals(object obj)
        { return base.Equals(obj); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        { return objA == objB; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new int GetHashCode()
        { return base.GetHashCode(); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType()
        { return base.GetType(); }
    }
}

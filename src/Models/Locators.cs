/*
 * Keeps a customer's locators as a list ordered by position and changes them through stored
 * procedures over ODBC. Load(long) records the customer id, clears the list and refills it from
 * one query. Update, SetFirst, SetLast and Delete find their target in the current list by value,
 * pass its id to a procedure and then reload the list; Create reloads only when its insert
 * succeeds. Writes count as successful only when the procedure returns zero, and exceptions from
 * the database call are logged and turned into a false or zero result. Two static Select methods
 * expose lists to data binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltevan.Evolution.EvolutionLibrary;
using System.Web;
using System.Data.Odbc;
using System.Data;
using System.ComponentModel;
using System.Configuration;
using Dapper;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
	[DataObject()]
	public class Locators: List<Locator>
	{
		#region Private members
		/// <summary>
		/// Stays -1 until Load(long) runs; every write method reloads the list with this id, and
		/// Create also inserts under it.
		/// </summary>
		private long _customerId = -1;
		#endregion

        #region Contructors
		public Locators() { }

		/// <summary>
		/// A null sequence gives an empty list.
		/// </summary>
		internal Locators(IEnumerable<Locator> lst)
		{
			if (lst != null)
				this.AddRange(lst);
		}

        internal Locators(long customerId)
        {
        	Load(customerId);
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Copies another list's items without changing _customerId, so later reloads still use the
        /// id this instance already had.
        /// </summary>
        internal void Load(Locators lst)
		{
			Clear();
			if (lst != null)
				this.AddRange(lst);
		}	

        internal void Load(long customerId)
        {
            // The list is cleared before the query, so if the query fails the list stays empty and
            // the exception is rethrown after logging.
            Clear();
            _customerId = customerId;
            try
            {
                using (OdbcConnection Connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    Connection.Open();
                    // ORDER BY nOrden makes the list order follow the stored position column.
                    string sql = string.Format(
@"SELECT 
	IdLocalizador AS LocatorId,
	IdSujeto AS CustomerId,
	nOrden AS Position,
	IdEstado AS StateId,
	IdTipo AS TypeId,
	Localizador AS LocatorValue,
	Observaciones AS Remarks,	                                    
    IdFinal AS CallDispositionId,
	nConsecutivos AS CallDispositionsConsecutive,
    bPrincipal AS IsMain
FROM
	tbLocalizador                                                                        
WHERE
    idSujeto = {0}
ORDER BY
    nOrden", customerId);

                    // Dapper returns each row as a dynamic object whose members are the aliases
                    // above, and each row is handed to the Locator constructor.
                    foreach (var l in Connection.Query(sql))
                        this.Add(new Locator(l));
                }
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }
        }

		/// <summary>
		/// Inserts a locator for _customerId and returns its new id. It returns 0 when the input is
		/// rejected, the procedure returns non-zero, or the call throws.
		/// </summary>
		private long Create(string locatorValue, string remarks = "", bool primary = false, int typeId = 0, int stateId = 0, long? order = null)
		{
			long toRet = 0;
			long lng; //temporal, únicamente para saber si es número
            // The value must be non-blank, at most 20 characters to match the VarChar(20)
            // parameter, and parse as a long. For example, "600123456" passes and "600-123" fails
            // the parse. "99999999999999999999" has 20 characters but exceeds the long range, so
            // it is rejected without a database call.
            if (!string.IsNullOrWhiteSpace(locatorValue) && locatorValue.Length <= 20 && long.TryParse(locatorValue, out lng))
			{
				try
				{
					using (OdbcConnection EvolutionDbConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
					using (OdbcCommand EvolutionDbSqlCmd = new OdbcCommand { Connection = EvolutionDbConnection, CommandType = CommandType.StoredProcedure, CommandText = "{? = CALL sp_AltaLocalizador(?, ?, ?, ?, ?, ?, ?, ?)}" })
                    {
                        EvolutionDbConnection.Open();
                        EvolutionDbSqlCmd.Parameters.Add("@ret", OdbcType.Int);
                        EvolutionDbSqlCmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
                        EvolutionDbSqlCmd.Parameters.Add("@idSujeto", OdbcType.Numeric, 10).Value = this._customerId;
                        // A missing order is sent as DBNull rather than as 0.
                        EvolutionDbSqlCmd.Parameters.Add("@nOrden", OdbcType.Numeric, 10).Value = (order.HasValue ? order.Value : (Object)DBNull.Value);
                        EvolutionDbSqlCmd.Parameters.Add("@Localizador", OdbcType.VarChar, 20).Value = locatorValue;
                        EvolutionDbSqlCmd.Parameters.Add("@Observaciones", OdbcType.VarChar, 250).Value = remarks;
                        EvolutionDbSqlCmd.Parameters.Add("@idEstado", OdbcType.Numeric, 2).Value = stateId;
                        EvolutionDbSqlCmd.Parameters.Add("@idTipo", OdbcType.Numeric, 2).Value = typeId;
                        EvolutionDbSqlCmd.Parameters.Add("@bPrincipal", OdbcType.TinyInt).Value = primary ? 1 : 0;
						EvolutionDbSqlCmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10);
						EvolutionDbSqlCmd.Parameters["@idLocalizador"].Direction = ParameterDirection.Output;

						EvolutionDbSqlCmd.ExecuteNonQuery();
						// The output id is read and the list reloaded only when the return value
						// is 0; otherwise toRet stays 0 and the list is not refreshed.
						if (Convert.ToInt32(EvolutionDbSqlCmd.Parameters["@ret"].Value) == 0)
						{
							toRet = Convert.ToInt64(EvolutionDbSqlCmd.Parameters["@idLocalizador"].Value);
							Load(this._customerId);
						}
					}
				}
				catch (Exception ex)
				{
					Traces.Error(ex);
				}
			}
			return toRet;
		}

        /// <summary>
        /// Edits the locator whose value equals EvoAPI.Transaction.CurrentLocator; null arguments
        /// keep the stored fields.
        /// </summary>
        private bool UpdateCurrentLocator(string newLocatorValue = null, string remarks = null, bool? primary = null, int? typeId = null, int? stateId = null)
		{
			return Update(EvoAPI.Transaction.CurrentLocator, newLocatorValue, remarks, primary, typeId, stateId);
		}
		
		private bool Update(string locatorValue, string newLocatorValue = null, string remarks = null, bool? primary = null, int? typeId = null, int? stateId = null)
		{
			// Matches by value using an ordinal, case-insensitive comparison and takes the first
			// match; no match returns false without a database call.
			Locator editLocator = this.FirstOrDefault(l => l.LocatorValue.Equals(locatorValue, StringComparison.OrdinalIgnoreCase));
			if (editLocator != null)
			{
				try
				{
					using (OdbcConnection EvolutionDbConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
					using (OdbcCommand EvolutionDbSqlCmd = new OdbcCommand { Connection = EvolutionDbConnection, CommandType = CommandType.StoredProcedure, CommandText = "{? = CALL sp_ActualizaLocalizador(?, ?, ?, ?, ?, ?)}" })
                    {
                        EvolutionDbConnection.Open();
                        EvolutionDbSqlCmd.Parameters.Add("@ret", OdbcType.Int);
                        EvolutionDbSqlCmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
                        EvolutionDbSqlCmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = editLocator.LocatorId;
                        // Each null argument falls back to the locator's current field, so the
                        // procedure always receives a full set. For example, primary null with
                        // IsMain true sends 1 for bPrincipal.
                        EvolutionDbSqlCmd.Parameters.Add("@Localizador", OdbcType.VarChar, 20).Value = newLocatorValue ?? editLocator.LocatorValue;
                        EvolutionDbSqlCmd.Parameters.Add("@Observaciones", OdbcType.VarChar, 250).Value = remarks ?? editLocator.Remarks;
                        EvolutionDbSqlCmd.Parameters.Add("@idEstado", OdbcType.Numeric, 2).Value = stateId ?? editLocator.StateId;
                        EvolutionDbSqlCmd.Parameters.Add("@idTipo", OdbcType.Numeric, 2).Value = typeId ?? editLocator.TypeId;
                        EvolutionDbSqlCmd.Parameters.Add("@bPrincipal", OdbcType.TinyInt).Value = (primary??editLocator.IsMain) ? 1 : 0;

                        EvolutionDbSqlCmd.ExecuteNonQuery();
						// The reload runs whatever the return value, and the return parameter is
						// still read from the command afterwards.
						Load(this._customerId);
						// As in SetFirst, true only when the procedure returned 0.
						return Convert.ToInt32(EvolutionDbSqlCmd.Parameters["@ret"].Value) == 0;
					}
				}
				catch (Exception ex)
				{
					Traces.Error(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the locator by value as Update does and passes only its id to the procedure; the
		/// list is reloaded after the call so its order matches the table.
		/// </summary>
		private bool SetFirst(string locatorValue)
		{
			Locator editLocator = this.FirstOrDefault(l => l.LocatorValue.Equals(locatorValue, StringComparison.OrdinalIgnoreCase));
			if (editLocator != null)
			{
				try
				{
					using (OdbcConnection EvolutionDbConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
					using (OdbcCommand EvolutionDbSqlCmd = new OdbcCommand { Connection = EvolutionDbConnection, CommandType = CommandType.StoredProcedure, CommandText = "{? = CALL sp_PonerPrimeroListaLocalizadores(?)}" })
					{
						EvolutionDbConnection.Open();
						EvolutionDbSqlCmd.Parameters.Add("@ret", OdbcType.Int);
						EvolutionDbSqlCmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
						EvolutionDbSqlCmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = editLocator.LocatorId;
						EvolutionDbSqlCmd.ExecuteNonQuery();
						Load(this._customerId);
						return Convert.ToInt32(EvolutionDbSqlCmd.Parameters["@ret"].Value) == 0;
					}
				}
				catch (Exception ex)
				{
					Traces.Error(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Same lookup, call, reload and result check as SetFirst, with a different procedure.
		/// </summary>
		private bool SetLast(string locatorValue)
		{
			Locator editLocator = this.FirstOrDefault(l => l.LocatorValue.Equals(locatorValue, StringComparison.OrdinalIgnoreCase));
			if (editLocator != null)
			{
				try
				{
					using (OdbcConnection EvolutionDbConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
					using (OdbcCommand EvolutionDbSqlCmd = new OdbcCommand { Connection = EvolutionDbConnection, CommandType = CommandType.StoredProcedure, CommandText = "{? = CALL sp_PonerUltimoListaLocalizadores(?)}" })
					{
						EvolutionDbConnection.Open();
						EvolutionDbSqlCmd.Parameters.Add("@ret", OdbcType.Int);
						EvolutionDbSqlCmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
						EvolutionDbSqlCmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = editLocator.LocatorId;
						EvolutionDbSqlCmd.ExecuteNonQuery();
						Load(this._customerId);
						return Convert.ToInt32(EvolutionDbSqlCmd.Parameters["@ret"].Value) == 0;
					}
				}
				catch (Exception ex)
				{
					Traces.Error(ex);
				}
			}
			return false;
		}

		private bool DeleteCurrentLocator()
		{
			return Delete(EvoAPI.Transaction.CurrentLocator);
		}

		/// <summary>
		/// Deletes by value from the current list; a value not in the list returns false without a
		/// database call.
		/// </summary>
		private bool Delete(string locatorValue)
		{
			Locator editLocator = this.FirstOrDefault(l => l.LocatorValue.Equals(locatorValue, StringComparison.OrdinalIgnoreCase));
			if (editLocator != null)
			{
				try
				{
					using (OdbcConnection EvolutionDbConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
					using (OdbcCommand EvolutionDbSqlCmd = new OdbcCommand { Connection = EvolutionDbConnection, CommandType = CommandType.StoredProcedure, CommandText = "{? = CALL sp_BorrarLocalizador(?)}" })
					{
						EvolutionDbConnection.Open();
						EvolutionDbSqlCmd.Parameters.Add("@ret", OdbcType.Int);
						EvolutionDbSqlCmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
						EvolutionDbSqlCmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = editLocator.LocatorId;
						
						// As in Update, any call that completes reloads the list, and true only
						// when the procedure returned 0.
						EvolutionDbSqlCmd.ExecuteNonQuery();
						Load(this._customerId);
						return Convert.ToInt32(EvolutionDbSqlCmd.Parameters["@ret"].Value) == 0;
					}
				}
				catch (Exception ex)
				{
					Traces.Error(ex);
				}
			}
			return false;
		}
        #endregion

        #region Public methods
        /// <summary>
        /// Default Select method for data binding; it returns whatever list
        /// EvoAPI.Customer.Locators holds.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select,true)]
        public static Locators GetLocatorsCurrentCostumer()
        {
            return EvoAPI.Customer.Locators;
        }

        /// <summary>
        /// Builds a new list loaded from the database on every call, so each bind runs the query; a
        /// failed load rethrows from Load(long).
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select)]
        public static Locators GetCustomerLocators(long customerId)
        {
            return new Locators(customerId);
        }
        #endregion
    }
}

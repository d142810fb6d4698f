/*
 * Holds one client data value and tracks whether it changed since construction or since the last
 * successful save. Save writes the value through a stored procedure, keyed by subject id and
 * column key. It does nothing unless the value changed. Any database failure is logged and
 * rethrown as a new exception.
 */
using System;
using System.Data.Odbc;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
	class DatoCliente
	{
		#region Propiedades de clase

		protected object _value;
		public bool bChanged { get; set; }

		public object Value
		{
			get
			{
				return this._value;
			}
			set
			{
				// Only an assignment that differs from the current value raises the flag. The
				// setter never clears it; only the constructors and a successful Save do.
				if (this._value != value)
				{
					bChanged = true;
					this._value = value;
				}
			}
		}
		#endregion

		/// <summary>
		/// Constructor de la clase
		/// </summary>
		protected DatoCliente(object value)
		{
			Value = value;
			// The setter has just raised the flag for any non-null initial value, so it is cleared
			// here to treat the constructed value as unchanged.
			bChanged = false;
		}
		public DatoCliente(String value)
		{
			Value = value;
			bChanged = false;
		}

		/// <summary>
		/// Salvar datos de cliente en la tabla datoscliente, con el idsujeto
		/// que le pasamos como parámetro
		/// </summary>
		/// <param name="idSujeto">idSujeto</param>
		/// <param name="key">Columna de la tabla datosCliente donde almacenar el dato</param>
		public void Save(Int64 idSujeto, string key)
		{
			// An unchanged value skips opening a connection entirely.
			if (!this.bChanged)
			{
				return;
			}
			try
			{
				using (OdbcConnection connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
				{
					using (OdbcCommand sqlComm = new OdbcCommand() { Connection = connection, CommandType = System.Data.CommandType.StoredProcedure, CommandText = "{CALL sp_InsertarActualizarDatosCliente (?, ?, ?)}" })
					{
						connection.Open();
						sqlComm.Parameters.Add(new OdbcParameter() { ParameterName = "@idSujeto", OdbcType = OdbcType.Numeric, Direction = System.Data.ParameterDirection.Input, Value = idSujeto });
						sqlComm.Parameters.Add(new OdbcParameter() { ParameterName = "@clave", OdbcType = OdbcType.VarChar, Direction = System.Data.ParameterDirection.Input, Value = key });
						sqlComm.Parameters.Add(new OdbcParameter() { ParameterName = "@valor", OdbcType = OdbcType.VarChar, Direction = System.Data.ParameterDirection.Input, Value = Value });

						Traces.Debug("Sentencia query Datos cliente: " + sqlComm.CommandText);

						sqlComm.ExecuteNonQuery();
						// The flag is cleared only after ExecuteNonQuery returns. A failed save
						// leaves it set, so a later Save call tries again.
						this.bChanged = false;
						connection.Close();
					}
				}
			}
			catch (Exception e)
			{
				Traces.Error(e);
				// The new exception carries only the original message text; the full exception was
				// logged on the line before.
				throw new Exception("Error al guardar datos de cliente: " + e.Message);
			}
		}
	}
}

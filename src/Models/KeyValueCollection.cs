using System.Collections.Generic;
using ZALTEVAN.Comun;
using static ZALTEVAN.Comun.zaltevanCommMisc;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
	/// <summary>
	/// Class that store the current data from somekind of record in the Evolution database.
	/// We use this Class to obtain the Key/Value pair Info of an account or other record in the Evolution' DBs.
	/// </summary>
	public class KeyValueCollection
	{
		/// <summary>
		/// IdTransaccion of the current session.
		/// </summary>
		private long IdTransaccion { get; set; }

		/// <summary>
		/// Internal constructor; the collection is bound to the given transaction.
		/// </summary>
		internal KeyValueCollection(long idTransaccion)
		{
			IdTransaccion = idTransaccion;
		}

		/// <summary>
		/// A method to set a Value to a Key in the Key/Value collection of an account or record of Evolution.
		/// </summary>
		public bool SetValue(string Key, string Value)
		{
			string CodigoCausa;
			string Causa;
			// Only a return of -1 counts as failure; any other value, including zero or other
			// negatives, is reported as success.
			long ret = EvolutionLibrary.Gestion.EvoCommMisc.AsignarValorClave(IdTransaccion, Key, Value, out CodigoCausa, out Causa);
			if (ret == -1)
			{
				Traces.Error(string.Format("KeyValueCollection - SetValue Error [CodeCause:{0}, Causa:{1}]", CodigoCausa, Causa));
				return false;
			}
			return true;
		}

		/// <summary>
		/// A method to get the Value of a Key in the Key/Value collection of an account or record of Evolution.
		/// </summary>
		public bool GetValue(string Key, out string Value)
		{
			string CodigoCausa;
			string Causa;
			// Value is whatever the call leaves in the out parameter, and it is passed through
			// unchanged even when the call fails.
			long ret = EvolutionLibrary.Gestion.EvoCommMisc.ObtenerValorClave(IdTransaccion, Key, out Value, out CodigoCausa, out Causa);
			if (ret == -1)
			{
				Traces.Error(string.Format("KeyValueCollection - GetValue Error [CodeCause:{0}, Causa:{1}]", CodigoCausa, Causa));
				return false;
			}
			return true;
		}

		/// <summary>
		/// A method to get all the collection in the Key/Value collection of an account or record of Evolution for Keys that begin with the value of the parameter KeysRoot.
		/// </summary>
		public bool GetCollection(string KeysRoot, out Dictionary<string, string> KeyValueCollection)
		{
			ObtenerGrupoValoresData datos;
			// Callers get an empty dictionary rather than null when the lookup fails, so they can
			// iterate without a null check.
			KeyValueCollection = new Dictionary<string, string>();
			string codigoCausa;
			string causa;
			long ret = EvolutionLibrary.Gestion.EvoCommMisc.ObtenerGrupoValores(IdTransaccion, KeysRoot, out datos, out codigoCausa, out causa);
			if (ret == -1)
			{
				Traces.Error(string.Format("KeyValueCollection - GetCollection Error [CodeCause:{0}, Causa:{1}]", codigoCausa, causa));
				return false;
			}
			// On success the dictionary from the result is handed over as is, so it can be null if
			// the result holds none.
			KeyValueCollection = datos.dicValorClave;
			return true;
		}
	}
}

/*
 * Holds one row of final settings taken from a dynamic record. Decimal numeric columns are
 * converted to long or int, and database nulls become null. It also tests whether its IdFinal
 * appears in a filter given as a list or as a string.
 */
namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
	using System;
	using System.Collections.Generic;
	using ExtensionMethods;

	public class Final
	{
		/// <summary>
		/// Campanya del final
		/// </summary>
		public long IdCampanya { get; internal set; }
		/// <summary>
		/// Id Final
		/// </summary>
		public long IdFinal { get; internal set; }
		/// <summary>
		/// descripció final
		/// </summary>
		public string Descripcion { get; internal set; }
		/// <summary>
		/// Codiguió
		/// </summary>
		public int ClaseFinal { get; internal set; }
		public int Contactado { get; internal set; }
		/// <summary>
		/// Planificació
		/// </summary>
		public int PlanificacionAgente { get; internal set; }
		/// <summary>
		/// Minuts
		/// </summary>
		public long Minutos { get; internal set; }
		/// <summary>
		/// Max Contactos
		/// </summary>
		public long? MaxContactos { get; internal set; }
		/// <summary>
		/// Gestio de localizador
		/// </summary>
		public int GestionLocalizadores { get; internal set; }

		/// <summary>
		/// A null record leaves every property at its default value.
		/// </summary>
		internal Final(dynamic final)
		{
			Load(final);
		}
		
		internal void Load(dynamic final)
		{
			if (final != null)
			{
				// The arguments are dynamic, so this call binds at runtime to the nine-parameter
				// overload. Each member must convert to decimal or object, or the runtime binder
				// throws.
				this.Load(
					final.IdCampanya,
					final.IdFinal,
					final.Descripcion,
					final.ClaseFinal,
					final.Contactado,
					final.PlanificacionAgente,
					final.Minutos,
					final.MaxContactos,
					final.GestionLocalizadores);
			}
		}

		internal void Load(decimal idCampanya, decimal idFinal, object descripcion, decimal claseFinal, decimal contactado, decimal planificacionAgente, decimal minutos, object maxContactos, decimal gestionLocalizadores)
		{
			IdCampanya = (long)idCampanya;
			IdFinal = (long)idFinal;
			// DBNull becomes null; any other value is cast to string and throws if it is not one.
			Descripcion = (descripcion == System.DBNull.Value ? null : (string)descripcion);
			ClaseFinal = (int)claseFinal;
			Contactado = (int)contactado;
			PlanificacionAgente = (int)planificacionAgente;
			Minutos = (long)minutos;
			// A non-null value is unboxed as decimal before narrowing to long, so the column must
			// arrive as a boxed decimal.
			MaxContactos = (maxContactos == System.DBNull.Value ? (long?)null : (long)(decimal)maxContactos);
			GestionLocalizadores = (int)gestionLocalizadores;
		}

		public bool In(string filtro)
		{
			// A null, empty or whitespace filter matches every final.
			if (string.IsNullOrWhiteSpace(filtro))
			{
				return true;
			}
			return this.In(filtro.ToListOfInt64());
		}

		public bool In(List<long> lstIdFinal)
		{
			// A null list also means no filter, whereas an empty list matches nothing.
			if (lstIdFinal == null)
			{
				return true;
			}
			return lstIdFinal.Contains(IdFinal);
		}
	}
}

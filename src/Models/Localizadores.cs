/*
 * Holds one subject's locators as an in-memory list that mirrors that subject's tbLocalizador
 * rows, ordered by nOrden. Load(long) records the subject id and fills the list through a Dapper
 * query. The private write methods (create, update, move first or last, delete) each open their
 * own ODBC connection and run one stored procedure, then reload through Load(_idSujeto). Update,
 * SetFirst, SetLast and Delete find their target by a case-insensitive match on LocalizadorValue
 * in the current list, so the list must be loaded before they can act. The static members expose
 * the list to a data-bound grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using Dapper;

namespace Zaltevan.Evolution.EvolutionLibrary.Models {
    /// <summary>
    /// DataObject, together with the DataObjectMethod attributes on the static members, lets data
    /// source designers find the select, insert, update and delete methods for a grid.
    /// </summary>
    [DataObject]
    public class Localizadores : List<Localizador> {
        /// <summary>
        /// Stays -1 until Load(long) runs, and Load(Localizadores) leaves it unchanged. Create
        /// sends this id, and every write method reloads with it, so an instance built with the
        /// parameterless or list constructor still uses -1.
        /// </summary>
        private long _idSujeto = -1;

        public Localizadores() { }

        /// <summary>
        /// A null sequence gives an empty list.
        /// </summary>
        internal Localizadores(IEnumerable<Localizador> lst) {
            if (lst != null) {
                AddRange(lst);
            }
        }

        internal Localizadores(long idSujeto) {
            Load(idSujeto);
        }

        internal void Load(Localizadores lst) {
            Clear();
            if (lst != null) {
                AddRange(lst);
            }
        }

        internal void Load(long idSujeto) {
            // Clearing first means a failed query leaves the list empty or partly filled, never
            // holding an earlier subject's rows.
            Clear();
            // Set before the query, so later writes and reloads target this subject even if this
            // load throws.
            _idSujeto = idSujeto;
            // The id is a long, so the formatted text holds only digits and maybe a minus sign.
            // The aliases rename columns such as nOrden to Orden and bPrincipal to IsPrincipal for
            // the dynamic rows handed to Localizador's constructor.
            string sql = string.Format(
                @"SELECT 
	                                    IdLocalizador,
	                                    IdSujeto,
	                                    nOrden AS Orden,
	                                    IdEstado,
	                                    IdTipo,
	                                    Localizador as LocalizadorValue,
	                                    Observaciones,	                                    
                                        IdFinal,
	                                    nConsecutivos AS FinalesConsecutivos,
                                        bPrincipal AS IsPrincipal
                                    FROM
	                                    tbLocalizador                                                                        
                                    WHERE
                                        idSujeto = {0}
                                    ORDER BY
                                        nOrden", idSujeto);

            try {
                using (var conn = new OdbcConnection(Configuration.EvolutionDbConnectionString)) {
                    conn.Open();

                    // Dapper's untyped Query returns dynamic rows whose members are the aliased
                    // column names.
                    IEnumerable<dynamic> rows = conn.Query(sql);

                    foreach (dynamic row in rows) {
                        Add(new Localizador(row));
                    }
                }
            } catch (Exception ex) {
                Traces.Error(ex);
                // Unlike the write methods, load errors are logged and rethrown. When a write
                // method reloads, the call sits inside that method's try, so a failure there is
                // logged twice and becomes a false or 0 result.
                throw;
            }
        }

        /// <summary>
        /// Returns the new IdLocalizador, or 0 when validation fails, the procedure returns a
        /// nonzero code, or any exception occurs (logged, not rethrown). A null orden sends DBNull,
        /// leaving the position to the procedure.
        /// </summary>
        private long Create(string localizadorValue, string observaciones = "", bool principal = false, int idTipo = 0, int idEstado = 0, long? orden = null) {
            long ret = 0;
            long x;

            // Example: "600123456" passes, and so does "-12", since long.TryParse accepts a sign.
            // "91-555" fails parsing, and a 21-digit value fails on length; either way no database
            // call is made.
            if (!string.IsNullOrWhiteSpace(localizadorValue) && localizadorValue.Length <= 20 && long.TryParse(localizadorValue, out x)) {
                try {
                    using (
                        OdbcConnection sqlConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    using (OdbcCommand cmd = new OdbcCommand {
                        Connection = sqlConnection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{? = CALL sp_AltaLocalizador(?, ?, ?, ?, ?, ?, ?, ?)}",
                    }) {
                        sqlConnection.Open();

                        // ODBC binds parameters by position, not by name, so this return value
                        // must be added first to match the leading ? of the call escape. The rest
                        // must follow the procedure's argument order.
                        cmd.Parameters.Add("@ret", OdbcType.Int);
                        cmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
                        cmd.Parameters.Add("@idSujeto", OdbcType.Numeric, 10).Value = _idSujeto;
                        cmd.Parameters.Add("@nOrden", OdbcType.Numeric, 10).Value = (orden.HasValue ? orden.Value : (object)DBNull.Value);
                        cmd.Parameters.Add("@Localizador", OdbcType.VarChar, 20).Value = localizadorValue;
                        cmd.Parameters.Add("@Observaciones", OdbcType.VarChar, 250).Value = observaciones;
                        cmd.Parameters.Add("@idEstado", OdbcType.Numeric, 2).Value = idEstado;
                        cmd.Parameters.Add("@idTipo", OdbcType.Numeric, 2).Value = idTipo;
                        // The bool becomes 0 or 1 for the TinyInt column.
                        cmd.Parameters.Add("@bPrincipal", OdbcType.TinyInt).Value = (principal ? 1 : 0);
                        // Output parameter that receives the new key; it is read only when the
                        // return code is 0.
                        cmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10);
                        cmd.Parameters["@idLocalizador"].Direction = ParameterDirection.Output;

                        cmd.ExecuteNonQuery();
                        
                        // Any nonzero code leaves ret at 0 and skips the reload.
                        if (Convert.ToInt32(cmd.Parameters["@ret"].Value) == 0) {
                            ret = Convert.ToInt64(cmd.Parameters["@idLocalizador"].Value);
                            // ret is assigned before reloading, so if the reload throws, the catch
                            // logs it and the new id is still returned.
                            Load(_idSujeto);
                        }
                        
                    }
                } catch (Exception ex) {
                    Traces.Error(ex);
                }
            }

            return ret;
        }

        /// <summary>
        /// Targets the locator named by Gestion.Transaccion.LocalizadorActual; null arguments keep
        /// that locator's current values.
        /// </summary>
        private bool UpdateLocalizadorActual(string newLocalizadorValue = null, string observaciones = null, bool? principal = null, int? idTipo = null, int? idEstado = null) {
            return Update(Gestion.Transaccion.LocalizadorActual, newLocalizadorValue, observaciones, principal, idTipo, idEstado);
        }

        /// <summary>
        /// Each null argument falls back to the loaded locator's value. Example:
        /// Update("600123456", observaciones: "x") resends the same value, state, type and
        /// principal flag with only the observations changed. newLocalizadorValue gets none of the
        /// digit or length checks that Create applies.
        /// </summary>
        private bool Update(string localizadorValue, string newLocalizadorValue = null, string observaciones = null, bool? principal = null, int? idTipo = null, int? idEstado = null) {            
            // Takes the first case-insensitive match; if none exists, the method returns false
            // without touching the database.
            Localizador loc = this.FirstOrDefault(l => l.LocalizadorValue.Equals(localizadorValue, StringComparison.OrdinalIgnoreCase));

            if (loc != null) {
                try {
                    using (
                        OdbcConnection sqlConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    using (OdbcCommand cmd = new OdbcCommand {
                        Connection = sqlConnection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{? = CALL sp_ActualizaLocalizador(?, ?, ?, ?, ?, ?)}",
                    }) {
                        sqlConnection.Open();

                        cmd.Parameters.Add("@ret", OdbcType.Int);
                        cmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
                        cmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = loc.IdLocalizador;
                        // Parameter order must match sp_ActualizaLocalizador's arguments, as ODBC
                        // binds by position.
                        cmd.Parameters.Add("@Localizador", OdbcType.VarChar, 20).Value = newLocalizadorValue ?? loc.LocalizadorValue;
                        cmd.Parameters.Add("@Observaciones", OdbcType.VarChar, 250).Value = observaciones ?? loc.Observaciones;
                        cmd.Parameters.Add("@idEstado", OdbcType.Numeric, 2).Value = idEstado ?? loc.IdEstado;
                        cmd.Parameters.Add("@idTipo", OdbcType.Numeric, 2).Value = idTipo ?? loc.IdTipo;
                        cmd.Parameters.Add("@bPrincipal", OdbcType.TinyInt).Value = ((principal ?? loc.IsPrincipal) ? 1 : 0);

                        cmd.ExecuteNonQuery();

                        // The reload runs before the return code is read, so the list is refreshed
                        // even when the procedure reports failure.
                        Load(_idSujeto);

                        // As in SetFirst, success requires return code 0.
                        return Convert.ToInt32(cmd.Parameters["@ret"].Value) == 0;
                    }
                } catch (Exception ex) {
                    Traces.Error(ex);
                }
            }

            return false;
        }
        
        /// <summary>
        /// Asks sp_PonerPrimeroListaLocalizadores to reorder by id. The reload then shows the new
        /// position through the ORDER BY nOrden in Load.
        /// </summary>
        private bool SetFirst(string localizadorValue) {
            Localizador loc = this.FirstOrDefault(l => l.LocalizadorValue.Equals(localizadorValue, StringComparison.OrdinalIgnoreCase));

            if (loc != null) {
                try {
                    using (
                        OdbcConnection sqlConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    using (OdbcCommand cmd = new OdbcCommand {
                        Connection = sqlConnection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{? = CALL sp_PonerPrimeroListaLocalizadores(?)}",
                    }) {
                        sqlConnection.Open();

                        cmd.Parameters.Add("@ret", OdbcType.Int);
                        cmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
                        cmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = loc.IdLocalizador;

                        // A thrown error skips the reload and is logged by the catch, giving
                        // false.
                        cmd.ExecuteNonQuery();

                        Load(_idSujeto);

                        // Success here requires return code 0, as in Update and Delete.
                        return Convert.ToInt32(cmd.Parameters["@ret"].Value) == 0;
                    }
                } catch (Exception ex) {
                    Traces.Error(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Mirror of SetFirst using sp_PonerUltimoListaLocalizadores; lookup, reload and result
        /// rules are the same.
        /// </summary>
        private bool SetLast(string localizadorValue) {
            Localizador loc = this.FirstOrDefault(l => l.LocalizadorValue.Equals(localizadorValue, StringComparison.OrdinalIgnoreCase));

            if (loc != null) {
                try {
                    using (
                        OdbcConnection sqlConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    using (OdbcCommand cmd = new OdbcCommand {
                        Connection = sqlConnection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{? = CALL sp_PonerUltimoListaLocalizadores(?)}",
                    }) {
                        sqlConnection.Open();

                        cmd.Parameters.Add("@ret", OdbcType.Int);
                        cmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
                        cmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = loc.IdLocalizador;

                        cmd.ExecuteNonQuery();

                        Load(_idSujeto);

                        // The list is already reloaded here, whatever code the procedure returned.
                        return Convert.ToInt32(cmd.Parameters["@ret"].Value) == 0;
                    }
                } catch (Exception ex) {
                    Traces.Error(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the locator named by Gestion.Transaccion.LocalizadorActual, if the current list
        /// holds it.
        /// </summary>
        private bool DeleteLocalizadorActual() {
            return Delete(Gestion.Transaccion.LocalizadorActual);
        }

        /// <summary>
        /// Only the matched locator's IdLocalizador is sent. The value string serves solely to find
        /// it in the loaded list.
        /// </summary>
        private bool Delete(string localizadorValue) {
            Localizador loc = this.FirstOrDefault(l => l.LocalizadorValue.Equals(localizadorValue, StringComparison.OrdinalIgnoreCase));

            if (loc != null) {
                try {
                    using (
                        OdbcConnection sqlConnection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    using (OdbcCommand cmd = new OdbcCommand {
                        Connection = sqlConnection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{? = CALL sp_BorrarLocalizador(?)}",
                    }) {
                        sqlConnection.Open();

                        cmd.Parameters.Add("@ret", OdbcType.Int);
                        cmd.Parameters["@ret"].Direction = ParameterDirection.ReturnValue;
                        cmd.Parameters.Add("@idLocalizador", OdbcType.Numeric, 10).Value = loc.IdLocalizador;

                        cmd.ExecuteNonQuery();

                        Load(_idSujeto);

                        // As in Update, success requires return code 0.
                        return Convert.ToInt32(cmd.Parameters["@ret"].Value) == 0;
                    }
                } catch (Exception ex) {
                    Traces.Error(ex);
                }
            }

            return false;
        }

        #region "Métodos para la rejilla"
        
        /// <summary>
        /// Returns the instance held by Gestion.Cliente rather than loading a new one, so the grid
        /// sees whatever that instance last loaded.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select, true)]
        public static Localizadores GetLocalizadoresClienteActual() {
            return Gestion.Cliente.Localizadores;
        }

        /// <summary>
        /// Builds and loads a new list per call. Errors from Load propagate to the grid here
        /// instead of being swallowed.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select, false)]
        public static Localizadores GetLocalizadoresCliente(long idSujeto) {
            return new Localizadores(idSujeto);
        }

        /// <summary>
        /// EditorBrowsable hides this from IntelliSense. Its body is empty, so a grid delete routed
        /// here changes nothing.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Delete, true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Delete_NoImplementado(object o) { }

        /// <summary>
        /// Parameter names mirror the query's aliases so the grid can bind its fields by name. The
        /// body is empty, so nothing is stored.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Insert, true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Insert_NoImplementado(long? idLocalizador, long? idSujeto, long? orden, int? idEstado, int? idTipo, string localizadorValue, string observaciones, long? idFinal, int? finalesConsecutivos, bool? isPrincipal) { }

        /// <summary>
        /// Same binding shape as the insert method, and likewise with an empty body.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Update, true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Update_NoImplementado(long? idLocalizador, long? idSujeto, long? orden, int? idEstado, int? idTipo, string localizadorValue, string observaciones, long? idFinal, int? finalesConsecutivos, bool? isPrincipal) { }

        #endregion
    }
}

/*
 * Creates or updates client rows in CLIENTES for a campaign over ODBC, and reads a campaign's
 * clients back. AltaCliente is the write path: it rejects a missing first name or first surname,
 * sizes the text fields, and then calls one of two stored procedures. It calls sp_AltaSujeto when
 * no original id is given, which hands the generated id back through the ref argument, and
 * sp_newSujeto when an original id is given. It then runs a plain UPDATE on the returned idSujeto
 * for the columns the chosen procedure does not take. Reads go through Dapper, and each dynamic
 * row is wrapped in a Cliente; the "current campaign" variants take the campaign from
 * Gestion.Campanya. Each database method opens its own connection from
 * Configuration.EvolutionDbConnectionString, logs any exception with Traces.Error and rethrows it.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Collections.Generic;
using Dapper;
using System.Linq;
using System.Linq.Expressions;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using Zaltevan.Evolution.EvolutionLibrary.Models;
using ZALTEVAN.Evolution.Types.TZ;
using ZALTEVAN.Evolution.Types;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// The DataObject attribute lets design-time data-source tools list this class, and the
    /// DataObjectMethod attributes below mark which methods they offer for select, insert, update
    /// and delete.
    /// </summary>
    [System.ComponentModel.DataObject]
    public static class Clientes
    {

        #region Public Methods

        /// <summary>
        /// Returns the client's idSujeto, or -1 when nombre or apellido1 is null or whitespace.
        /// idOriginal is in/out: blank means a new client, and the id generated by sp_AltaSujeto is
        /// written back to the caller. Otherwise the given value identifies the client for
        /// sp_newSujeto. localizableDesde, localizableHasta and canalPreferencial default to 0,
        /// 2400 and 0 rather than null. Those defaults are sent to the procedure unless the caller
        /// passes null explicitly.
        /// </summary>
        public static long AltaCliente(
            long idCampanya, string segmento, ref string idOriginal,
            string nombre, string apellido1, string apellido2 = null, int? tipId = null, string direccion = null, string poblacion = null,
            string codigoPostal = null, string provincia = null, string pais = null, string telefono = null, string telefono2 = null,
            string fax = null, string email = null, string email2 = null, string movil = null, string movil2 = null, DateTime? fechaNacimiento = null,
            DateTime? fechaAlta = null, int? idIdioma = null, string observaciones = null, int? localizableDesde = 0, int? localizableHasta = 2400,
            string dni = null, string nombreCompleto = null, string empresa = null, string sexo = null, int? canalPreferencial = 0,
            string texto1 = null, string texto2 = null, string texto3 = null, long? num1 = null, long? num2 = null, long? num3 = null, TZShift timeZone = null
            )
        {
            // Starts at -1, the same value used to report rejected input, so the follow-up UPDATE
            // below is skipped whenever the id stays or comes back as -1.
            long idSujeto = -1;

            // Rejecting the input returns before anything is sized or written, so idOriginal still
            // holds the caller's value.
            if (string.IsNullOrWhiteSpace(nombre) || string.IsNullOrWhiteSpace(apellido1))
            {
                return (-1);
            }

            // segmento is sized against a fixed 100 rather than an AtributosCliente entry, unlike
            // the other text fields below.
            segmento = StringExtensionMethods.Substring(segmento, 100);
            // Because idOriginal is passed by ref, the caller sees the sized value even on the
            // update branch, where no procedure rewrites it.
            idOriginal = StringExtensionMethods.Substring(idOriginal, AtributosCliente.IdOriginal.Size());
            nombre = StringExtensionMethods.Substring(nombre, AtributosCliente.Nombre.Size());
            apellido1 = StringExtensionMethods.Substring(apellido1, AtributosCliente.Apellido1.Size());
            apellido2 = StringExtensionMethods.Substring(apellido2, AtributosCliente.Apellido2.Size());
            direccion = StringExtensionMethods.Substring(direccion, AtributosCliente.Direccion.Size());
            poblacion = StringExtensionMethods.Substring(poblacion, AtributosCliente.Poblacion.Size());
            codigoPostal = StringExtensionMethods.Substring(codigoPostal, AtributosCliente.CodigoPostal.Size());
            provincia = StringExtensionMethods.Substring(provincia, AtributosCliente.Provincia.Size());
            pais = StringExtensionMethods.Substring(pais, AtributosCliente.Pais.Size());
            telefono = StringExtensionMethods.Substring(telefono, AtributosCliente.Telefono.Size());
            telefono2 = StringExtensionMethods.Substring(telefono2, AtributosCliente.Telefono2.Size());
            fax = StringExtensionMethods.Substring(fax, AtributosCliente.Fax.Size());
            email = StringExtensionMethods.Substring(email, AtributosCliente.Email.Size());
            email2 = StringExtensionMethods.Substring(email2, AtributosCliente.Email2.Size());
            movil = StringExtensionMethods.Substring(movil, AtributosCliente.Movil.Size());
            movil2 = StringExtensionMethods.Substring(movil2, AtributosCliente.Movil2.Size());
            observaciones = StringExtensionMethods.Substring(observaciones, AtributosCliente.Observaciones.Size());
            dni = StringExtensionMethods.Substring(dni, AtributosCliente.Dni.Size());
            nombreCompleto = StringExtensionMethods.Substring(nombreCompleto, AtributosCliente.NombreCompleto.Size());
            empresa = StringExtensionMethods.Substring(empresa, AtributosCliente.Empresa.Size());
            sexo = StringExtensionMethods.Substring(sexo, AtributosCliente.Sexo.Size());
            texto1 = StringExtensionMethods.Substring(texto1, AtributosCliente.Texto1.Size());
            texto2 = StringExtensionMethods.Substring(texto2, AtributosCliente.Texto2.Size());
            texto3 = StringExtensionMethods.Substring(texto3, AtributosCliente.Texto3.Size());
            // A null timeZone leaves idTimeZoneShift null, and both procedures then receive DBNull
            // for @IdTimeZoneShift through Parameter.
            var idTimeZoneShift = timeZone?.Id.Value();
            // Records which procedure was used, because the follow-up UPDATE has to fill different
            // columns depending on it.
            bool idOriginalRecibido = false;
            // A null, empty or whitespace-only idOriginal counts as "no id" and leads to the
            // insert procedure. Any other value, after sizing, is passed to sp_newSujeto as the
            // key of the client.
            if (string.IsNullOrWhiteSpace(idOriginal))
            {
                // haz un alta nueva
                idSujeto = Clientes.sp_AltaSujeto(
                    idCampanya, ref idOriginal, nombre, apellido1, apellido2, direccion, poblacion, codigoPostal, provincia, pais, idIdioma, telefono, fax, localizableDesde, localizableHasta,
                    email, email2, movil, movil2, segmento, dni, canalPreferencial, observaciones, idTimeZoneShift
                );
            }
            else
            {
                // haz un update
                idSujeto = Clientes.sp_newSujeto(
                    idCampanya, idOriginal, nombre, apellido1, apellido2, direccion, poblacion, codigoPostal, provincia, pais, idIdioma, telefono, fax, localizableDesde, localizableHasta,
                    email, email2, movil, movil2, segmento, idTimeZoneShift
                );
                // sp_newSujeto takes neither dni, observaciones nor the preferred channel, so this
                // flag makes the UPDATE below write those three columns instead.
                idOriginalRecibido = true;
            }

            // The follow-up UPDATE covers the fields neither procedure accepts: TIPID, TELEFONO2,
            // the two dates, full name, company, sex, TEXTO1 to TEXTO3 and NUM1 to NUM3. On the
            // update branch it also covers dni, observaciones and preferred channel.
            if (idSujeto != -1)
            {
                // comprobar les que no s'actualitzen amb els SP.
                try
                {
                    // Builds the SET list from only the fields the caller supplied, so a field
                    // left null or blank keeps whatever value the row already has instead of being
                    // cleared.
                    var strUpdate = new System.Text.StringBuilder();

                    // Example: tipId = 5, empresa = "X" and nothing else gives
                    // "TIPID=?,sEmpresa=?,", which is trimmed below to "TIPID=?,sEmpresa=?". The
                    // command becomes UPDATE CLIENTES SET TIPID=?,sEmpresa=? WHERE idSujeto = ?,
                    // with values 5, "X" and the id bound in that order.
                    strUpdate.Append(tipId.HasValue ? "TIPID=?," : "");
                    strUpdate.Append(!string.IsNullOrWhiteSpace(telefono2) ? "TELEFONO2=?," : "");
                    strUpdate.Append(fechaNacimiento.HasValue ? "FECHA_NACIMIENTO=?," : "");
                    strUpdate.Append(fechaAlta.HasValue ? "FECHA_ALTA=?," : "");
                    strUpdate.Append(!string.IsNullOrWhiteSpace(nombreCompleto) ? "sNombreCompleto=?," : "");
                    strUpdate.Append(!string.IsNullOrWhiteSpace(empresa) ? "sEmpresa=?," : "");
                    strUpdate.Append(!string.IsNullOrWhiteSpace(sexo) ? "cSexo=?," : "");
                    strUpdate.Append(!string.IsNullOrWhiteSpace(texto1) ? "TEXTO1=?," : "");
                    strUpdate.Append(!string.IsNullOrWhiteSpace(texto2) ? "TEXTO2=?," : "");
                    strUpdate.Append(!string.IsNullOrWhiteSpace(texto3) ? "TEXTO3=?," : "");
                    strUpdate.Append(num1.HasValue ? "NUM1=?," : "");
                    strUpdate.Append(num2.HasValue ? "NUM2=?," : "");
                    strUpdate.Append(num3.HasValue ? "NUM3=?," : "");
                    // These three columns only join the UPDATE on the sp_newSujeto branch, because
                    // sp_AltaSujeto already received dni, canalPreferencial and observaciones as
                    // parameters. Since canalPreferencial defaults to 0, on that branch it is
                    // written unless the caller passes null.
                    strUpdate.Append(idOriginalRecibido && !string.IsNullOrWhiteSpace(dni) ? "sDni=?," : "");
                    strUpdate.Append(idOriginalRecibido && !string.IsNullOrWhiteSpace(observaciones) ? "OBSERVACIONES=?," : "");
                    strUpdate.Append(idOriginalRecibido && canalPreferencial.HasValue ? "nCanalPreferencial=?," : "");

                    // When nothing optional was supplied the builder is empty, and no UPDATE is
                    // issued at all, not even one with an empty SET.
                    if (strUpdate.Length > 0)
                    {
                        // Drops the trailing comma left by the last fragment appended.
                        var query = strUpdate.Remove(strUpdate.Length - 1, 1).ToString();

                        // This UPDATE uses a connection of its own, separate from the one the
                        // stored procedure ran on.
                        using (var conn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                        {
                            using (var command = new OdbcCommand()
                            {
                                Connection = conn,
                                CommandType = CommandType.Text,
                                CommandText = " UPDATE CLIENTES SET " + query + " WHERE idSujeto = ?"
                            })
                            {
                                // ODBC binds "?" markers by position, not by name, so each
                                // parameter below must be added under the same condition and in
                                // the same order as its fragment above. Adding, removing or
                                // reordering one side alone shifts every later value into the
                                // wrong column.
                                if (tipId.HasValue)
                                {
                                    command.Parameters.Add("@TIPID", OdbcType.Int).Value = tipId;
                                }

                                // TELEFONO2 reaches the table only here, because neither stored
                                // procedure has a parameter for it.
                                if (!string.IsNullOrWhiteSpace(telefono2))
                                {
                                    command.Parameters.Add("@TELEFONO2", OdbcType.NVarChar).Value = telefono2;

                                }

                                if (fechaNacimiento.HasValue)
                                {
                                    command.Parameters.Add("@FECHA_NACIMIENTO", OdbcType.DateTime).Value = fechaNacimiento;
                                }

                                if (fechaAlta.HasValue)
                                {
                                    command.Parameters.Add("@FECHA_ALTA", OdbcType.DateTime).Value = fechaAlta;
                                }

                                if (!string.IsNullOrWhiteSpace(nombreCompleto))
                                {
                                    command.Parameters.Add("@sNombreCompleto", OdbcType.NVarChar).Value = nombreCompleto;

                                }

                                if (!string.IsNullOrWhiteSpace(empresa))
                                {
                                    command.Parameters.Add("@sEmpresa", OdbcType.NVarChar).Value = empresa;

                                }

                                if (!string.IsNullOrWhiteSpace(sexo))
                                {
                                    command.Parameters.Add("@cSexo", OdbcType.NVarChar).Value = sexo;

                                }

                                if (!string.IsNullOrWhiteSpace(texto1))
                                {
                                    command.Parameters.Add("@TEXTO1", OdbcType.NVarChar).Value = texto1;

                                }

                                if (!string.IsNullOrWhiteSpace(texto2))
                                {
                                    command.Parameters.Add("@TEXTO2", OdbcType.NVarChar).Value = texto2;

                                }

                                if (!string.IsNullOrWhiteSpace(texto3))
                                {
                                    command.Parameters.Add("@TEXTO3", OdbcType.NVarChar).Value = texto3;

                                }

                                // NUM1 to NUM3 are written only when they have a value, so passing
                                // null leaves the stored number untouched rather than clearing it.
                                if (num1.HasValue)
                                {
                                    command.Parameters.Add("@NUM1", OdbcType.Int).Value = num1;

                                }

                                if (num2.HasValue)
                                {
                                    command.Parameters.Add("@NUM2", OdbcType.Int).Value = num2;

                                }

                                if (num3.HasValue)
                                {
                                    command.Parameters.Add("@NUM3", OdbcType.Int).Value = num3;

                                }

                                // These three conditions repeat the ones used to build the SET
                                // list. They have to stay identical to them for the parameter
                                // count to match the markers.
                                if (idOriginalRecibido && !string.IsNullOrWhiteSpace(dni))
                                {
                                    command.Parameters.Add("@sDni", OdbcType.NVarChar).Value = dni;

                                }

                                if (idOriginalRecibido && !string.IsNullOrWhiteSpace(observaciones))
                                {
                                    command.Parameters.Add("@OBSERVACIONES", OdbcType.NVarChar).Value = observaciones;

                                }

                                if (idOriginalRecibido && canalPreferencial.HasValue)
                                {
                                    command.Parameters.Add("@nCanalPreferencial", OdbcType.Int).Value = canalPreferencial;

                                }
                                // Added last because the WHERE clause's marker comes after all the
                                // SET markers.
                                command.Parameters.Add("@idSujeto", OdbcType.Int).Value = idSujeto;

                                conn.Open();
                                command.ExecuteNonQuery();
                                conn.Close();
                            }
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Logs and rethrows, so the caller gets the exception and no id. By then the
                    // procedure call has already finished and written its part.
                    Traces.Error(ex);
                    throw;
                }
            }
            // On success this is the id reported by whichever procedure ran.
            return idSujeto;
        }

        private static long sp_AltaSujeto(
            long idCampanya, ref string sIdOriginal, string sNombre, string sApellido1, string sApellido2, string sDireccion, string sPoblacion, string sCodPostal,
            string sProvincia, string sPais, int? nIdioma, string sTelefono, string sFax, int? iLlamarDesde, int? iLlamarHasta, string sEmail, string sEmail2, string sMovil,
            string sMovil2, string sSegmento, string sDni, int? iCanalPref, string sObs, long? IdTimeZoneShift
        )
        {
            // The initial 0 is only the value bound to the @IdSujeto output parameter; the result
            // always comes from that parameter after the call.
            long idSujeto = 0;

            try
            {
                using (var connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    // Uses ODBC call-escape syntax with 27 positional markers, one per parameter
                    // added below. The markers are bound in the order the parameters are added,
                    // and their names only serve to read the outputs back.
                    using (var cmd = new OdbcCommand()
                    {
                        Connection = connection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{CALL sp_AltaSujeto (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)}"
                    })
                    {
                        // The connection is opened before the parameters are built; execution only
                        // needs it open by ExecuteNonQuery.
                        connection.Open();

                        cmd.Parameters.Add(Parameter("@idCampanya", idCampanya, OdbcType.Numeric, ParameterDirection.Input));
                        // @nOrigen and @nLista are always sent as 0; no caller value reaches them.
                        cmd.Parameters.Add(Parameter("@nOrigen", 0, OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nLista", 0, OdbcType.Numeric, ParameterDirection.Input));
                        // String output parameters need a Size so the driver reserves a buffer. It
                        // uses the same IdOriginal size that AltaCliente applies to the incoming
                        // idOriginal.
                        cmd.Parameters.Add(new OdbcParameter()
                        {
                            ParameterName = "@idOriginal",
                            OdbcType = OdbcType.VarChar,
                            Direction = ParameterDirection.Output,
                            Value = "",
                            Size = AtributosCliente.IdOriginal.Size()
                        });
                        cmd.Parameters.Add(Parameter("@sNombre", sNombre, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sApellido1", sApellido1, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sApellido2", sApellido2, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sDireccion", sDireccion, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sPoblacion", sPoblacion, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nCodigoPostal", sCodPostal, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sProvincia", sProvincia, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sPais", sPais, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nIdioma", nIdioma.ToObject(), OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sTelefono", sTelefono, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sFax", sFax, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nLlamarDesde", iLlamarDesde.ToObject(), OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nLlamarHasta", iLlamarHasta.ToObject(), OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Email", sEmail, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Email2", sEmail2, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Movil", sMovil, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Movil2", sMovil2, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Segmento", sSegmento, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sDni", sDni, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nCanalPreferencial", iCanalPref.ToObject(), OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sObservaciones", sObs, OdbcType.VarChar, ParameterDirection.Input));
                        // Output parameter carrying the idSujeto the procedure assigns; it is read
                        // back after execution.
                        cmd.Parameters.Add(Parameter("@IdSujeto", idSujeto, OdbcType.Numeric, ParameterDirection.Output));
                        cmd.Parameters.Add(Parameter("@IdTimeZoneShift", IdTimeZoneShift.ToObject(), OdbcType.Numeric, ParameterDirection.Input));

                        cmd.ExecuteNonQuery();

                        // Output values are only available after ExecuteNonQuery returns, so both
                        // reads must stay after the call. Convert.ToInt64 throws if @IdSujeto
                        // comes back in a form it cannot convert, and that exception is logged and
                        // rethrown like any other.
                        sIdOriginal = Convert.ToString(cmd.Parameters["@idOriginal"].Value);
                        idSujeto = Convert.ToInt64(cmd.Parameters["@IdSujeto"].Value);

                        connection.Close();
                    }
                }

                return idSujeto;
            }
            catch (Exception exc)
            {
                Traces.Error(exc);
                throw;
            }
        }

        /// <summary>
        /// Calls sp_newSujeto with the caller's original id as an input and returns the idSujeto
        /// from its output parameter. Unlike sp_AltaSujeto, it sends no nOrigen, nLista, DNI,
        /// preferred channel or observations, and it does not write back the original id.
        /// </summary>
        private static long sp_newSujeto(
            long idCampanya, string sIdOriginal, string sNombre, string sApellido1, string sApellido2, string sDireccion, string sPoblacion, string sCodPostal,
            string sProvincia, string sPais, int? nIdioma, string sTelefono, string sFax, int? iLlamarDesde, int? iLlamarHasta, string sEmail, string sEmail2, string sMovil,
            string sMovil2, string sSegmento, long? IdTimeZoneShift
        )
        {
            long idSujeto = 0;

            try
            {
                using (var connection = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    // Has 22 positional markers, matching the parameters added below in order.
                    using (var cmd = new OdbcCommand()
                    {
                        Connection = connection,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "{CALL sp_newSujeto (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)}"
                    })
                    {
                        connection.Open();

                        cmd.Parameters.Add(Parameter("@idCampanya", idCampanya, OdbcType.Numeric, ParameterDirection.Input));
                        // Here the original id is an input that identifies the client, where the
                        // insert procedure receives it as an output.
                        cmd.Parameters.Add(Parameter("@idOriginal", sIdOriginal, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sNombre", sNombre, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sApellido1", sApellido1, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sApellido2", sApellido2, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sDireccion", sDireccion, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sPoblacion", sPoblacion, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nCodigoPostal", sCodPostal, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sProvincia", sProvincia, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sPais", sPais, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nIdioma", nIdioma.ToObject(), OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sTelefono", sTelefono, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@sFax", sFax, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nLlamarDesde", iLlamarDesde.ToObject(), OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@nLlamarHasta", iLlamarHasta.ToObject(), OdbcType.Numeric, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Email", sEmail, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Email2", sEmail2, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Movil", sMovil, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Movil2", sMovil2, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@Segmento", sSegmento, OdbcType.VarChar, ParameterDirection.Input));
                        cmd.Parameters.Add(Parameter("@IdSujeto", idSujeto, OdbcType.Numeric, ParameterDirection.Output));
                        cmd.Parameters.Add(Parameter("@IdTimeZoneShift", IdTimeZoneShift.ToObject(), OdbcType.Numeric, ParameterDirection.Input));

                        cmd.ExecuteNonQuery();

                        // The result depends entirely on this output value.
                        idSujeto = Convert.ToInt64(cmd.Parameters["@IdSujeto"].Value);

                        connection.Close();
                    }
                }

                return idSujeto;
            }
            catch (Exception exc)
            {
                Traces.Error(exc);
                throw;
            }
        }

        /// <summary>
        /// Returns null when no campaign is selected in Gestion, so callers must handle null as
        /// well as an empty list.
        /// </summary>
        [System.ComponentModel.DataObjectMethod(System.ComponentModel.DataObjectMethodType.Select, false)]
        public static List<Cliente> GetClientesCampanyaActualPorLocalizador(string localizador)
        {
            if (Gestion.Campanya == null)
            {
                return null;
            }

            return GetClientesPorCampanyaYLocalizador(Gestion.Campanya.IdCampanya, localizador);
        }

        /// <summary>
        /// Finds the clients of campaign idCampanya whose main TELEFONO equals localizador, or who
        /// have a tbLocalizador row with that value. The result always comes from the query: a
        /// list, possibly empty, or the exception is rethrown.
        /// </summary>
        [System.ComponentModel.DataObjectMethod(System.ComponentModel.DataObjectMethodType.Select, false)]
        public static List<Cliente> GetClientesPorCampanyaYLocalizador(long idCampanya, string localizador)
        {
            List<Cliente> lstCliente = null;

            try
            {
                using (var conn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();
                    // idCampanya is written into the SQL text as a number, while localizador goes
                    // through parameters. The INNER JOIN keeps only clients with an identity row
                    // for this campaign and adds its priority, skill, time zone and segment
                    // columns. The LEFT JOIN can produce one row per localizador of a client.
                    // DISTINCT merges those rows because no tbLocalizador column is selected. The
                    // "?name?" markers are Dapper's pseudo-positional syntax, which becomes plain
                    // "?" bound in order for ODBC.
                    var sql = $@" SELECT DISTINCT                                      
                                        c.IdSujeto,
	                                    c.TipId,
	                                    c.IdOriginal,
	                                    c.Nombre,
	                                    c.Apellido1,
	                                    c.Apellido2,
	                                    c.Direccion,
	                                    c.Poblacion,
	                                    c.CODIGO_POSTAL AS CodigoPostal,
	                                    c.Provincia,
	                                    c.Pais,
	                                    c.Telefono,	
	                                    c.Telefono2,
	                                    c.Fax,
	                                    c.Email,
	                                    c.Email2,
	                                    c.Movil,
	                                    c.Movil2,
	                                    c.FECHA_NACIMIENTO AS FechaNacimiento,
	                                    c.FECHA_ALTA AS FechaAlta,
	                                    c.ID_IDIOMA AS IdIdioma,
	                                    c.Observaciones,
	                                    c.LOCALIZABLE_DESDE AS LocalizableDesde,
	                                    c.LOCALIZABLE_HASTA AS LocalizableHasta,
	                                    c.sDNI AS Dni,
	                                    c.sNombreCompleto AS NombreCompleto,
	                                    c.sEmpresa AS Empresa,
	                                    c.cSexo AS Sexo,
	                                    c.nCanalPreferencial AS CanalPreferencial,
	                                    c.Texto1,
	                                    c.Texto2,
	                                    c.Texto3,
	                                    c.Num1,
	                                    c.Num2,
	                                    c.Num3,
										isc.Prioridad,
										isc.AtributoSkill,
                                        isc.IdTimeZoneShift,
                                        isc.Atributo_Segmento AS atributo_Segmento
                                 FROM 
                                     CLIENTES c 
                                    INNER JOIN tbIdentidadSujetoCampanya AS isc ON isc.IDSUJETO = c.IDSUJETO AND isc.IDCAMPANYA = {idCampanya}
                                    LEFT JOIN tbLocalizador AS l ON c.IDSUJETO = l.idSujeto 
                                WHERE 
                                    c.TELEFONO = ?localizador1? OR l.Localizador = ?localizador2? ";

                    // Each marker has its own property holding the same value. A null localizador
                    // is replaced by an empty string, so it is compared as text rather than bound
                    // as NULL.
                    var parametros = new { localizador1 = localizador ?? string.Empty, localizador2 = localizador ?? string.Empty };

                    // Dapper returns dynamic rows named after the selected columns and aliases,
                    // and each row is handed to the Cliente constructor. Renaming an alias changes
                    // the names the constructor receives.
                    lstCliente = conn.Query(sql, parametros).Select(cliente => new Cliente(cliente)).ToList();
                }
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }

            // Only reached after the query assigned the list, because a failure rethrows above.
            return lstCliente;
        }

        /// <summary>
        /// Like the localizador variant, this returns null when Gestion has no current campaign and
        /// otherwise delegates with its id.
        /// </summary>
        [System.ComponentModel.DataObjectMethod(System.ComponentModel.DataObjectMethodType.Select, false)]
        public static List<Cliente> GetClientesCampanyaActual()
        {
            if (Gestion.Campanya == null)
            {
                return null;
            }

            return GetClientesPorCampanya(Gestion.Campanya.IdCampanya);
        }

        /// <summary>
        /// Returns every client linked to idCampanya through tbIdentidadSujetoCampanya. A campaign
        /// with no clients gives an empty list, and a failure is logged and rethrown.
        /// </summary>
        [System.ComponentModel.DataObjectMethod(System.ComponentModel.DataObjectMethodType.Select)]
        public static List<Cliente> GetClientesPorCampanya(long idCampanya)
        {
            var lstCliente = new List<Cliente>();

            try
            {
                using (var conn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();
                    // Same column list as the localizador query, except that isc.Atributo_Segmento
                    // is missing and there is no tbLocalizador join or WHERE filter. The campaign
                    // filter sits in the join condition, with idCampanya written into the text as
                    // a number.
                    var sql = $@" SELECT DISTINCT                                      
                                        c.IdSujeto,
	                                    c.TipId,
	                                    c.IdOriginal,
	                                    c.Nombre,
	                                    c.Apellido1,
	                                    c.Apellido2,
	                                    c.Direccion,
	                                    c.Poblacion,
	                                    c.CODIGO_POSTAL AS CodigoPostal,
	                                    c.Provincia,
	                                    c.Pais,
	                                    c.Telefono,	
	                                    c.Telefono2,
	                                    c.Fax,
	                                    c.Email,
	                                    c.Email2,
	                                    c.Movil,
	                                    c.Movil2,
	                                    c.FECHA_NACIMIENTO AS FechaNacimiento,
	                                    c.FECHA_ALTA AS FechaAlta,
	                                    c.ID_IDIOMA AS IdIdioma,
	                                    c.Observaciones,
	                                    c.LOCALIZABLE_DESDE AS LocalizableDesde,
	                                    c.LOCALIZABLE_HASTA AS LocalizableHasta,
	                                    c.sDNI AS Dni,
	                                    c.sNombreCompleto AS NombreCompleto,
	                                    c.sEmpresa AS Empresa,
	                                    c.cSexo AS Sexo,
	                                    c.nCanalPreferencial AS CanalPreferencial,
	                                    c.Texto1,
	                                    c.Texto2,
	                                    c.Texto3,
	                                    c.Num1,
	                                    c.Num2,
	                                    c.Num3,
										isc.Prioridad,
										isc.AtributoSkill,
                                        isc.IdTimeZoneShift
                                 FROM 
                                     CLIENTES c 
                                    INNER JOIN tbIdentidadSujetoCampanya AS isc ON isc.IDSUJETO = c.IDSUJETO AND isc.IDCAMPANYA = {idCampanya}";

                    // No parameters are passed, because the only variable, the campaign id, is
                    // already in the SQL text.
                    lstCliente = conn.Query(sql).Select(cliente => new Cliente(cliente)).ToList();
                }
            }
            catch (Exception ex)
            {
                Traces.Error(ex);
                throw;
            }

            return lstCliente;
        }

        /// <summary>
        /// Builds an ODBC parameter with VarChar and Input as defaults. A null value becomes
        /// DBNull.Value, which ADO.NET sends as SQL NULL rather than treating the parameter as
        /// unset.
        /// </summary>
        private static OdbcParameter Parameter(string name, object value, OdbcType type = OdbcType.VarChar, ParameterDirection direction = ParameterDirection.Input)
        {
            return new OdbcParameter()
            {
                ParameterName = name,
                OdbcType = type,
                Direction = direction,
                Value = value ?? DBNull.Value
            };
        }


        /// <summary>
        /// The body is empty, so a call returns without touching the database. The attributes
        /// register it as the default delete method for data-source tooling and hide it from editor
        /// completion.
        /// </summary>
        [System.ComponentModel.DataObjectMethodAttribute(System.ComponentModel.DataObjectMethodType.Delete, true)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public static void Delete_NoImplementado(
            long? original_IdSujeto)
        {
        }
        /// <summary>
        /// Registered as the default insert method for data-source tooling, with one argument per
        /// client field plus localizadores and datosCliente. The body is empty, so it writes
        /// nothing; AltaCliente is the method that stores clients.
        /// </summary>
        [System.ComponentModel.DataObjectMethodAttribute(System.ComponentModel.DataObjectMethodType.Insert, true)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public static void Insert_NoImplementado(
            long? original_IdSujeto,
            int? tipId,
            string idOriginal,
            string nombre,
            string apellido1,
            string apellido2,
            string direccion,
            string poblacion,
            string codigoPostal,
            string provincia,
            string pais,
            string telefono,
            string telefono2,
            string fax,
            string email,
            string email2,
            string movil,
            string movil2,
            DateTime? fechaNacimiento,
            DateTime? fechaAlta,
            int? idIdioma,
            string observaciones,
            int? localizableDesde,
            int? localizableHasta,
            string dni,
            string nombreCompleto,
            string empresa,
            string sexo,
            int? canalPreferencial,
            string texto1,
            string texto2,
            string texto3,
            long? num1,
            long? num2,
            long? num3,
            string localizadores,
            string datosCliente)
        {
        }
        /// <summary>
        /// Registered as the default update method, with the same argument list as the insert stub.
        /// The empty body changes nothing.
        /// </summary>
        [System.ComponentModel.DataObjectMethodAttribute(System.ComponentModel.DataObjectMethodType.Update, true)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public static void Update_NoImplementado(
            long? original_IdSujeto,
            int? tipId,
            string idOriginal,
            string nombre,
            string apellido1,
            string apellido2,
            string direccion,
            string poblacion,
            string codigoPostal,
            string provincia,
            string pais,
            string telefono,
            string telefono2,
            string fax,
            string email,
            string email2,
            string movil,
            string movil2,
            DateTime? fechaNacimiento,
            DateTime? fechaAlta,
            int? idIdioma,
            string observaciones,
            int? localizableDesde,
            int? localizableHasta,
            string dni,
            string nombreCompleto,
            string empresa,
            string sexo,
            int? canalPreferencial,
            string texto1,
            string texto2,
            string texto3,
            long? num1,
            long? num2,
            long? num3,
            string localizadores,
            string datosCliente)
        {
        }

        #endregion

        #region Object overrides

        /// <summary>
        /// Hides object's static Equals on this class only to attach EditorBrowsable Never. It
        /// delegates directly to object.Equals, so its result is unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        {
            return ((object.Equals(objA, objB)));
        }

        /// <summary>
        /// Same pattern for ReferenceEquals: it is hidden from completion and returns exactly what
        /// object.ReferenceEquals returns.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        {
            return ((object.ReferenceEquals(objA, objB)));
        }
        #endregion
    }
}

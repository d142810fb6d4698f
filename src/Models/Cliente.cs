/*
 * Holds one client record that joins a row of CLIENTES with its row in tbIdentidadSujetoCampanya,
 * and reads and writes both tables over ODBC. Data comes in through one of several Load overloads,
 * from an id, another Cliente, a DataRow or a dynamic row. Each overload feeds one of two
 * field-setting Load methods, which write the fields directly and leave the dirty flags alone.
 * Property setters then set dirtyClientes or dirtyIsc, and Save runs an UPDATE only for the table
 * whose flag is set. A set of static methods exposes the session client to ObjectDataSource
 * controls, which bind through the DataObject attributes.
 */
using Dapper;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using ZALTEVAN.Evolution.Types.TZ;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>
    /// The DataObject and DataObjectField attributes let ObjectDataSource and design-time tools
    /// find this class and read each property's key, nullability and length.
    /// </summary>
    [DataObject]
    public class Cliente
    {
        /// <summary>
        /// Any setter for a CLIENTES column sets this to true. Save reads it to decide whether to
        /// run the CLIENTES UPDATE. No Load overload changes it, so a freshly loaded client saves
        /// nothing until a property is assigned.
        /// </summary>
        bool dirtyClientes = false;
        /// <summary>
        /// Set by the four setters for tbIdentidadSujetoCampanya columns (Prioridad, AtributoSkill,
        /// the time-zone shift and Atributo_Segmento). Save reads it to decide whether to update
        /// that table.
        /// </summary>
        bool dirtyIsc = false;

        long idSujeto;
        /// <summary>
        /// DataObjectField(primaryKey, isIdentity, isNullable[, length]): IdSujeto is marked as the
        /// key and identity. Save uses it in the WHERE clause of both UPDATEs.
        /// </summary>
        [DataObjectField(true, true, false)]
        public long IdSujeto { get { return idSujeto; } set { idSujeto = value; dirtyClientes = true; } }

        int tipId;
        [DataObjectField(false, false, false)]
        public int TipId { get { return tipId; } set { tipId = value; dirtyClientes = true; } }

        string idOriginal;
        /// <summary>
        /// The length arguments in these attributes are metadata for binding controls. The setters
        /// limit text using the sizes from AtributosCliente, not these numbers.
        /// </summary>
        [DataObjectField(false, false, false, 36)]
        public string IdOriginal { get { return idOriginal; }
            set
            {
                // The incoming text goes through StringExtensionMethods.Substring with the size
                // AtributosCliente gives for this field before it is compared or stored.
                string newValue = StringExtensionMethods.Substring(value, AtributosCliente.IdOriginal.Size());
                // Unlike the other setters, this one marks the record dirty only when the stored
                // value actually changes. Assigning the same text leaves dirtyClientes as it was.
                if (idOriginal != newValue)
                {
                    idOriginal = newValue;
                    dirtyClientes = true;
                }
            }
        }

        string nombre;
        /// <summary>
        /// Like every string setter below, this one passes the value through
        /// StringExtensionMethods.Substring with its AtributosCliente size. It then sets
        /// dirtyClientes even when the new value equals the old one.
        /// </summary>
        [DataObjectField(false, false, false, 50)]
        public string Nombre { get { return nombre; } set { nombre = StringExtensionMethods.Substring(value, AtributosCliente.Nombre.Size()); dirtyClientes = true; } }

        string apellido1;
        [DataObjectField(false, false, false, 50)]
        public string Apellido1 { get { return apellido1; } set { apellido1 = StringExtensionMethods.Substring(value, AtributosCliente.Apellido1.Size()); dirtyClientes = true; } }

        string apellido2;
        [DataObjectField(false, false, true, 50)]
        public string Apellido2 { get { return apellido2; } set { apellido2 = StringExtensionMethods.Substring(value, AtributosCliente.Apellido2.Size()); dirtyClientes = true; } }

        string direccion;
        [DataObjectField(false, false, true, 150)]
        public string Direccion { get { return direccion; } set { direccion = StringExtensionMethods.Substring(value, AtributosCliente.Direccion.Size()); dirtyClientes = true; } }

        string poblacion;
        [DataObjectField(false, false, true, 50)]
        public string Poblacion { get { return poblacion; } set { poblacion = StringExtensionMethods.Substring(value, AtributosCliente.Poblacion.Size()); dirtyClientes = true; } }

        string codigoPostal;
        [DataObjectField(false, false, true, 50)]
        public string CodigoPostal { get { return codigoPostal; } set { codigoPostal = StringExtensionMethods.Substring(value, AtributosCliente.CodigoPostal.Size()); dirtyClientes = true; } }

        string provincia;
        [DataObjectField(false, false, true, 50)]
        public string Provincia { get { return provincia; } set { provincia = StringExtensionMethods.Substring(value, AtributosCliente.Provincia.Size()); dirtyClientes = true; } }

        string pais;
        [DataObjectField(false, false, true, 50)]
        public string Pais { get { return pais; } set { pais = StringExtensionMethods.Substring(value, AtributosCliente.Pais.Size()); dirtyClientes = true; } }

        string telefono;
        [DataObjectField(false, false, true, 20)]
        public string Telefono { get { return telefono; } set { telefono = StringExtensionMethods.Substring(value, AtributosCliente.Telefono.Size()); dirtyClientes = true; } }

        string telefono2;
        [DataObjectField(false, false, true, 20)]
        public string Telefono2 { get { return telefono2; } set { telefono2 = StringExtensionMethods.Substring(value, AtributosCliente.Telefono2.Size()); dirtyClientes = true; } }

        string fax;
        [DataObjectField(false, false, true, 20)]
        public string Fax { get { return fax; } set { fax = StringExtensionMethods.Substring(value, AtributosCliente.Fax.Size()); dirtyClientes = true; } }

        string email;
        [DataObjectField(false, false, true, 100)]
        public string Email { get { return email; } set { email = StringExtensionMethods.Substring(value, AtributosCliente.Email.Size()); dirtyClientes = true; } }

        string email2;
        [DataObjectField(false, false, true, 100)]
        public string Email2 { get { return email2; } set { email2 = StringExtensionMethods.Substring(value, AtributosCliente.Email2.Size()); dirtyClientes = true; } }

        string movil;
        [DataObjectField(false, false, true, 20)]
        public string Movil { get { return movil; } set { movil = StringExtensionMethods.Substring(value, AtributosCliente.Movil.Size()); dirtyClientes = true; } }

        string movil2;
        [DataObjectField(false, false, true, 20)]
        public string Movil2 { get { return movil2; } set { movil2 = StringExtensionMethods.Substring(value, AtributosCliente.Movil2.Size()); dirtyClientes = true; } }

        DateTime? fechaNacimiento;
        /// <summary>
        /// Nullable value-type properties take the value unchanged, with no size check, and still
        /// mark the CLIENTES row dirty.
        /// </summary>
        [DataObjectField(false, false, true)]
        public DateTime? FechaNacimiento { get { return fechaNacimiento; } set { fechaNacimiento = value; dirtyClientes = true; } }

        DateTime? fechaAlta;
        [DataObjectField(false, false, true)]
        public DateTime? FechaAlta { get { return fechaAlta; } set { fechaAlta = value; dirtyClientes = true; } }

        int? idIdioma;
        [DataObjectField(false, false, true)]
        public int? IdIdioma { get { return idIdioma; } set { idIdioma = value; dirtyClientes = true; } }

        string observaciones;
        [DataObjectField(false, false, true, 8000)]
        public string Observaciones { get { return observaciones; } set { observaciones = StringExtensionMethods.Substring(value, AtributosCliente.Observaciones.Size()); dirtyClientes = true; } }

        int? localizableDesde;
        [DataObjectField(false, false, true)]
        public int? LocalizableDesde { get { return localizableDesde; } set { localizableDesde = value; dirtyClientes = true; } }

        int? localizableHasta;
        [DataObjectField(false, false, true)]
        public int? LocalizableHasta { get { return localizableHasta; } set { localizableHasta = value; dirtyClientes = true; } }

        string dni;
        [DataObjectField(false, false, true, 50)]
        public string Dni { get { return dni; } set { dni = StringExtensionMethods.Substring(value, AtributosCliente.Dni.Size()); dirtyClientes = true; } }

        string nombreCompleto;
        [DataObjectField(false, false, true, 250)]
        public string NombreCompleto { get { return nombreCompleto; } set { nombreCompleto = StringExtensionMethods.Substring(value, AtributosCliente.NombreCompleto.Size()); dirtyClientes = true; } }

        string empresa;
        [DataObjectField(false, false, true, 250)]
        public string Empresa { get { return empresa; } set { empresa = StringExtensionMethods.Substring(value, AtributosCliente.Empresa.Size()); dirtyClientes = true; } }

        string sexo;
        [DataObjectField(false, false, true, 1)]
        public string Sexo { get { return sexo; } set { sexo = StringExtensionMethods.Substring(value, AtributosCliente.Sexo.Size()); dirtyClientes = true; } }

        int? canalPreferencial;
        [DataObjectField(false, false, true)]
        public int? CanalPreferencial { get { return canalPreferencial; } set { canalPreferencial = value; dirtyClientes = true; } }

        string texto1;
        [DataObjectField(false, false, true, 50)]
        public string Texto1 { get { return texto1; } set { texto1 = StringExtensionMethods.Substring(value, AtributosCliente.Texto1.Size()); dirtyClientes = true; } }

        string texto2;
        [DataObjectField(false, false, true, 50)]
        public string Texto2 { get { return texto2; } set { texto2 = StringExtensionMethods.Substring(value, AtributosCliente.Texto2.Size()); dirtyClientes = true; } }

        string texto3;
        [DataObjectField(false, false, true, 50)]
        public string Texto3 { get { return texto3; } set { texto3 = StringExtensionMethods.Substring(value, AtributosCliente.Texto3.Size()); dirtyClientes = true; } }

        long? num1;
        [DataObjectField(false, false, true)]
        public long? Num1 { get { return num1; } set { num1 = value; dirtyClientes = true; } }

        long? num2;
        [DataObjectField(false, false, true)]
        public long? Num2 { get { return num2; } set { num2 = value; dirtyClientes = true; } }

        long? num3;
        [DataObjectField(false, false, true)]
        public long? Num3 { get { return num3; } set { num3 = value; dirtyClientes = true; } }

        int prioridad;
        /// <summary>
        /// From here on, setters mark dirtyIsc instead of dirtyClientes, so changes go to
        /// tbIdentidadSujetoCampanya rather than to CLIENTES.
        /// </summary>
        [DataObjectField(false, false, true)]
        public int Prioridad { get { return prioridad; } set { prioridad = value; dirtyIsc = true; } }

        string atributoSkill;
        /// <summary>
        /// This value is stored as given, with no size limit. If it is null, Save writes an empty
        /// string instead of NULL.
        /// </summary>
        [DataObjectField(false, false, true)]
        public string AtributoSkill { get { return atributoSkill; } set { atributoSkill = value; dirtyIsc = true; } }

        long? idTimeZoneShift;
        /// <summary>
        /// This property is internal, so the string indexer (which calls GetProperty with default
        /// binding flags) cannot reach it. Outside the assembly, callers use TimeZone instead.
        /// </summary>
        [DataObjectField(false, false, true)]
        internal long? IdTimeZoneShift { get { return idTimeZoneShift; } set { idTimeZoneShift = value; dirtyIsc = true; } }

        /// <summary>
        /// The getter builds a new TZCustomShift from the stored id through TZ_Factory on every
        /// read, and returns null when no id is set. The setter stores only value.Id.Value(), or
        /// null for a null shift, and marks dirtyIsc.
        /// </summary>
        public TZCustomShift TimeZone { get { return idTimeZoneShift.HasValue ? TZ_Factory.GetCustomTZ(Configuration.ZoneNameClass, idTimeZoneShift.Value) : null; }
            set { idTimeZoneShift = value == null ? null : (long?)value.Id.Value(); dirtyIsc = true; } }

        string atributo_Segmento;
        [DataObjectField(false, false, true)]
        public string Atributo_Segmento { get { return atributo_Segmento; } set { atributo_Segmento = value; dirtyIsc = true; } }

        /// <summary>
        /// Gets or sets a public property by its exact name through reflection. Binding controls
        /// can then address columns by string, for example this["Nombre"] = "Ana" runs the Nombre
        /// setter, which limits the size and sets dirtyClientes.
        /// </summary>
        public object this[string s]
        {
            get
            {
                // GetProperty with no binding flags finds only public properties and matches the
                // name case-sensitively. "nombre" or "IdTimeZoneShift" would therefore not be
                // found.
                PropertyInfo propInfo = this.GetType().GetProperty(s);
                if (propInfo == null)
                    throw new Exception("The component '" + this.GetType().ToString() + "' does not contain the '" + s + "' property.");

                // The value is read through the property getter, so TimeZone, for example, returns
                // a newly built object.
                return propInfo.GetValue(this, null);
            }

            set
            {
                PropertyInfo propInfo = this.GetType().GetProperty(s);
                if (propInfo == null)
                    throw new Exception("The component '" + this.GetType().ToString() + "' does not contain the '" + s + "' property.");

                // The value must already have the property's type; SetValue does not convert it.
                // The write goes through the setter, so dirty flags and size limits apply as with
                // a direct assignment.
                propInfo.SetValue(this, value, null);
            }
        }

        /// <summary>
        /// Created lazily on first read, so a client whose locators are never used does not build a
        /// Localizadores.
        /// </summary>
        Localizadores localizadores = null;
        public Localizadores Localizadores
        {
            // On first access this builds a Localizadores from the current IdSujeto. If IdSujeto
            // changes after that, the cached instance is kept.
            get { return localizadores ?? (localizadores = new Localizadores(IdSujeto)); }
            set { localizadores = value; }
        }

        /// <summary>
        /// Every Load overload that sets fields replaces this with a new DicDatosCliente built from
        /// the loaded IdSujeto.
        /// </summary>
        public DicDatosCliente DatosCliente { get; set; }

        /// <summary>
        /// The public constructor fills the record with placeholder values: IdSujeto 0, TipId -1
        /// and "?" text. Because IdSujeto is 0, Save refuses to write it until an IdSujeto is set.
        /// </summary>
        public Cliente()
        {
            LoadDefaultCliente();
        }

        /// <summary>
        /// The boolean result of Load is discarded here. If no row is found, every field keeps its
        /// default (IdSujeto 0, null text, no DatosCliente).
        /// </summary>
        internal Cliente(long idSujeto)
        {
            Load(idSujeto);
        }

        /// <summary>
        /// Copies the fields of another client. A null argument leaves this instance with default
        /// field values, because Load(Cliente) does nothing on null.
        /// </summary>
        internal Cliente(Cliente cliente)
        {
            Load(cliente);
        }

        internal Cliente(DataRow cliente)
        {
            Load(cliente);
        }

        /// <summary>
        /// With a dynamic argument, the overload of Load is picked at run time from the argument's
        /// actual type.
        /// </summary>
        internal Cliente(dynamic cliente)
        {
            Load(cliente);
        }

        internal Cliente(long idSujeto, int tipId, string idOriginal, string nombre, string apellido1, string apellido2, 
            string direccion, string poblacion, string codigoPostal, string provincia, string pais, 
            string telefono, string telefono2, string fax, string email, string email2,
            string movil, string movil2, DateTime? fechaNacimiento, DateTime? fechaAlta, 
            int? idIdioma, string observaciones, int? localizableDesde, int? localizableHasta,
            string dni, string nombreCompleto, string empresa, string sexo, int? canalPreferencial,
            string texto1, string texto2, string texto3, long? num1, long? num2, long? num3, 
            Localizadores localizadores = null, int prioridad = 0, string atributoSkill = null, long? idTimeZoneShift = null)
        {
            // This passes 40 arguments, including localizadores and an empty atributo_Segmento, so
            // it binds to the typed Load overload with optional parameters.
            Load(idSujeto, tipId, idOriginal, nombre, apellido1, apellido2, direccion, poblacion, codigoPostal, provincia, pais, telefono, telefono2, fax,
                email, email2, movil, movil2, fechaNacimiento, fechaAlta, idIdioma, observaciones, localizableDesde, localizableHasta,
                dni, nombreCompleto, empresa, sexo, canalPreferencial, texto1, texto2, texto3, num1, num2, num3,
                localizadores, prioridad, atributoSkill, idTimeZoneShift, "");
        }

        /// <summary>
        /// Reads one client by id from CLIENTES joined to tbIdentidadSujetoCampanya. It returns
        /// true when a row was loaded and false when none matched. Any exception is logged through
        /// Traces.Error and rethrown.
        /// </summary>
        internal bool Load(long idSujeto)
        {
            try
            {
                // A new connection is opened for each call and closed when the using block ends.
                using (OdbcConnection evolutionDb = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    evolutionDb.Open();

                    // The INNER JOIN means a client that has no tbIdentidadSujetoCampanya row is
                    // reported as not found. The aliases rename columns to the property names that
                    // the dynamic Load reads, for example CODIGO_POSTAL becomes CodigoPostal. The
                    // id is formatted into the text from a long, so it can only be digits and a
                    // sign.
                    string query = string.Format(
                                                @"SELECT	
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
                                        isc.Atributo_Segmento as atributo_Segmento
                                    FROM
	                                    CLIENTES c
                                        INNER JOIN tbIdentidadSujetoCampanya isc ON c.idSujeto = isc.idSujeto
                                    WHERE
                                        c.idSujeto = {0}",
                                        idSujeto);

                    // Dapper's Query without a type returns dynamic rows, so cliente below is
                    // dynamic and Load(cliente) is resolved at run time.
                    var cliente = evolutionDb.Query(query).FirstOrDefault();

                    // When no row matches, the fields are left untouched and only a trace records
                    // the missing id.
                    if (cliente == null)
                    {
                        Traces.Trace(string.Format("Cliente.Load no encuentra idSujeto={0}", idSujeto));
                        return false;
                    }
                    else
                        Load(cliente);

                    return true;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged here and then rethrown unchanged to the caller.
                Traces.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies all fields from another client, including its Localizadores, through the typed
        /// overload. Reading cliente.Localizadores creates the source's lazy locator list if it did
        /// not exist yet. A null argument does nothing.
        /// </summary>
        internal void Load(Cliente cliente)
        {
            // Passing 40 arguments with a Localizadores in position 36 selects the typed overload,
            // which then builds a new Localizadores from the source's instance.
            if (cliente != null)
                Load(cliente.IdSujeto, cliente.TipId, cliente.IdOriginal, cliente.Nombre, cliente.Apellido1, cliente.Apellido2, 
                    cliente.Direccion, cliente.Poblacion, cliente.CodigoPostal, cliente.Provincia, cliente.Pais, cliente.Telefono, cliente.Telefono2,
                    cliente.Fax, cliente.Email, cliente.Email2, cliente.Movil, cliente.Movil2, cliente.FechaNacimiento, cliente.FechaAlta, cliente.IdIdioma,
                    cliente.Observaciones, cliente.LocalizableDesde, cliente.LocalizableHasta,
                    cliente.Dni, cliente.NombreCompleto, cliente.Empresa, cliente.Sexo, cliente.CanalPreferencial,
                    cliente.Texto1, cliente.Texto2, cliente.Texto3, cliente.Num1, cliente.Num2, cliente.Num3,
                    cliente.Localizadores, cliente.Prioridad, cliente.AtributoSkill, cliente.IdTimeZoneShift, cliente.atributo_Segmento);            
        }

        /// <summary>
        /// Loads from a dynamic row such as the one Dapper returns. A null row resets the record to
        /// the placeholder values of LoadDefaultCliente.
        /// </summary>
        internal void Load(dynamic cliente)
        {
            // These 39 arguments, with Prioridad where the other overload expects Localizadores,
            // line up with the decimal/object overload, which checks each value against DBNull.
            // The runtime binder chooses the overload from the values' actual types.
            if (cliente != null)

                Load(cliente.IdSujeto, cliente.TipId, cliente.IdOriginal, cliente.Nombre, cliente.Apellido1, cliente.Apellido2, cliente.Direccion, cliente.Poblacion, cliente.CodigoPostal, cliente.Provincia, cliente.Pais,
                cliente.Telefono, cliente.Telefono2, cliente.Fax, cliente.Email, cliente.Email2, cliente.Movil, cliente.Movil2, cliente.FechaNacimiento, cliente.FechaAlta, cliente.IdIdioma, cliente.Observaciones,
                cliente.LocalizableDesde, cliente.LocalizableHasta, cliente.Dni, cliente.NombreCompleto, cliente.Empresa, cliente.Sexo, cliente.CanalPreferencial, cliente.Texto1, cliente.Texto2, cliente.Texto3, cliente.Num1, cliente.Num2, cliente.Num3,
                cliente.Prioridad, cliente.AtributoSkill, cliente.IdTimeZoneShift, cliente.atributo_Segmento);

            else
                LoadDefaultCliente();

        }

        /// <summary>
        /// Maps a DataRow whose columns use the database names (for example CODIGO_POSTAL and sDNI)
        /// onto the fields. A null row does nothing.
        /// </summary>
        internal void Load(DataRow cliente)
        {
            // With an int prioridad in position 36 and 39 arguments in total, this call binds to
            // the decimal/object overload at compile time, not the typed one, so localizadores
            // ends up null. The numeric and date columns are parsed from their string form: a
            // DBNull converts to "", TryParse fails and the field becomes null. Prioridad falls
            // back to 0, and atributoSkill and atributo_Segmento become "" for DBNull.
            if (cliente != null)
                Load(Convert.ToInt64(cliente["IdSujeto"]), Convert.ToInt32(cliente["TIPID"]), Convert.ToString(cliente["IDORIGINAL"]), Convert.ToString(cliente["NOMBRE"]), Convert.ToString(cliente["APELLIDO1"]),
                    cliente["APELLIDO2"] != DBNull.Value ? Convert.ToString(cliente["APELLIDO2"]) : null,
                    cliente["DIRECCION"] != DBNull.Value ? Convert.ToString(cliente["DIRECCION"]) : null,
                    cliente["POBLACION"] != DBNull.Value ? Convert.ToString(cliente["POBLACION"]) : null,
                    cliente["CODIGO_POSTAL"] != DBNull.Value ? Convert.ToString(cliente["CODIGO_POSTAL"]) : null,
                    cliente["PROVINCIA"] != DBNull.Value ? Convert.ToString(cliente["PROVINCIA"]) : null,
                    cliente["PAIS"] != DBNull.Value ? Convert.ToString(cliente["PAIS"]) : null,
                    cliente["TELEFONO"] != DBNull.Value ? Convert.ToString(cliente["TELEFONO"]) : null,
                    cliente["TELEFONO2"] != DBNull.Value ? Convert.ToString(cliente["TELEFONO2"]) : null,
                    cliente["FAX"] != DBNull.Value ? Convert.ToString(cliente["FAX"]) : null,
                    cliente["EMAIL"] != DBNull.Value ? Convert.ToString(cliente["EMAIL"]) : null,
                    cliente["EMAIL2"] != DBNull.Value ? Convert.ToString(cliente["EMAIL2"]) : null,
                    cliente["MOVIL"] != DBNull.Value ? Convert.ToString(cliente["MOVIL"]) : null,
                    cliente["MOVIL2"] != DBNull.Value ? Convert.ToString(cliente["MOVIL2"]) : null,
                    DateTime.TryParse(Convert.ToString(cliente["FECHA_NACIMIENTO"]), out DateTime fechaNacimiento) ? (DateTime?)fechaNacimiento : null,
                    DateTime.TryParse(Convert.ToString(cliente["FECHA_ALTA"]), out DateTime fechaAlta) ? (DateTime?)fechaAlta : null,
                    int.TryParse(Convert.ToString(cliente["ID_IDIOMA"]), out int idIdioma) ? (int?)idIdioma : null,
                    cliente["OBSERVACIONES"] != DBNull.Value ? Convert.ToString(cliente["OBSERVACIONES"]) : null,
                    int.TryParse(Convert.ToString(cliente["LOCALIZABLE_DESDE"]), out int localizableDesde) ? (int?)localizableDesde : null,
                    int.TryParse(Convert.ToString(cliente["LOCALIZABLE_HASTA"]), out int localizableHasta) ? (int?)localizableHasta : null,
                    cliente["sDNI"] != DBNull.Value ? Convert.ToString(cliente["sDNI"]) : null,
                    cliente["sNombreCompleto"] != DBNull.Value ? Convert.ToString(cliente["sNombreCompleto"]) : null,
                    cliente["sEmpresa"] != DBNull.Value ? Convert.ToString(cliente["sEmpresa"]) : null,
                    cliente["cSexo"] != DBNull.Value ? Convert.ToString(cliente["cSexo"]) : null,
                    int.TryParse(Convert.ToString(cliente["nCanalPreferencial"]), out int canalPreferencial) ? (int?)canalPreferencial : null,
                    cliente["TEXTO1"] != DBNull.Value ? Convert.ToString(cliente["TEXTO1"]) : null,
                    cliente["TEXTO2"] != DBNull.Value ? Convert.ToString(cliente["TEXTO2"]) : null,
                    cliente["TEXTO3"] != DBNull.Value ? Convert.ToString(cliente["TEXTO3"]) : null,
                    long.TryParse(Convert.ToString(cliente["NUM1"]), out long num1) ? (long?)num1 : null,
                    long.TryParse(Convert.ToString(cliente["NUM2"]), out long num2) ? (long?)num2 : null,
                    long.TryParse(Convert.ToString(cliente["NUM3"]), out long num3) ? (long?)num3 : null,
                    int.TryParse(Convert.ToString(cliente["Prioridad"]), out int prioridad) ? prioridad : 0,
                    Convert.ToString(cliente["atributoSkill"]) ?? "",
                    long.TryParse(Convert.ToString(cliente["IdTimeZoneShift"]), out long idTimeZoneShift) ? (long?)idTimeZoneShift : null,
                    Convert.ToString(cliente["atributo_Segmento"]) ?? ""
                    );
        }

        /// <summary>
        /// Sets every field directly from typed values. It bypasses the setters, so nothing is
        /// size-limited and neither dirty flag changes. This overload is used by the constructor,
        /// Load(Cliente) and LoadDefaultCliente.
        /// </summary>
        internal void Load(long idSujeto, int tipId, string idOriginal, string nombre, string apellido1, string apellido2 = null,
            string direccion = null, string poblacion = null, string codigoPostal = null, string provincia = null, string pais = null,
            string telefono = null, string telefono2 = null, string fax = null, string email = null, string email2 = null,
            string movil = null, string movil2 = null, DateTime? fechaNacimiento = null, DateTime? fechaAlta = null,
            int? idIdioma = null, string observaciones = null, int? localizableDesde = null, int? localizableHasta = null,
            string dni = null, string nombreCompleto = null, string empresa = null, string sexo = null, int? canalPreferencial = null,
            string texto1 = null, string texto2 = null, string texto3 = null, long? num1 = null, long? num2 = null, long? num3 = null,
            Localizadores localizadores = null, int prioridad = 0, string atributoSkill = "", long? idTimeZoneShift = null, string atributo_Segmento = "")
        {
            // Assigning the backing fields instead of the properties keeps a load from counting as
            // an edit. Save after a plain load writes nothing.
            this.idSujeto = idSujeto;
            this.tipId = tipId;
            this.idOriginal = idOriginal;
            this.nombre = nombre;
            this.apellido1 = apellido1;
            this.apellido2 = apellido2;
            this.direccion = direccion;
            this.poblacion = poblacion;
            this.codigoPostal = codigoPostal;
            this.provincia = provincia;
            this.pais = pais;
            this.telefono = telefono;
            this.telefono2 = telefono2;
            this.fax = fax;
            this.email = email;
            this.email2 = email2;
            this.movil = movil;
            this.movil2 = movil2;
            this.fechaNacimiento = fechaNacimiento;
            this.fechaAlta = fechaAlta;
            this.idIdioma = idIdioma;
            this.observaciones = observaciones;
            this.localizableDesde = localizableDesde;
            this.localizableHasta = localizableHasta;
            this.dni = dni;
            this.nombreCompleto = nombreCompleto;
            this.empresa = empresa;
            this.sexo = sexo;
            this.canalPreferencial = canalPreferencial;
            this.texto1 = texto1;
            this.texto2 = texto2;
            this.texto3 = texto3;
            this.num1 = num1;
            this.num2 = num2;
            this.num3 = num3;
            this.prioridad = prioridad;
            this.atributoSkill = atributoSkill;
            this.idTimeZoneShift = idTimeZoneShift;
            this.atributo_Segmento = atributo_Segmento;
            // DatosCliente is rebuilt for the loaded id each time the record is loaded.
            DatosCliente = new DicDatosCliente(idSujeto);
            // A given Localizadores is not stored as the same reference; a new one is built from
            // it. A null leaves the field null, so the property getter builds one lazily from
            // IdSujeto later.
            this.localizadores = localizadores == null ? null : new Localizadores(localizadores);
        }

        /// <summary>
        /// Sets every field from loosely typed database values. The decimal ids and prioridad are
        /// cast to long and int, and each object is checked against DBNull before it is cast. Both
        /// Load(DataRow) and, at run time, the dynamic row end up here.
        /// </summary>
        internal void Load(decimal idSujeto, decimal tipId, string idOriginal, string nombre, string apellido1,
            object apellido2, object direccion, object poblacion, object codigoPostal, object provincia, 
            object pais, object telefono, object telefono2, object fax,
            object email, object email2, object movil, object movil2, object fechaNacimiento,
            object fechaAlta, object idIdioma, object observaciones, object localizableDesde, object localizableHasta,
            object dni, object nombreCompleto, object empresa, object sexo, object canalPreferencial,
            object texto1, object texto2, object texto3, object num1, object num2, object num3,
            decimal prioridad, object atributoSkill, object idTimeZoneShift, object atributo_Segmento)
        {
            // An explicit decimal-to-long cast drops any fraction and throws OverflowException if
            // the value is outside the long range.
            this.idSujeto = (long)idSujeto;
            this.tipId = (int)tipId;
            this.idOriginal = idOriginal;
            this.nombre = nombre;
            this.apellido1 = apellido1;
            // Text values are cast directly, so a DBNull becomes null and a plain null passes
            // through as null. A value that is not a string throws InvalidCastException.
            this.apellido2 = apellido2 != DBNull.Value ? (string)apellido2 : null;
            this.direccion = direccion != DBNull.Value ? (string)direccion : null;
            this.poblacion = poblacion != DBNull.Value ? (string)poblacion : null;
            this.codigoPostal = codigoPostal != DBNull.Value ? (string)codigoPostal : null;
            this.provincia = provincia != DBNull.Value ? (string)provincia : null;
            this.pais = pais != DBNull.Value ? (string)pais : null;
            this.telefono = telefono != DBNull.Value ? (string)telefono : null;
            this.telefono2 = telefono2 != DBNull.Value ? (string)telefono2 : null;
            this.fax = fax != DBNull.Value ? (string)fax : null;
            this.email = email != DBNull.Value ? (string)email : null;
            this.email2 = email2 != DBNull.Value ? (string)email2 : null;
            this.movil = movil != DBNull.Value ? (string)movil : null;
            this.movil2 = movil2 != DBNull.Value ? (string)movil2 : null;
            // Unboxing to DateTime? accepts a boxed DateTime or a null reference. DBNull is caught
            // first because it would fail this cast.
            this.fechaNacimiento = fechaNacimiento != DBNull.Value ? (DateTime?)fechaNacimiento : null;
            this.fechaAlta = fechaAlta != DBNull.Value ? (DateTime?)fechaAlta : null;
            // Numeric values are also checked for null and then go through Convert.ToInt32, so a
            // decimal, long or numeric string converts. For example, a boxed 3m becomes 3.
            this.idIdioma = idIdioma != DBNull.Value && idIdioma != null ? (int?)Convert.ToInt32(idIdioma) : null;
            this.observaciones = observaciones != DBNull.Value ? (string)observaciones : null;
            this.localizableDesde = localizableDesde != DBNull.Value && localizableDesde != null ? (int?)Convert.ToInt32(localizableDesde) : null;
            this.localizableHasta = localizableHasta != DBNull.Value && localizableHasta != null ? (int?)Convert.ToInt32(localizableHasta) : null;
            this.dni = dni != DBNull.Value ? (string)dni : null;
            this.nombreCompleto = nombreCompleto != DBNull.Value ? (string)nombreCompleto : null;
            this.empresa = empresa != DBNull.Value ? (string)empresa : null;
            this.sexo = sexo != DBNull.Value ? (string)sexo : null;
            this.canalPreferencial = canalPreferencial != DBNull.Value && canalPreferencial != null ? (int?)Convert.ToInt32(canalPreferencial) : null;
            this.texto1 = texto1 != DBNull.Value ? (string)texto1 : null;
            this.texto2 = texto2 != DBNull.Value ? (string)texto2 : null;
            this.texto3 = texto3 != DBNull.Value ? (string)texto3 : null;
            this.num1 = num1 != DBNull.Value && num1 != null ? (long?)Convert.ToInt64(num1) : null;
            this.num2 = num2 != DBNull.Value && num2 != null ? (long?)Convert.ToInt64(num2) : null;
            this.num3 = num3 != DBNull.Value && num3 != null ? (long?)Convert.ToInt64(num3) : null;
            // The prioridad arrives as a decimal and is narrowed to int by the cast.
            this.prioridad = (int)prioridad;
            // A DBNull here becomes null. If a null skill is saved later, Save writes it as "".
            this.atributoSkill = atributoSkill != DBNull.Value ? (string)atributoSkill : null;
            this.idTimeZoneShift = idTimeZoneShift != DBNull.Value && idTimeZoneShift != null ? (long?)Convert.ToInt64(idTimeZoneShift) : null;
            this.atributo_Segmento = atributo_Segmento != DBNull.Value ? (string)atributo_Segmento : null;
            DatosCliente = new DicDatosCliente(IdSujeto);
            // This overload always clears the locator list, so the Localizadores property rebuilds
            // it from IdSujeto the next time it is read.
            localizadores = null;
        }

        /// <summary>
        /// Resets the record to the placeholder state: IdSujeto 0, TipId -1, "?" in most text
        /// fields, nulls in nullable fields and prioridad 0.
        /// </summary>
        internal void LoadDefaultCliente()
        {
            // Forty arguments with null in the Localizadores position bind this call to the typed
            // overload.
            this.Load(0, -1, "?", "?", "?", "?", "?", "?", "?", "?", "?",
                        "?", "?", "?", "?", "?", "?", "?",
                        null, null, null, "?", null, null,
                        "?", "?", "?", "?", null,
                        "?", "?", "?", null, null, null,
                        null, 0, "", null, "");
        }

        /// <summary>
        /// Writes pending changes to CLIENTES and/or tbIdentidadSujetoCampanya, each with its own
        /// UPDATE on one connection. It returns ReturnMessages.Ok on success, or a warning message
        /// for IdSujeto 0. Any database error is logged and rethrown. It never inserts a row.
        /// </summary>
        public ReturnMessage Save()
        {
            try
            {
                // Id 0 is the placeholder id from LoadDefaultCliente. It is rejected with a traced
                // warning before any connection is opened.
                if (IdSujeto == 0)
                {
                    Traces.Warning(ReturnMessageTypes.SaveClienteZeroNotAllowed.ToDescription());
                    return ReturnMessages.SaveClienteZeroNotAllowed;
                }

                // With neither flag set, no connection is opened and Ok is returned at once.
                if (dirtyClientes || dirtyIsc)
                {
                    using (OdbcConnection evolutionDb = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    {
                        evolutionDb.Open();

                        string query;
                        // The CLIENTES UPDATE writes every CLIENTES column, not only the ones that
                        // changed.
                        if (dirtyClientes)
                        {
                            // Load bypasses the Observaciones setter, so loaded text can be longer
                            // than the column size. It is cut here before the write. Assigning
                            // through the property also sets dirtyClientes, which is already true
                            // at this point.
                            if (this.Observaciones != null && this.Observaciones.Length > AtributosCliente.Observaciones.Size())
                                this.Observaciones = this.Observaciones.Substring(0, AtributosCliente.Observaciones.Size());

                            // ODBC uses positional "?" markers, so the parameters added below must
                            // follow exactly this column order, with IdSujeto last for the WHERE
                            // clause.
                            query = @"UPDATE CLIENTES SET
	                                    TipId = ?,
	                                    IdOriginal = ?,
	                                    Nombre = ?,
	                                    Apellido1 = ?,
	                                    Apellido2 = ?,
	                                    Direccion = ?,
	                                    Poblacion = ?,
	                                    CODIGO_POSTAL = ?,
	                                    Provincia = ?,
	                                    Pais = ?,
	                                    Telefono = ?,
	                                    Telefono2 = ?,
	                                    Fax = ?,
	                                    Email = ?,
	                                    Email2 = ?,
	                                    Movil = ?,
	                                    Movil2 = ?,
	                                    FECHA_NACIMIENTO = ?,
	                                    FECHA_ALTA = ?,
	                                    ID_IDIOMA = ?,
	                                    Observaciones = ?,
	                                    LOCALIZABLE_DESDE = ?,
	                                    LOCALIZABLE_HASTA = ?,
	                                    sDNI = ?,
	                                    sNombreCompleto = ?,
	                                    sEmpresa = ?,
	                                    cSexo = ?,
	                                    nCanalPreferencial = ?,
	                                    Texto1 = ?,
	                                    Texto2 = ?,
	                                    Texto3 = ?,
	                                    Num1 = ?,
	                                    Num2 = ?,
	                                    Num3 = ?
                                       WHERE
                                        idSujeto = ?";

                            using (OdbcCommand command = evolutionDb.CreateCommand())
                            {
                                command.CommandText = query;
                                // The names given to AddParameter are only labels; ODBC binds
                                // these values by their position.
                                AddParameter(command, "TipId", this.TipId);
                                AddParameter(command, "IdOriginal", this.IdOriginal);
                                AddParameter(command, "Nombre", this.Nombre);
                                AddParameter(command, "Apellido1", this.Apellido1);
                                AddParameter(command, "Apellido2", this.Apellido2);
                                AddParameter(command, "Direccion", this.Direccion);
                                AddParameter(command, "Poblacion", this.Poblacion);
                                AddParameter(command, "CodigoPostal", this.CodigoPostal);
                                AddParameter(command, "Provincia", this.Provincia);
                                AddParameter(command, "Pais", this.Pais);
                                AddParameter(command, "Telefono", this.Telefono);
                                AddParameter(command, "Telefono2", this.Telefono2);
                                AddParameter(command, "Fax", this.Fax);
                                AddParameter(command, "Email", this.Email);
                                AddParameter(command, "Email2", this.Email2);
                                AddParameter(command, "Movil", this.Movil);
                                AddParameter(command, "Movil2", this.Movil2);
                                AddParameter(command, "FechaNacimiento", this.FechaNacimiento);
                                AddParameter(command, "FechaAlta", this.FechaAlta);
                                AddParameter(command, "IdIdioma", this.IdIdioma);
                                AddParameter(command, "Observaciones", this.Observaciones);
                                AddParameter(command, "LocalizableDesde", this.LocalizableDesde);
                                AddParameter(command, "LocalizableHasta", this.LocalizableHasta);
                                AddParameter(command, "Dni", this.Dni);
                                AddParameter(command, "NombreCompleto", this.NombreCompleto);
                                AddParameter(command, "Empresa", this.Empresa);
                                AddParameter(command, "Sexo", this.Sexo);
                                AddParameter(command, "CanalPreferencial", this.CanalPreferencial);
                                AddParameter(command, "Texto1", this.Texto1);
                                AddParameter(command, "Texto2", this.Texto2);
                                AddParameter(command, "Texto3", this.Texto3);
                                AddParameter(command, "Num1", this.Num1);
                                AddParameter(command, "Num2", this.Num2);
                                AddParameter(command, "Num3", this.Num3);
                                // The id goes last to match the single marker in the WHERE clause.
                                AddParameter(command, "IdSujeto", this.IdSujeto);

                                Traces.Debug("Sentencia query CLIENTES: " + query);
                                command.ExecuteNonQuery();
                            }
                        }

                        // Runs independently of the CLIENTES update. Both can execute in the same
                        // call on the same connection, with no transaction around them.
                        if (dirtyIsc)
                        {
                            // This UPDATE touches only the four campaign fields of the client's
                            // row in tbIdentidadSujetoCampanya.
                            query = @"UPDATE tbIdentidadSujetoCampanya SET
	                                    Prioridad = ?,
										atributoSkill = ?,
                                        IdTimeZoneShift = ?,
                                        Atributo_Segmento = ?
                                    WHERE
                                        idSujeto = ?";

                            using (OdbcCommand command = evolutionDb.CreateCommand())
                            {
                                command.CommandText = query;
                                AddParameter(command, "Prioridad", Prioridad);
                                // A null skill or segment is written as an empty string. A null
                                // time-zone shift goes through AddParameter and is stored as NULL.
                                AddParameter(command, "AtributoSkill", AtributoSkill ?? "");
                                AddParameter(command, "IdTimeZoneShift", IdTimeZoneShift);
                                AddParameter(command, "Atributo_Segmento", Atributo_Segmento ?? "");
                                AddParameter(command, "IdSujeto", IdSujeto);

                                Traces.Debug("Sentencia query CLIENTES_ISC: " + query);
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }

                // The dirty flags are not changed here, so later Save calls write the same tables
                // again.
                return ReturnMessages.Ok;
            }
            catch (Exception ex)
            {
                // The failure is logged and rethrown; callers get the exception, not a
                // ReturnMessage.
                Traces.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Adds one positional parameter. A null value is replaced with DBNull.Value so that ODBC
        /// sends SQL NULL.
        /// </summary>
        private static void AddParameter(OdbcCommand command, string name, object value)
        {
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }

        #region MÉTODOS
        /// <summary>
        /// Returns the column size that AtributosCliente gives for a property name, or 0 when the
        /// name is not a member of that enum. For example, PropertyMaxLen("Nombre") returns
        /// AtributosCliente.Nombre.Size(), and an unknown name returns 0.
        /// </summary>
        public static int PropertyMaxLen(string columnName)
        {
            // Enum.TryParse here matches names case-sensitively, so "nombre" gives 0.
            return Enum.TryParse(columnName, out AtributosCliente atrib) ? atrib.Size() : 0;
        }
    #endregion MÉTODOS
        #region MÉTODOS ObjectDataSource Control
        /// <summary>
        /// The default Select method for ObjectDataSource: the control reads the client held in the
        /// session.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select, true)]
        public static Cliente GetClienteActual()
        {
            // Returns the session's instance itself, not a copy, so a control that edits it edits
            // the session client.
            return MySession.Cliente;
        }

        /// <summary>
        /// The default Update method for ObjectDataSource. It copies the posted client into the
        /// session client and saves it. It returns false when there is no session client.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Update, true)]
        public static bool UpdateClienteActual(Cliente cliente)
        {
            if (MySession.Cliente != null)
            {
                // Load(Cliente) does not set dirty flags, and it does nothing when cliente is
                // null. The session client is then saved with its current values.
                MySession.Cliente.Load(cliente);
                // Both flags are forced on because Load never sets them. This makes Save run both
                // UPDATEs, whatever fields the control actually changed.
                MySession.Cliente.dirtyClientes = MySession.Cliente.dirtyIsc = true;
                // Save returns a warning message for IdSujeto 0 and rethrows any database error,
                // so this call can end with an exception as well as with a boolean.
                return MySession.Cliente.Save().IsOk;
            }
            return false;
        }

        #region NO IMPLEMENTADO
        [DataObjectMethod(DataObjectMethodType.Delete, true)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public static void Delete_NoImplementado(Cliente c)
        {

        }

        [DataObjectMethod(DataObjectMethodType.Insert, true)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public static void Insert_NoImplementado(Cliente c)
        {

        }
        #endregion NO IMPLEMENTADO
        #endregion MÉTODOS ObjectDataSource Control


        // Esto es para ocultar los metodos de System.Object en los controles ObjectDataSource
        #region System.Object members
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public new String ToString()
        {
            // These members hide the System.Object ones with new and forward to them unchanged.
            // EditorBrowsable(Never) keeps them out of editor lists and ObjectDataSource method
            // pickers.
            return base.ToString();
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public static new Boolean Equals(Object objA, Object objB)
        {
            return Object.Equals(objA, objB);
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public new Boolean Equals(Object obj)
        {
            return base.Equals(obj);
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public static Boolean ReferenceEquals(Object objA, Object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public new Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType()
        {
            // The reflection indexer calls this.GetType(), which resolves to this member and
            // returns the same runtime type as Object.GetType.
            return base.GetType();
        }
        #endregion

    }
}

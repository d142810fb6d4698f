/*
 * Holds one customer whose data is split over two tables, CLIENTES and tbIdentidadSujetoCampanya,
 * joined on idSujeto, and moves that data between the database and memory. Constructors fill the
 * fields through Load overloads that read an ODBC query result, a DataRow, another Customer or
 * explicit values, and these mostly assign fields without marking anything as changed. Property
 * setters pass strings through a size-limited Substring taken from CustomerAttributes and raise
 * one of two dirty flags, one per table. Save then issues an UPDATE only for the tables whose flag
 * is set. Static helpers expose the customer held in MySession to data-bound pages and write it
 * back.
 */
using System;
using System.Linq;
using System.Data.Odbc;
using Dapper;
using System.Data;
using System.Reflection;
using System.ComponentModel;

using System.Diagnostics;
using System.Web;
using ZALTEVAN.Evolution.Types.TZ;
using System.Web.Configuration;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>
    /// Class managing the CLIENTES table.
    /// </summary>
    [DataObject]
    public class Customer
    {
        #region INSERT

        /// <summary>
        /// Raised by every setter of a CLIENTES column and by UpdateCurrentCustomer. OriginalId
        /// raises it only on a real change; all other setters raise it on any assignment. Save runs
        /// the CLIENTES UPDATE only while it is true. Nothing in this class sets it back to false.
        /// </summary>
        bool dirtyClientes;
        /// <summary>
        /// Counterpart of dirtyClientes for the four columns kept in tbIdentidadSujetoCampanya:
        /// Priority, SkillAttribute, IdTimeZoneShift (also reached through TimeZone) and
        /// Segment_Attribute. Like dirtyClientes, it is never set back to false here.
        /// </summary>
        bool dirtyIsc;

		/// <summary>
		/// Value of idSujeto, used as the WHERE value of both UPDATEs in Save. Save refuses zero,
		/// which is what LoadDefaultCustomer sets and what a failed lookup by id leaves behind.
		/// </summary>
		long customerId;
        int tipId;
		string originalId;
		string name;        
        /// <summary>
        /// Holds the Apellido1 column. It is written both by SecondName and, when LegacyLastName is
        /// off, by LastName.
        /// </summary>
        string secondName;
		/// <summary>
		/// Holds the Apellido2 column. It is reached through SecondLastName, or through LastName
		/// when LegacyLastName is true.
		/// </summary>
		string lastName;
		string address;  
        string city;
		string zipCode;
		string state;  
        string country;
		string phone;
		string phone2;
		string fax;
		string email;
		string email2;
		/// <summary>
		/// Shared by Cellular and CellPhone, which are two names for the same Movil value;
		/// cellular2 is shared in the same way by Cellular2 and CellPhone2.
		/// </summary>
		string cellular;
		string cellular2;
		DateTime? birthDate;
		DateTime? creationDate;
		int? languageId;
        string remarks;
		/// <summary>
		/// callFrom and callUntil hold LOCALIZABLE_DESDE and LOCALIZABLE_HASTA. The query aliases
		/// the latter as CallUpTo, and the explicit-value Load receives it as callUpTo.
		/// </summary>
		int? callFrom;
		int? callUntil;
		string personalId;
		/// <summary>
		/// Backs FullName and the sNombreCompleto column. It is stored on its own and is never
		/// built from Name and the surnames.
		/// </summary>
		string completeName;
		string company;
		string gender;
		int? preferredChannel;
		string text1;
		string text2;
		string text3;
		long? num1;
		long? num2;
        long? num3;
        /// <summary>
        /// The fields from priority through segment_Attribute live in tbIdentidadSujetoCampanya,
        /// not CLIENTES, so their setters raise dirtyIsc instead of dirtyClientes.
        /// </summary>
        int priority;
        string skillAttribute;
        /// <summary>
        /// Only the numeric identifier is stored; TimeZone turns it into an object on each read.
        /// </summary>
        long? idTimeZoneShift;
        string segment_Attribute;
        /// <summary>
        /// Created lazily by the Locators getter from the CustomerId current at first read. The
        /// Load overloads either copy a given instance or leave this field null.
        /// </summary>
        Locators locators;

        /// <summary>
        /// CustomerId
        /// </summary>
		[DataObjectField(true, true, false)]
		public long CustomerId
        {
			get { return customerId; }			
			// Changing the id also changes which row Save updates, since CustomerId is the WHERE
			// value of both statements. The flag is raised even when the same value is assigned
			// again.
			set
            {
                customerId = value;
                dirtyClientes = true;
            }
		}

        /// <summary>
        /// Tipo de identificación
        /// </summary>
		[DataObjectField(false, false, false)]
        public int TipId
        {
            get { return tipId; }
            set
            {
                tipId = value;
                dirtyClientes = true;
            }
        }

		/// <summary>
        /// Código del sujeto en entornos automáticos
		/// </summary>
		[DataObjectField(false, false, false, 36)]
		public string OriginalId
        {
			get { return originalId; }
			set
            {
                // The value is passed through StringExtensionMethods.Substring with the IdOriginal
                // size, as every bounded string setter here does. Unlike the others, the flag is
                // raised only when the result differs from the stored value, so assigning the same
                // id twice leaves the customer unmarked.
                var newValue = StringExtensionMethods.Substring(value, CustomerAttributes.IdOriginal.Size());
                if (originalId != newValue)
                { 
                    originalId = newValue;
                    dirtyClientes = true;
                }
			}
		}

        /// <summary>
        /// Nombre del sujeto
        /// </summary>
        [DataObjectField(false, false, false, 50)]
        public string Name
        {
            get { return name; }
            set
            {
                name = StringExtensionMethods.Substring(value, CustomerAttributes.Nombre.Size());
                dirtyClientes = true;
            }
        }

        /// <summary>
        /// Primer apellido del sujeto (a partir de 4.11.2 obsoleto)
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This property should no longer be used, please use SecondLastName instead.")]
        [DataObjectField(false, false, false, 50)]
        public string SecondName
        {
			get { return secondName; }
			set
            {
                // Writes Apellido1 bounded by the Apellido1 size. LastName writes this same field
                // whenever LegacyLastName is not enabled.
                secondName = StringExtensionMethods.Substring(value, CustomerAttributes.Apellido1.Size());
                dirtyClientes = true;
            }
		}

        /// <summary>
		/// Segundo apellido del sujeto
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string LastName
        {
            get
            {
                // LegacyLastName is read from the web configuration on every get and set.
                // bool.Parse accepts only true or false, ignoring case and surrounding spaces, and
                // throws for a missing key or any other text. The empty catch turns that into
                // false, so the non-legacy mapping is the default.
                bool legacyLastName = false;
                try
                {
                    legacyLastName = bool.Parse(WebConfigurationManager.AppSettings["LegacyLastName"]);
                }
                catch (Exception )
                {
                    
                }
                // In legacy mode LastName returns Apellido2; otherwise it is an alias of
                // SecondName and returns Apellido1.
                if (legacyLastName) return lastName;
                return secondName;
            }
			set
            {
                 bool legacyLastName = false;
                try
                {
                    legacyLastName = bool.Parse(WebConfigurationManager.AppSettings["LegacyLastName"]);
                }
                catch (Exception )
                {
                    
                }
                // Example with the setting absent: LastName = "Ruiz" stores "Ruiz" in secondName,
                // so SecondName then returns "Ruiz" and SecondLastName keeps its old value. With
                // LegacyLastName set to true, the same assignment goes to lastName instead.
                if (legacyLastName)
                {
                    lastName = StringExtensionMethods.Substring(value, CustomerAttributes.Apellido2.Size());
                }
                else
                {
                    secondName = StringExtensionMethods.Substring(value, CustomerAttributes.Apellido1.Size());
                }
                
                
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Segundo apellido del sujeto
		/// </summary>
		[DataObjectField(false, false, false, 50)]
        public string SecondLastName
        {
			// Always maps to Apellido2, whatever LegacyLastName says. Load(Customer) copies this
			// property, not LastName, into the lastName argument.
			get { return lastName; }
			set
            {
                lastName = StringExtensionMethods.Substring(value, CustomerAttributes.Apellido2.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Dirección
		/// </summary>
		[DataObjectField(false, false, true, 150)]
        public string Address
        {
            get { return address; }
            set
            {
                address = StringExtensionMethods.Substring(value, CustomerAttributes.Direccion.Size());
                dirtyClientes = true;
            }
        }

		/// <summary>
		/// Población
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string City
        {
			get { return city; }
			set
            {
                city = StringExtensionMethods.Substring(value, CustomerAttributes.Poblacion.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Código postal
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string ZIPCode
        {
			get { return zipCode; }
			set
            {
                zipCode = StringExtensionMethods.Substring(value, CustomerAttributes.CodigoPostal.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Provincia
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string State
        {
			get { return state; }
			set
            {
                state = StringExtensionMethods.Substring(value, CustomerAttributes.Provincia.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// País
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string Country
        {
			get { return country; }
			set
            {
                country = StringExtensionMethods.Substring(value, CustomerAttributes.Pais.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Teléfono número 1
		/// </summary>
		[DataObjectField(false, false, true, 20)]
        public string Phone
        {
			get { return phone; }
			set
            {
                phone = StringExtensionMethods.Substring(value, CustomerAttributes.Telefono.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Teléfono número 2
		/// </summary>
		[DataObjectField(false, false, true, 20)]
        public string Phone2
        {
			get { return phone2; }
			set
            {
                phone2 = StringExtensionMethods.Substring(value, CustomerAttributes.Telefono2.Size());
                dirtyClientes = true;
            }
		}

        /// <summary>
        /// Fax
        /// </summary>
        [DataObjectField(false, false, true, 20)]
        public string Fax
        {
            get { return fax; }
            set
            {
                fax = StringExtensionMethods.Substring(value, CustomerAttributes.Fax.Size());
                dirtyClientes = true;
            }
        }

		/// <summary>
		/// Email número 1
		/// </summary>
		[DataObjectField(false, false, true, 100)]
        public string Email
        {
			get { return email; }
			set
            {
                email = StringExtensionMethods.Substring(value, CustomerAttributes.Email.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Email número 2
		/// </summary>
		[DataObjectField(false, false, true, 100)]
        public string Email2
        {
			get { return email2; }
			set
            {
                email2 = StringExtensionMethods.Substring(value, CustomerAttributes.Email2.Size());
                dirtyClientes = true;
            }
		}

        /// <summary>
        /// Hidden from the editor but not obsolete. It reads and writes the same field as
        /// CellPhone, and it is the name that Save and Load(Customer) use for Movil.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DataObjectField(false, false, true, 20)]
        public string Cellular
        {
            get { return cellular; }
            set
            {
                cellular = StringExtensionMethods.Substring(value, CustomerAttributes.Movil.Size());
                dirtyClientes = true;
            }
        }

		/// <summary>
		/// Móvil número 1
		/// </summary>
		[DataObjectField(false, false, true, 20)]
        public string CellPhone
        {
			get { return cellular; }
			set
            {
                cellular = StringExtensionMethods.Substring(value, CustomerAttributes.Movil.Size());
                dirtyClientes = true;
            }
		}

        /// <summary>
        /// Editor-hidden twin of CellPhone2 over the cellular2 field. Save and Load(Customer) use
        /// this name for Movil2.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DataObjectField(false, false, true, 20)]
        public string Cellular2
        {
            get { return cellular2; }
            set
            {
                cellular2 = StringExtensionMethods.Substring(value, CustomerAttributes.Movil2.Size());
                dirtyClientes = true;
            }
        }

        /// <summary>
        /// Móvil número 2
        /// </summary>
        [DataObjectField(false, false, true, 20)]
        public string CellPhone2
        {
            get { return cellular2; }
            set
            {
                cellular2 = StringExtensionMethods.Substring(value, CustomerAttributes.Movil2.Size());
                dirtyClientes = true;
            }
        }

		/// <summary>
		/// Fecha de nacimiento
		/// </summary>
		[DataObjectField(false, false, true)]
        public DateTime? BirthDate
        {
			get { return birthDate; }
			set
            {
                birthDate = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Fecha de creación del registro
		/// </summary>
		[DataObjectField(false, false, true)]
        public DateTime? CreationDate
        {
			get { return creationDate; }
			set
            {
                creationDate = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Identificador de idioma
		/// </summary>
		[DataObjectField(false, false, true)]
        public int? LanguageId
        {
			get { return languageId; }
			set
            {
                languageId = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Comentarios
		/// </summary>
		[DataObjectField(false, false, true, 8000)]
        public string Remarks
        {
            get { return remarks; }
            set
            {
                // Remarks is bounded here, and Save checks its length once more before writing.
                remarks = StringExtensionMethods.Substring(value, CustomerAttributes.Observaciones.Size());
                dirtyClientes = true;
            }
        }

		/// <summary>
		/// Hora inicial localizable en llamada
		/// </summary>
		[DataObjectField(false, false, true)]
        public int? CallFrom
        {
			get { return callFrom; }
			set
            {
                callFrom = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Hora final localizable en llamada
		/// </summary>
		[DataObjectField(false, false, true)]
        public int? CallUntil
        {
			get { return callUntil; }
			set
            {
                callUntil = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// DNI
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string PersonalId
        {
			get { return personalId; }
			set
            {
                personalId = StringExtensionMethods.Substring(value, CustomerAttributes.Dni.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Nombre del cliente
		/// </summary>
		[DataObjectField(false, false, true, 250)]
        public string FullName
        {
			get { return completeName;}
			set {
                completeName = StringExtensionMethods.Substring(value, CustomerAttributes.NombreCompleto.Size()); 
                dirtyClientes = true;
			}
		}

		/// <summary>
		/// Empresa
		/// </summary>
		[DataObjectField(false, false, true, 250)]
        public string Company
        {
			get { return company; }
			set
            {
                company = StringExtensionMethods.Substring(value, CustomerAttributes.Empresa.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Sexo
		/// </summary>
		[DataObjectField(false, false, true, 1)]
        public string Gender
        {
			get { return gender; }
			set
            {
                gender = StringExtensionMethods.Substring(value, CustomerAttributes.Sexo.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Canal preferencial de contacto
		/// </summary>
		[DataObjectField(false, false, true)]
        public int? PreferredChannel
        {
			get { return preferredChannel; }
			set
            {
                preferredChannel = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Texto 1
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string Text1
        {
			get { return text1; }
			set
            {
                text1 = StringExtensionMethods.Substring(value, CustomerAttributes.Texto1.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Texto 2
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string Text2
        {
			get { return text2; }
			set
            {
                text2 = StringExtensionMethods.Substring(value, CustomerAttributes.Texto2.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// texto 3
		/// </summary>
		[DataObjectField(false, false, true, 50)]
        public string Text3
        {
			get { return text3; }
			set
            {
                text3 = StringExtensionMethods.Substring(value, CustomerAttributes.Texto3.Size());
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Numérico 1
		/// </summary>
		[DataObjectField(false, false, true)]
        public long? Num1
        {
			get { return num1; }
			set
            {
                num1 = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Numérico 2
		/// </summary>
		[DataObjectField(false, false, true)]
        public long? Num2
        {
			get { return num2; }
			set
            {
                num2 = value;
                dirtyClientes = true;
            }
		}

		/// <summary>
		/// Numérico 3
		/// </summary>
		[DataObjectField(false, false, true)]
        public long? Num3
        {
            get { return num3; }
            set
            {
                num3 = value;
                dirtyClientes = true;
            }
        }

        /// <summary>
        /// Prioridad para Flexskill.
        /// </summary>
        [DataObjectField(false, false, true)]
        public int Priority
        {
            get { return priority; }
            set
            {
                priority = value;
                // Raises dirtyIsc rather than dirtyClientes, so a change to Priority alone makes
                // Save update only tbIdentidadSujetoCampanya.
                dirtyIsc = true;
            }
        }

        /// <summary>
        /// Atributo SkillAtribute para Flexskill.
        /// </summary>
        [DataObjectField(false, false, true)]
        public string SkillAttribute
        {
            get { return skillAttribute; }
            set
            {
                // Unlike the CLIENTES strings, this value and Segment_Attribute are stored without
                // any size limit. Save writes a null here as an empty string.
                skillAttribute = value;
                dirtyIsc = true;
            }
        }
        /// <summary>
        /// Custom time zone identifier.
        /// </summary>
        [DataObjectField(false, false, true)]
        internal long? IdTimeZoneShift
        {
            // Internal, so the reflection indexer cannot reach it. Callers outside the assembly
            // set the zone through TimeZone.
            get { return idTimeZoneShift; }
            set
            {
                idTimeZoneShift = value;
                dirtyIsc = true;
            }
        }

        /// <summary>
        /// Public form of the internal IdTimeZoneShift; only the id is kept between a set and a
        /// later get.
        /// </summary>
        public TZCustomShift TimeZone
        {
            get
            {
                // No id means no time zone. Otherwise TZ_Factory.GetCustomTZ is called with
                // Configuration.ZoneNameClass on every read, so repeated reads make repeated
                // factory calls.
                if (!IdTimeZoneShift.HasValue)
                    return null;
                return TZ_Factory.GetCustomTZ(Configuration.ZoneNameClass, IdTimeZoneShift.Value);
            }
            set
            {
                // Null clears the stored id. Otherwise the id taken from the object is stored
                // through IdTimeZoneShift, whose setter has already raised dirtyIsc before the
                // line below raises it again.
                if (value == null)
                {
                    IdTimeZoneShift = null;
                }
                else
                {
                   IdTimeZoneShift = value.Id.Value();
                }
                dirtyIsc = true;
            }
        }

        /// <summary>
        /// Segment attribute.
        /// </summary>
        [DataObjectField(false, false, true)]
        public string Segment_Attribute
        {
            get { return segment_Attribute; }
            set
            {
                segment_Attribute = value;
                dirtyIsc = true;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Object" /> at the specified attribute.
        /// </summary>
        /// <value>
        /// The <see cref="Object" />.
        /// </value>
        /// <param name="s">The attribute name.</param>
        public object this[String s]
        {
            get
            {
                // GetProperty matches public properties by exact, case-sensitive name, so "name"
                // fails where "Name" works. Reads and writes go through the real accessors, so
                // LastName still follows LegacyLastName, and setters still bound strings and raise
                // dirty flags.
                PropertyInfo prop = GetType().GetProperty(s);
                if (prop == null)
                    throw new Exception("The component '" + this.GetType().ToString() + "' does not contain the '" + s + "' property.");
                else
                    return prop.GetValue(this, null);
            }
            set
            {
                PropertyInfo prop = GetType().GetProperty(s);
                // An unknown name throws rather than being ignored. A value of the wrong type
                // makes SetValue throw, because no conversion is done here.
                if (prop == null)
                    throw new Exception("The component '" + this.GetType().ToString() + "' does not contain the '" + s + "' property.");
                else
                    prop.SetValue(this, value, null);
            }
        }

        public Locators Locators
        {
            get
            {
                // The first read creates a Locators for the CustomerId held at that moment and
                // keeps it; later id changes do not rebuild it. Load(Customer) reads this property
                // on its source, so copying a customer also creates the source's Locators if it
                // had none.
                return locators ?? (locators = new Locators(CustomerId));
            }
            set
            {
                // Assigning raises no dirty flag, and Save writes nothing from Locators.
                locators = value;
            }
        }

        /// <summary>
        /// Replaced by a new DicCustomerData for the loaded id in both field-assigning Load
        /// overloads. Save does not write it.
        /// </summary>
        public DicCustomerData CustomerData { get; set; }
		#endregion

        #region INIT
        public Customer()
        {
            // A new customer starts as the placeholder from LoadDefaultCustomer, with id 0, so
            // Save refuses it. Setting CustomerId alone raises dirtyClientes, and a following Save
            // then writes TipId -1 and the "?" placeholders into every CLIENTES text column of
            // that row.
            LoadDefaultCustomer();
        }

        internal Customer(long customerId)
        {		
			// The bool result of Load is dropped. When no joined row exists, every field keeps its
			// language default, so CustomerId reads 0 and the strings are null.
			Load(customerId);			
		}

        internal Customer(Customer customer)
        {
            // A null source leaves every field at its language default. The dynamic overload
            // differs here: it falls back to LoadDefaultCustomer.
            Load(customer);
        }

        internal Customer(dynamic customer)
        {
            // Overload choice happens at run time because the parameter is dynamic. A null value
            // produces the placeholder customer.
            Load(customer);
        }

        internal Customer(DataRow customer)
        {
            // A null row loads nothing and leaves the language defaults.
            Load(customer);
        }

        internal Customer(long customerId, int tipId, string originalId,
            string name, string secondName, string lastName, string address,
            string city, string zipCode, string state, string country,
            string phone, string phone2, string fax, string email,
            string email2, string cellular, string cellular2, DateTime? birthDate,
            DateTime? creationDate, int? languageId, string remarks, int? callFrom,
            int? callUntil, string personalId, string completeName, string company,
            string gender, int? preferredChannel, string text1,
            string text2, string text3, long? num1,
            long? num2, long? num3, Locators locators= null, int priority = 0,
            string skillAttribute = null, long? idTimeZoneShift = null)
        {
            // segment_Attribute is not a parameter of this constructor, so it takes the Load
            // default, an empty string. A given locators argument is copied, not kept.
            Load(customerId, tipId, originalId, name, secondName, lastName, address, city, zipCode, state, country, phone, phone2, fax, email, email2, cellular, cellular2, birthDate, creationDate, languageId, remarks, callFrom, callUntil, personalId, completeName, company, gender, preferredChannel, text1, text2, text3, num1, num2, num3, locators, priority, skillAttribute, idTimeZoneShift);			
		}
        #endregion

        #region LOAD

        /// <summary>
        /// Loads the Customer with the desidered CustomerId.
        /// </summary>
        /// <param name="customerId">The CustomerId of the desired Customer.</param>
        /// <returns>True in case the Customer is found, false otherwise.</returns>
        internal bool Load(long customerId)
        {
            try
            {
                // Opens a fresh ODBC connection per call; the using block closes it on every exit
                // path, including the rethrow below.
                using (OdbcConnection cn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    cn.Open();
                    // The id is a long formatted straight into the SQL text. Because of the INNER
                    // JOIN, a customer with no tbIdentidadSujetoCampanya row counts as not found.
                    // The aliases must match the member names that Load(dynamic) reads, including
                    // ZIP and CallUpTo, which differ from the property names ZIPCode and
                    // CallUntil.
                    var query = string.Format(@"SELECT	
	                                    c.IdSujeto as CustomerId,
	                                    c.TipId,
	                                    c.IdOriginal as OriginalId,
	                                    c.Nombre as Name,
	                                    c.Apellido1 as SecondName,
	                                    c.Apellido2 as LastName,
	                                    c.Direccion as Address,
	                                    c.Poblacion as City,
	                                    c.CODIGO_POSTAL AS ZIP,
	                                    c.Provincia as State,
	                                    c.Pais as Country,
	                                    c.Telefono as Phone,	
	                                    c.Telefono2 as Phone2,
	                                    c.Fax,
	                                    c.Email,
	                                    c.Email2,
	                                    c.Movil as Cellular,
	                                    c.Movil2 as Cellular2,
	                                    c.FECHA_NACIMIENTO AS BirthDate,
	                                    c.FECHA_ALTA AS CreationDate,
	                                    c.ID_IDIOMA AS LanguageId,
	                                    c.Observaciones as Remarks,
	                                    c.LOCALIZABLE_DESDE AS CallFrom,
	                                    c.LOCALIZABLE_HASTA AS CallUpTo,
	                                    c.sDNI AS PersonalId,
	                                    c.sNombreCompleto AS FullName,
	                                    c.sEmpresa AS Company,
	                                    c.cSexo AS Gender,
	                                    c.nCanalPreferencial AS PreferredChannel,
	                                    c.Texto1 as Text1,
	                                    c.Texto2 as Text2,
	                                    c.Texto3 as Text3,
	                                    c.Num1,
	                                    c.Num2,
	                                    c.Num3,
                                        isc.Prioridad as Priority,
	                                    isc.AtributoSkill as SkillAttribute,
                                        isc.IdTimeZoneShift,
                                        isc.Atributo_Segmento as segment_Attribute
                                    FROM
	                                    CLIENTES c
                                        INNER JOIN tbIdentidadSujetoCampanya isc ON c.idSujeto = isc.idSujeto
                                    WHERE
                                        c.idSujeto = {0}",
                                    customerId);

                    // Dapper returns dynamic rows, and only the first is used.
                    var customer = cn.Query(query).FirstOrDefault();
                    // A missing customer is traced and reported as false, with this instance left
                    // untouched.
                    if (customer == null)
                    {
                        Traces.Trace(string.Format("Customer.Load CustomerId={0} not found", customerId));
                        return false;
                    }
                    // The argument is dynamic, so this call binds at run time to Load(dynamic),
                    // which maps the aliased members onto the fields.
                    Load(customer);
                    return true;
                }
            }
            catch (Exception cc)
            {
                // Failures are logged and rethrown, so callers see the original exception.
                Traces.Error(cc);
                throw;
            }
        }

        /// <summary>        
        /// Loads the Customer with the values on the object.
        /// </summary>
        /// <param name="customer">The customer to be loaded.</param>
        internal void Load (Customer customer)
        {
            // Copies through SecondLastName and Cellular/Cellular2, so the copy receives Apellido2
            // and both mobiles whatever LegacyLastName says. The source's Locators reaches the
            // target as a new Locators built from it. Dirty flags are not copied, and CustomerData
            // is rebuilt for the copied id.
            if (customer != null)
            {
                Load(customer.CustomerId, customer.TipId, customer.OriginalId, customer.Name, customer.SecondName,
                customer.SecondLastName, customer.Address, customer.City, customer.ZIPCode, customer.State, customer.Country,
                customer.Phone, customer.Phone2, customer.Fax, customer.Email, customer.Email2, customer.Cellular,
                customer.Cellular2, customer.BirthDate, customer.CreationDate, customer.LanguageId, customer.Remarks,
                customer.CallFrom, customer.CallUntil, customer.PersonalId, customer.FullName, customer.Company,
                customer.Gender, customer.PreferredChannel, customer.Text1, customer.Text2, customer.Text3,
                customer.Num1, customer.Num2, customer.Num3, customer.Locators, customer.Priority, customer.SkillAttribute, customer.IdTimeZoneShift, customer.segment_Attribute);
            }
        }

        /// <summary>        
        /// Loads the Customer with the values on the dynamic object.
        /// </summary>
        /// <param name="customer">The customer to be loaded.</param>
        internal void Load(dynamic customer)
        {
            if (customer != null)
            {
                // At run time these 39 arguments bind to the decimal-typed Load overload, whose
                // parameters follow the same order. The long-typed overload would need a Locators
                // in the position where Priority is passed.
                Load(customer.CustomerId, customer.TipId, customer.OriginalId, customer.Name, customer.SecondName,
                customer.LastName, customer.Address, customer.City, customer.ZIP, customer.State, customer.Country,
                customer.Phone, customer.Phone2, customer.Fax, customer.Email, customer.Email2, customer.Cellular,
                customer.Cellular2, customer.BirthDate, customer.CreationDate, customer.LanguageId, customer.Remarks,
                customer.CallFrom, customer.CallUpTo, customer.PersonalId, customer.FullName, customer.Company,
                customer.Gender, customer.PreferredChannel, customer.Text1, customer.Text2, customer.Text3,
                customer.Num1, customer.Num2, customer.Num3, customer.Priority, customer.SkillAttribute, customer.IdTimeZoneShift, customer.segment_Attribute);
            }
            else
                LoadDefaultCustomer();
        }

        /// <summary>        
        /// Loads the Customer with the values on the data row.
        /// </summary>
        /// <param name="customer">The row to be loaded.</param>
        internal void Load(DataRow customer)
        {
            if (customer != null)
            {
                // Column names here are the table's own names, not the aliases used by Load(long).
                // The integers are widened to decimal to fit the decimal-typed overload, which the
                // named arguments at the end select.
                decimal CustomerId = Convert.ToInt64(customer["IdSujeto"]);
                decimal TipId = Convert.ToInt32(customer["TIPID"]);
                string OriginalId = Convert.ToString(customer["IDORIGINAL"]);
                string name = Convert.ToString(customer["NOMBRE"]);
                string secondName = Convert.ToString(customer["APELLIDO1"]);
                // DBNull becomes null for these text columns. IDORIGINAL, NOMBRE and APELLIDO1
                // above use Convert.ToString directly instead, which turns DBNull into an empty
                // string.
                string lastName = customer["APELLIDO2"] == DBNull.Value ? null : Convert.ToString(customer["APELLIDO2"]);
                string address = customer["DIRECCION"] == DBNull.Value ? null : Convert.ToString(customer["DIRECCION"]);
                string city = customer["POBLACION"] == DBNull.Value ? null : Convert.ToString(customer["POBLACION"]);
                string zipCode = customer["CODIGO_POSTAL"] == DBNull.Value ? null : Convert.ToString(customer["CODIGO_POSTAL"]);
                string state = customer["PROVINCIA"] == DBNull.Value ? null : Convert.ToString(customer["PROVINCIA"]);
                string country = customer["PAIS"] == DBNull.Value ? null : Convert.ToString(customer["PAIS"]);

                string phone = customer["TELEFONO"] == DBNull.Value ? null : Convert.ToString(customer["TELEFONO"]);
                string phone2 = customer["TELEFONO2"] == DBNull.Value ? null : Convert.ToString(customer["TELEFONO2"]);
                string fax = customer["FAX"] == DBNull.Value ? null : Convert.ToString(customer["FAX"]);
                string email = customer["EMAIL"] == DBNull.Value ? null : Convert.ToString(customer["EMAIL"]);
                string email2 = customer["EMAIL2"] == DBNull.Value ? null : Convert.ToString(customer["EMAIL2"]);
                string cellular = customer["MOVIL"] == DBNull.Value ? null : Convert.ToString(customer["MOVIL"]);
                string cellular2 = customer["MOVIL2"] == DBNull.Value ? null : Convert.ToString(customer["MOVIL2"]);
                DateTime dt;
                // Dates go through their string form and DateTime.TryParse in the current culture.
                // DBNull gives an empty string, which fails to parse and yields null, as does any
                // text that culture cannot read. The default ToString drops fractional seconds, so
                // 10:15:30.500 comes back as 10:15:30.
                DateTime? birthDate = DateTime.TryParse(Convert.ToString(customer["FECHA_NACIMIENTO"]), out dt) ? (DateTime?)dt : (DateTime?)null;
                DateTime? creationDate = DateTime.TryParse(Convert.ToString(customer["FECHA_ALTA"]), out dt) ? (DateTime?)dt : (DateTime?)null;
                int iInt;
                // Integers follow the same string-then-TryParse pattern, so DBNull or non-integer
                // text gives null. A value that prints with a decimal point, such as "3.0", also
                // fails int.TryParse and becomes null.
                int? languageId = int.TryParse(Convert.ToString(customer["ID_IDIOMA"]), out iInt) ? (int?)iInt : (int?)null;
                string remarks = customer["OBSERVACIONES"] == DBNull.Value ? null : Convert.ToString(customer["OBSERVACIONES"]);
                int? callFrom = int.TryParse(Convert.ToString(customer["LOCALIZABLE_DESDE"]), out iInt) ? (int?)iInt : (int?)null;
                int? callUntil = int.TryParse(Convert.ToString(customer["LOCALIZABLE_HASTA"]), out iInt) ? (int?)iInt : (int?)null;
                string personalId = customer["sDNI"] == DBNull.Value ? null : Convert.ToString(customer["sDNI"]);
                string completeName = customer["sNombreCompleto"] == DBNull.Value ? null : Convert.ToString(customer["sNombreCompleto"]);
                string company = customer["sEmpresa"] == DBNull.Value ? null : Convert.ToString(customer["sEmpresa"]);
                string gender = customer["cSexo"] == DBNull.Value ? null : Convert.ToString(customer["cSexo"]);
                int? preferredChannel = int.TryParse(Convert.ToString(customer["nCanalPreferencial"]), out iInt) ? (int?)iInt : (int?)null;                
                string text1 = customer["TEXTO1"] == DBNull.Value ? null : Convert.ToString(customer["TEXTO1"]);
                string text2 = customer["TEXTO2"] == DBNull.Value ? null : Convert.ToString(customer["TEXTO2"]);
                string text3 = customer["TEXTO3"] == DBNull.Value ? null : Convert.ToString(customer["TEXTO3"]);

                long iNum;
                // long.TryParse applies the same rule to NUM1 to NUM3 and, further down, to
                // IdTimeZoneShift.
                long? num1 = long.TryParse(Convert.ToString(customer["NUM1"]), out iNum) ? (long?)iNum : (long?)null;
                long? num2 = long.TryParse(Convert.ToString(customer["NUM2"]), out iNum) ? (long?)iNum : (long?)null;
                long? num3 = long.TryParse(Convert.ToString(customer["NUM3"]), out iNum) ? (long?)iNum : (long?)null;

                // A missing or unparsable Prioridad becomes 0, not null, because Priority is a
                // plain int.
                decimal priority = int.TryParse(Convert.ToString(customer["Prioridad"]), out iInt) ? iInt : 0;
                // Convert.ToString turns DBNull into an empty string, so SkillAttribute arrives as
                // empty text rather than null.
                string skillAttribute = Convert.ToString(customer["atributoSkill"]) ?? "";

                long? idTimeZoneShift = long.TryParse(Convert.ToString(customer["IdTimeZoneShift"]), out iNum) ? (long?)iNum : (long?)null;

                // The row must carry a column named segment_Attribute, the alias used by
                // Load(long), whereas the table column written by Save is Atributo_Segmento.
                // DataRow throws ArgumentException for an absent column name.
                string segmentAttribute = Convert.ToString(customer["segment_Attribute"]) ?? ""; 
                // The named arguments Priority, SkillAttribute and IdTimeZoneShift exist only on
                // the decimal overload, and that is what selects it; the long overload spells them
                // in lower case.
                Load(CustomerId, TipId, OriginalId, name, secondName, lastName, address, city, zipCode, state, country,
                    phone,
                    phone2, fax, email, email2, cellular, cellular2, birthDate, creationDate, languageId, remarks, callFrom, callUntil, personalId, completeName,
                    company, gender, preferredChannel, text1, text2, text3, num1, num2, num3, Priority: priority, SkillAttribute: skillAttribute, IdTimeZoneShift: idTimeZoneShift, segment_Attribute: segmentAttribute);
            }
        }

        /// <summary>
        /// Loads the Customer with the given values.
        /// </summary>
		internal void Load(
			long customerId, 
			int tipId, 
			string originalId, 
			string name, 
			string secondName, 
			string lastName = null, 
			string address = null, 
			string city = null, 
			string zipCode = null,
			string state = null, 
			string country = null, 
			string phone = null,
			string phone2 = null, 
			string fax = null, 
			string email = null, 
			string email2 = null, 
			string cellular = null,
			string cellular2 = null, 
			DateTime? birthDate = null, 
			DateTime? creationDate = null, 
			int? languageId = null, 
			string remarks = null,
			int? callFrom = null, 
			int? callUpTo = null, 
			string personalId = null, 
			string completeName = null,
			string company = null, 
			string gender = null, 
			int? preferredChannel = null, 
			string text1 = null,
			string text2 = null, 
			string text3 = null, 
			long? num1 = null,
			long? num2 = null, 
			long? num3 = null, 
            Locators locators = null,
            int priority = 0,
            string skillAttribute = "",
            long? idTimeZoneShift = null,
            string segment_Attribute = "")
		{
			// Fields are assigned directly, bypassing the setters, so no string is bounded and
			// neither dirty flag changes. Freshly loaded values therefore count as unchanged until
			// a setter runs.
			this.customerId = customerId;
			this.tipId = tipId;
			this.originalId = originalId;
			this.name = name;
			this.secondName = secondName;
			this.lastName = lastName;
			this.address = address;
			this.city = city;
			this.zipCode = zipCode;
			this.state = state;
			this.country = country;
			this.phone = phone;
			this.phone2 = phone2; 
			this.fax = fax;
			this.email = email;
			this.email2 = email2;
			this.cellular = cellular; 
			this.cellular2 = cellular2;
			this.birthDate = birthDate;
			this.creationDate = creationDate;
			this.languageId = languageId;
			this.remarks = remarks;
			this.callFrom = callFrom;
			// The callUpTo parameter fills callUntil; the two names refer to the same column.
			this.callUntil = callUpTo;
			this.personalId = personalId;
			this.completeName = completeName;
			this.company = company;
			this.gender = gender;
			this.preferredChannel = preferredChannel;
			this.text1 = text1;
			this.text2 = text2; 
			this.text3 = text3;
			this.num1 = num1;
			this.num2 = num2;
            this.num3 = num3;
            this.priority = priority;
            this.skillAttribute = skillAttribute;
            this.idTimeZoneShift = idTimeZoneShift;
            this.segment_Attribute = segment_Attribute;

            // CustomerData is rebuilt for the new id on every load, replacing any previous
            // instance.
            this.CustomerData = new DicCustomerData(customerId);

            // A given Locators is copied through its copy constructor. Null leaves the field
            // empty, so the getter creates one on first read.
            this.locators = locators == null ? null : new Locators(locators);
        }

        #endregion

        #region LOAD BY ROW

        /// <summary>
        /// Object Builder
        /// </summary>
        /// <param name="IdSujeto">IdSujeto</param>
        /// <param name="TipID">Tipo de identificación</param>
        /// <param name="IdOriginal">Código del sujeto en entornos automáticos</param>
        /// <param name="Nombre">Nombre del sujeto</param>
        /// <param name="Apellido1">Primer apellido del sujeto (a partir de 4.11.2 obsoleto)</param>
        /// <param name="Apellido2">Segundo apellido del sujeto</param>
        /// <param name="Direccion">Dirección</param>
        /// <param name="Poblacion">Población</param>
        /// <param name="ZIPCode">Código postal</param>
        /// <param name="Provincia">Provincia</param>
        /// <param name="Pais">País</param>
        /// <param name="Telefono">Teléfono número 1</param>
        /// <param name="Telefono2">Teléfono número 2</param>
        /// <param name="Fax">Fax</param>
        /// <param name="Email">Email número 1</param>
        /// <param name="Email2">Email número 2</param>
        /// <param name="Movil">Móvil número 1</param>
        /// <param name="Movil2">Móvil número 2</param>
        /// <param name="FECHA_NACIMIENTO">Fecha de nacimiento</param>
        /// <param name="FECHA_ALTA">Fecha de creación del registro</param>
        /// <param name="ID_IDIOMA">Identificador de idioma</param>
        /// <param name="Observaciones">Comentarios</param>
        /// <param name="LOCALIZABLE_DESDE">Hora inicial localizable en llamada</param>
        /// <param name="LOCALIZABLE_HASTA">Hora final localizable en llamada</param>
        /// <param name="sDNI">DNI</param>
        /// <param name="sNombreCompleto">Nombre del cliente</param>
        /// <param name="sEmpresa">Empresa</param>
        /// <param name="cSexo">Sexo</param>
        /// <param name="nCanalPreferencial">Canal preferencial de contacto</param>
        /// <param name="Texto1">Texto 1</param>
        /// <param name="Texto2">Texto 2</param>
        /// <param name="Texto3">Texto 3</param>
        /// <param name="Num1">Numérico 1</param>
        /// <param name="Num2">Numérico 2</param>
        /// <param name="Num3">Numérico 3</param>
        /// <param name="Priority">Prioridad para Flexskill.</param>
        /// <param name="SkillAttribute">Atributo SkillAtribute para Flexskill.</param>
        /// <param name="IdTimeZoneShift">Custom time zone identifier.</param>
        /// <param name="segment_Attribute">Segment attribute.</param>
        internal void Load(
			decimal IdSujeto,
			decimal TipID, 
			string IdOriginal, 
			string Nombre, 
			string Apellido1, 
            object Apellido2,
			object Direccion, 
            object Poblacion,
            object ZIPCode,
			object Provincia,
            object Pais,
            object Telefono,
            object Telefono2,
            object Fax,
            object Email,
            object Email2,
            object Movil,
            object Movil2,
            object FECHA_NACIMIENTO,
            object FECHA_ALTA,
			object ID_IDIOMA, 
            object Observaciones,
			object LOCALIZABLE_DESDE,
			object LOCALIZABLE_HASTA,
			object sDNI, 
			object sNombreCompleto,
			object sEmpresa,
			object cSexo,
			object nCanalPreferencial,
			object Texto1,
			object Texto2, 
			object Texto3, 
			object Num1,
			object Num2,
            object Num3,
            decimal Priority,
            object SkillAttribute,
            object IdTimeZoneShift,
            object segment_Attribute)
		{
			// The casts truncate. Decimal to long or int drops any fraction, so 42.0 becomes 42,
			// and a value outside the target range throws OverflowException.
			this.customerId = (long) IdSujeto;
			this.tipId = (int) TipID;
			// Unlike the other fields, OriginalId goes through its setter. It is bounded to the
			// IdOriginal size, and dirtyClientes turns true whenever the bounded value differs
			// from the one held; a freshly built instance holds null there.
			this.OriginalId = IdOriginal;
			this.name = Nombre;
			this.secondName = Apellido1;
			// Text arguments are expected to be DBNull or a string. A null argument passes through
			// as null, and a cast of any other type to string throws InvalidCastException.
			this.lastName = Apellido2 == DBNull.Value ? null : (string) Apellido2;
			this.address = Direccion == DBNull.Value ? null : (string) Direccion;
			this.city = Poblacion == DBNull.Value ? null : (string) Poblacion;
			this.zipCode = ZIPCode == DBNull.Value ? null : (string) ZIPCode;
			this.state = Provincia == DBNull.Value ? null : (string) Provincia;
			this.country = Pais == DBNull.Value ? null : (string) Pais;
			this.phone = Telefono == DBNull.Value ? null : (string) Telefono;
			this.phone2 = Telefono2 == DBNull.Value ? null : (string) Telefono2;
			this.fax = Fax == DBNull.Value ? null : (string) Fax;
			this.email = Email == DBNull.Value ? null : (string) Email;
			this.email2 = Email2 == DBNull.Value ? null : (string) Email2;
			this.cellular = Movil == DBNull.Value ? null : (string) Movil;
			this.cellular2 = Movil2 == DBNull.Value ? null : (string) Movil2;
			// The cast unboxes: a boxed DateTime or null is accepted, and any other type, such as
			// a date string, throws InvalidCastException.
			this.birthDate = FECHA_NACIMIENTO == DBNull.Value ? null : (DateTime?) FECHA_NACIMIENTO;
			this.creationDate = FECHA_ALTA == DBNull.Value ? null : (DateTime?) FECHA_ALTA;
            // Numeric columns accept DBNull, null or anything Convert.ToDecimal can read,
            // including numeric strings, and are then cast down. For example, a decimal 2.7 gives
            // languageId 2.
            this.languageId = ID_IDIOMA == DBNull.Value || ID_IDIOMA == null ? null : (int?)Convert.ToDecimal(ID_IDIOMA);
			this.remarks = Observaciones == DBNull.Value ? null : (string) Observaciones;
            this.callFrom = LOCALIZABLE_DESDE == DBNull.Value || LOCALIZABLE_DESDE == null ? null : (int?)Convert.ToDecimal(LOCALIZABLE_DESDE);
			this.callUntil = LOCALIZABLE_HASTA == DBNull.Value || LOCALIZABLE_HASTA == null ? null : (int?)Convert.ToDecimal(LOCALIZABLE_HASTA);
			this.personalId = sDNI == DBNull.Value ? null : (string) sDNI;
			this.completeName = sNombreCompleto == DBNull.Value ? null : (string) sNombreCompleto;
			this.company = sEmpresa == DBNull.Value ? null : (string) sEmpresa;
			this.gender = cSexo == DBNull.Value ? null : (string) cSexo;
			this.preferredChannel = nCanalPreferencial == DBNull.Value || nCanalPreferencial == null ? null : (int?)Convert.ToDecimal(nCanalPreferencial);
			this.text1 = Texto1 == DBNull.Value ? null : (string) Texto1;
			this.text2 = Texto2 == DBNull.Value ? null : (string) Texto2;
			this.text3 = Texto3 == DBNull.Value ? null : (string) Texto3;
            this.num1 = Num1 == DBNull.Value || Num1 == null ? null : (long?)Convert.ToDecimal(Num1);
            this.num2 = Num2 == DBNull.Value || Num2 == null ? null : (long?)Convert.ToDecimal(Num2);
            this.num3 = Num3 == DBNull.Value || Num3 == null ? null : (long?)Convert.ToDecimal(Num3);

            // Truncated to int like the other numeric casts, for example 5.0 to 5.
            this.priority = (int)Priority;
            this.skillAttribute = SkillAttribute == DBNull.Value ? null : (string)SkillAttribute;

            this.idTimeZoneShift = IdTimeZoneShift == DBNull.Value || IdTimeZoneShift == null ? null : (long?)Convert.ToDecimal(IdTimeZoneShift);
            this.segment_Attribute = segment_Attribute == DBNull.Value ? null : (string)segment_Attribute;

            // Uses the property, which returns the customerId assigned at the top of this method.
            this.CustomerData = new DicCustomerData(CustomerId);
		
            // Rows never carry locators; the getter builds them later from CustomerId.
            this.locators = null;
		}

		internal void LoadDefaultCustomer()
		{
		    // Builds the placeholder customer: id 0 so Save refuses it, tipId -1, "?" in every
		    // text column except the two tbIdentidadSujetoCampanya strings, and null dates and
		    // numbers. Its CustomerData is built for id 0.
		    Load(customerId: 0, tipId: -1, originalId: "?", name: "?", secondName: "?",
		        lastName: "?", address: "?", city: "?", zipCode: "?", state: "?", country: "?",
		        phone: "?", phone2: "?", fax: "?", email: "?", email2: "?", cellular: "?", cellular2: "?",
		        birthDate: null, creationDate: null, languageId: null, remarks: "?", callFrom: null,
		        callUpTo: null, personalId: "?", completeName: "?", company: "?", gender: "?", preferredChannel: null,
		        text1: "?", text2: "?", text3: "?", num1: null, num2: null, num3: null, locators: null, priority: 0,
		        skillAttribute: "", idTimeZoneShift: null, segment_Attribute: "");
		}

        #endregion

        #region INSERT
        /// <summary>
        /// Saves changes on the current instance of the Customer.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        public ReturnMessage Save()
        {
            try
            {
                // Id 0 is the placeholder or not-found state and is never written. A warning is
                // traced, and a non-Ok message is returned instead of an exception.
                if (CustomerId == 0)
                {
                    Traces.Warning(ReturnMessageTypes.SaveClienteZeroNotAllowed.ToDescription());
                    return ReturnMessages.SaveClienteZeroNotAllowed;
                }

                // When nothing has changed, no connection is opened and Ok is returned at once.
                if (dirtyClientes || dirtyIsc)
                {
                    using (OdbcConnection cn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                    {
                        string update = null;

                        cn.Open();
                        if (dirtyClientes)
                        {
                            //Ensure that the string is smaller enough to be saved in the database by removing any extra information
                            if (Remarks != null && Remarks.Length > CustomerAttributes.Observaciones.Size())
                            {
                                // Reassigning goes through the setter, which also raises
                                // dirtyClientes, already true on this path.
                                Remarks = Remarks.Substring(0, CustomerAttributes.Observaciones.Size());
                            }

                            //Prepare update query to save on clientes 

                            update = @"UPDATE CLIENTES SET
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

                            // ODBC binds the "?" markers strictly by position, so the AddParameter
                            // calls must follow the SET list exactly, with CustomerId last for the
                            // WHERE clause. Adding a column means adding it in both places at the
                            // same position.
                            using (OdbcCommand cmd = new OdbcCommand(update, cn))
                            {
                                AddParameter(cmd, TipId);
                                AddParameter(cmd, OriginalId);
                                AddParameter(cmd, Name);
                                // The fields are used here, not LastName, so Apellido1 and
                                // Apellido2 receive secondName and lastName whatever
                                // LegacyLastName says.
                                AddParameter(cmd, secondName);
                                AddParameter(cmd, lastName);
                                AddParameter(cmd, Address);
                                AddParameter(cmd, City);
                                AddParameter(cmd, ZIPCode);
                                AddParameter(cmd, State);
                                AddParameter(cmd, Country);
                                AddParameter(cmd, Phone);
                                AddParameter(cmd, Phone2);
                                AddParameter(cmd, Fax);
                                AddParameter(cmd, Email);
                                AddParameter(cmd, Email2);
                                AddParameter(cmd, Cellular);
                                AddParameter(cmd, Cellular2);
                                AddParameter(cmd, BirthDate);
                                AddParameter(cmd, CreationDate);
                                AddParameter(cmd, LanguageId);
                                AddParameter(cmd, Remarks);
                                AddParameter(cmd, CallFrom);
                                AddParameter(cmd, CallUntil);
                                AddParameter(cmd, PersonalId);
                                AddParameter(cmd, FullName);
                                AddParameter(cmd, Company);
                                AddParameter(cmd, Gender);
                                AddParameter(cmd, PreferredChannel);
                                AddParameter(cmd, Text1);
                                AddParameter(cmd, Text2);
                                AddParameter(cmd, Text3);
                                AddParameter(cmd, Num1);
                                AddParameter(cmd, Num2);
                                AddParameter(cmd, Num3);
                                AddParameter(cmd, CustomerId);

                                Traces.Debug("Query CLIENTES: " + update);
                                // The affected-row count is ignored, so an id with no CLIENTES row
                                // still ends as Ok.
                                cmd.ExecuteNonQuery();
                            }
                        }

                        // Runs after the CLIENTES update on the same connection, with no
                        // transaction around the two. If this statement throws, the CLIENTES
                        // change has already been applied.
                        if (dirtyIsc)
                        {
                            //Prepare update query to save on clientes_isc
                            update = @"UPDATE tbIdentidadSujetoCampanya SET
	                                    Prioridad = ?,
										atributoSkill = ?,
                                        IdTimeZoneShift = ?,
                                        Atributo_Segmento = ?
                                    WHERE
                                        idSujeto = ?";

                            using (OdbcCommand cmd = new OdbcCommand(update, cn))
                            {
                                AddParameter(cmd, Priority);
                                // Null text is written as an empty string here, while a null
                                // IdTimeZoneShift becomes SQL NULL through AddParameter.
                                AddParameter(cmd, SkillAttribute ?? "");
                                AddParameter(cmd, IdTimeZoneShift);
                                AddParameter(cmd, Segment_Attribute ?? "");
                                AddParameter(cmd, CustomerId);

                                Traces.Debug("Query CLIENTES_ISC: " + update);
                                cmd.ExecuteNonQuery();
                            }
                        }

                    }
                }
                
                // Reached both for an unchanged customer and after the writes, and the dirty flags
                // stay set either way.
                return ReturnMessages.Ok;
            }
            catch (Exception ex)
            {
                // Errors are traced and rethrown, so callers, UpdateCurrentCustomer included,
                // receive exceptions rather than a failure message.
                Traces.Error(ex);
                throw;
            }
        }

        private static void AddParameter(OdbcCommand cmd, object value)
        {
            // A C# null is replaced by DBNull.Value so the column is set to SQL NULL. The
            // parameter name is only the marker, because position decides the binding.
            cmd.Parameters.AddWithValue("?", value ?? DBNull.Value);
        }
        #endregion

        #region MISCS

        /// <summary>
        /// Gets the max len of the given property.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>The max len of the column name.</returns>
        public static int PropertyMaxLen(string columnName)
        {
            CustomerAttributes prop;
            // Enum.TryParse is case-sensitive here, so the enum member name must match exactly,
            // for example "Nombre". An unknown name returns 0. A numeric string also parses,
            // because Enum.TryParse accepts numbers.
            if (!Enum.TryParse(columnName, out prop))
                return 0;

            return prop.Size();
        }

        /// <summary>
        /// Gets the current customer session.
        /// </summary>        
        /// <returns>The current customer session.</returns>
        [DataObjectMethod(DataObjectMethodType.Select, true)]
        public static Customer GetCurrentCustomer()
        {
            // Returns MySession.Customer as it is; this method does no loading of its own.
            return MySession.Customer;
        }

        /// <summary>
        /// Updates the current customer session.
        /// </summary>
        /// <param name="customer">The customer currently being edited.</param>
        /// <returns>Flag indicating whether the customer was updated or not.</returns>
        [DataObjectMethod(DataObjectMethodType.Update, true)]
        public static bool UpdateCurrentCustomer(Customer customer)
        {
            // The session customer is overwritten, marked dirty for both tables and then saved.
            if (MySession.Customer != null)
            {
                // Load(Customer) copies every field, so null fields in the argument replace the
                // session values. A null argument copies nothing, and the unchanged session
                // customer is still saved below.
                MySession.Customer.Load(customer);
                MySession.Customer.dirtyClientes = MySession.Customer.dirtyIsc = true;
                // Save gives a non-Ok message for id 0, which becomes false here, and database
                // errors propagate as exceptions.
                return MySession.Customer.Save().IsOk;
            }
            // Without a session customer, nothing is saved.
            return false;
        }

        #region Override base class members
        /// <summary>
        /// These members hide the object members with new and only forward to them, so behaviour is
        /// the same. EditorBrowsable Never keeps them out of editor member lists, and calls through
        /// an object-typed reference skip them altogether.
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
        { return object.ReferenceEquals(objA, objB); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new int GetHashCode()
        { return base.GetHashCode(); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType()
        { return base.GetType(); }
        #endregion

        #endregion
    }
}

/*
 * Fills #...# placeholders in text with values from the current customer, agent, campaign,
 * transaction and extra customer data, and loads resource files from disk. ReplaceTags does the
 * replacing: GetResourceString passes whole file contents through it, and ReplaceResourceNameTags
 * passes a bare file name through it. GetResourcesList and the vpath overloads resolve a virtual
 * path through the current HTTP request, so they need a live request context. File access errors
 * are logged through Traces and turned into an empty result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zaltevan.Evolution.EvolutionLibrary.Models;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    public static class ResourcesXX
    {




        /// <summary>
        /// Placeholder strings grouped by source. Several English and Spanish groups share
        /// identical strings (Agent/Agente, Contact/Contacto, Transaction/Transaccion), so either
        /// constant matches the same text in a template.
        /// </summary>
        public static class Tags
        {

            /// <summary>
            /// These carry the same strings as Agente, so ReplaceTags fills them from
            /// Gestion.Agente.
            /// </summary>
            public static class Agent
            {
                public const string Name = "#AGENTE_NOMBRE#";
                public const string SecondName = "#AGENTE_APELLIDO1#";
                public const string LastName = "#AGENTE_APELLIDO2#";
            }

            public static class Agente
            {
                public const string Nombre = "#AGENTE_NOMBRE#";
                public const string Apellido1 = "#AGENTE_APELLIDO1#";
                public const string Apellido2 = "#AGENTE_APELLIDO2#";
            }

            /// <summary>
            /// These differ from the Campanya tags and are filled from EvoAPI.Campaign, not
            /// Gestion.Campanya.
            /// </summary>
            public static class Campaign
            {
                public const string Name = "#CAMPAIGN_NAME#";
                public const string Description = "#CAMPAIGN_DESCRIPTION#";
            }

            public static class Campanya
            {
                public const string Nombre = "#CAMPANYA_NOMBRE#";
                public const string Descripcion = "#CAMPANYA_DESCRIPCION#";
            }

            public static class Cliente
            {
                public const string IdSujeto = "#CLIENTE_ID_SUJETO#";
                public const string IdOriginal = "#CLIENTE_ID_ORIGINAL#";
                public const string Nombre = "#CLIENTE_NOMBRE#";
                public const string Apellido1 = "#CLIENTE_APELLIDO1#";
                public const string Apellido2 = "#CLIENTE_APELLIDO2#";
                public const string Direccion = "#CLIENTE_DIRECCION#";
                public const string Poblacion = "#CLIENTE_POBLACION#";
                public const string CodigoPostal = "#CLIENTE_CODIGO_POSTAL#";
                public const string Provincia = "#CLIENTE_PROVINCIA#";
                public const string Pais = "#CLIENTE_PAIS#";
                public const string Telefono = "#CLIENTE_TELEFONO#";
                public const string Telefono2 = "#CLIENTE_TELEFONO2#";
                public const string Fax = "#CLIENTE_FAX#";
                public const string Email = "#CLIENTE_EMAIL#";
                public const string Email2 = "#CLIENTE_EMAIL2#";
                public const string Movil = "#CLIENTE_MOVIL#";
                public const string Movil2 = "#CLIENTE_MOVIL2#";
                public const string FechaNacimiento = "#CLIENTE_FECHA_NACIMIENTO#";
                public const string Observaciones = "#CLIENTE_OBSERVACIONES#";
                public const string Dni = "#CLIENTE_DNI#";
                public const string NombreCompleto = "#CLIENTE_NOMBRE_COMPLETO#";
                public const string Empresa = "#CLIENTE_EMPRESA#";
                public const string Sexo = "#CLIENTE_SEXO#";
                public const string Texto1 = "#CLIENTE_TEXTO1#";
                public const string Texto2 = "#CLIENTE_TEXTO2#";
                public const string Texto3 = "#CLIENTE_TEXTO3#";
                public const string Num1 = "#CLIENTE_NUM1#";
                public const string Num2 = "#CLIENTE_NUM2#";
                public const string Num3 = "#CLIENTE_NUM3#";
                /// <summary>
                /// This is a prefix rather than a whole tag. ReplaceTags appends a key and a
                /// closing '#', so the key COLOR matches #CLIENTE_DATO_COLOR#.
                /// </summary>
                public const string DatoAdicional = "#CLIENTE_DATO_";
            }

            public static class Contact
            {
                public const string Origin = "#CONTACTO_ORIGEN#";
                public const string Target = "#CONTACTO_DESTINO#";
            }

            public static class Contacto
            {
                public const string Origen = "#CONTACTO_ORIGEN#";
                public const string Destino = "#CONTACTO_DESTINO#";
            }

            /// <summary>
            /// Filled in ReplaceTags from EvoAPI.Customer, with CompleteName taking FullName. Fax,
            /// Email and Email2 reuse the Cliente strings, so those placeholders are already filled
            /// from Gestion.Cliente before the Customer block runs. Company has its own string,
            /// distinct from Cliente.Empresa.
            /// </summary>
            public static class Customer
            {
                public const string CustomerId = "#CUSTOMER_CUSTOMERID#";
                public const string OriginalId = "#CUSTOMER_ORIGINALID#";
                public const string Name = "#CUSTOMER_NAME#";
                public const string SecondName = "#CUSTOMER_SECONDNAME#";
                public const string LastName = "#CUSTOMER_LASTNAME#";
                public const string Address = "#CUSTOMER_ADDRESS#";
                public const string City = "#CUSTOMER_CITY#";
                public const string ZIPCode = "#CUSTOMER_ZIPCODE#";
                public const string State = "#CUSTOMER_STATE#";
                public const string Country = "#CUSTOMER_COUNTRY#";
                public const string Phone = "#CUSTOMER_PHONE#";
                public const string Phone2 = "#CUSTOMER_PHONE2#";
                public const string Fax = "#CLIENTE_FAX#";
                public const string Email = "#CLIENTE_EMAIL#";
                public const string Email2 = "#CLIENTE_EMAIL2#";
                public const string Cellular = "#CUSTOMER_CELLULAR#";
                public const string Cellular2 = "#CUSTOMER_CELLULAR2#";
                public const string BirthDate = "#CUSTOMER_BIRTHDATE#";
                public const string Remarks = "#CUSTOMER_REMARKS#";
                public const string PersonalId = "#CUSTOMER_PERSONALID#";
                public const string CompleteName = "#CUSTOMER_COMPLETENAME#";
                public const string Company = "#CLIENTE_COMPANY#";
                public const string Gender = "#CUSTOMER_GENDER#";
                public const string Text1 = "#CUSTOMER_TEXT1#";
                public const string Text2 = "#CUSTOMER_TEXT2#";
                public const string Text3 = "#CUSTOMER_TEXT3#";
                public const string Num1 = "#CUSTOMER_NUM1#";
                public const string Num2 = "#CUSTOMER_NUM2#";
                public const string Num3 = "#CUSTOMER_NUM3#";
                public const string AdditionalData = "#CUSTOMER_ADDITIONALDATA_";
            }

            public static class Document
            {
                public const string Subject = "#DOCUMENT_SUBJECT#";
            }

            public static class Transaccion
            {
                public const string Ani = "#TRANSACCION_ANI#";
                public const string Dnis = "#TRANSACCION_DNIS#";
                public const string LocalizadorActual = "#TRANSACCION_LOCALIZADOR_ACTUAL#";
            }

            public static class Transaction
            {
                public const string From = "#TRANSACCION_ANI#";
                public const string To = "#TRANSACCION_DNIS#";
                public const string CurrentLocator = "#TRANSACCION_LOCALIZADOR_ACTUAL#";
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only input is returned unchanged. Otherwise the groups are
        /// replaced in a fixed order on one StringBuilder: Cliente, Customer, Agente, Campanya,
        /// Campaign, Transaccion, and then the guarded Contacto, Document and extra-data groups.
        /// Replacements run in sequence, so a value inserted by an earlier group that itself
        /// contains a later tag is replaced again.
        /// </summary>
        public static string ReplaceTags(string inputString)
        {
            if (string.IsNullOrWhiteSpace(inputString))
            {
                return inputString;
            }

            // Every replacement works on this copy. inputString stays as it was, and the later
            // Contains checks read it, so they see only tags present in the original text.
            var s = new StringBuilder(inputString);
            //Cliente
            s
                .Replace(Tags.Cliente.IdSujeto, System.Convert.ToString(Gestion.Cliente.IdSujeto))
                .Replace(Tags.Cliente.IdOriginal, Gestion.Cliente.IdOriginal)
                .Replace(Tags.Cliente.Nombre, Gestion.Cliente.Nombre)
                .Replace(Tags.Cliente.Apellido1, Gestion.Cliente.Apellido1)
                .Replace(Tags.Cliente.Apellido2, Gestion.Cliente.Apellido2)
                .Replace(Tags.Cliente.Direccion, Gestion.Cliente.Direccion)
                .Replace(Tags.Cliente.Poblacion, Gestion.Cliente.Poblacion)
                .Replace(Tags.Cliente.CodigoPostal, Gestion.Cliente.CodigoPostal)
                .Replace(Tags.Cliente.Provincia, Gestion.Cliente.Provincia)
                .Replace(Tags.Cliente.Pais, Gestion.Cliente.Pais)
                .Replace(Tags.Cliente.Telefono, Gestion.Cliente.Telefono)
                .Replace(Tags.Cliente.Telefono2, Gestion.Cliente.Telefono2)
                .Replace(Tags.Cliente.Fax, Gestion.Cliente.Fax)
                .Replace(Tags.Cliente.Email, Gestion.Cliente.Email)
                .Replace(Tags.Cliente.Email2, Gestion.Cliente.Email2)
                .Replace(Tags.Cliente.Movil, Gestion.Cliente.Movil)
                .Replace(Tags.Cliente.Movil2, Gestion.Cliente.Movil2)
                .Replace(Tags.Cliente.FechaNacimiento, Convert.ToString(Gestion.Cliente.FechaNacimiento))
                .Replace(Tags.Cliente.Observaciones, Gestion.Cliente.Observaciones)
                .Replace(Tags.Cliente.Dni, Gestion.Cliente.Dni)
                .Replace(Tags.Cliente.NombreCompleto, Gestion.Cliente.NombreCompleto)
                .Replace(Tags.Cliente.Empresa, Gestion.Cliente.Empresa)
                .Replace(Tags.Cliente.Sexo, Gestion.Cliente.Sexo)
                .Replace(Tags.Cliente.Texto1, Gestion.Cliente.Texto1)
                .Replace(Tags.Cliente.Texto2, Gestion.Cliente.Texto2)
                .Replace(Tags.Cliente.Texto3, Gestion.Cliente.Texto3)
                .Replace(Tags.Cliente.Num1, Convert.ToString(Gestion.Cliente.Num1))
                .Replace(Tags.Cliente.Num2, Convert.ToString(Gestion.Cliente.Num2))
                .Replace(Tags.Cliente.Num3, Convert.ToString(Gestion.Cliente.Num3));
            //Customer
            s
                .Replace(Tags.Customer.CustomerId, Convert.ToString(EvoAPI.Customer.CustomerId))
                .Replace(Tags.Customer.OriginalId, EvoAPI.Customer.OriginalId)
                .Replace(Tags.Customer.Name, EvoAPI.Customer.Name)
                .Replace(Tags.Customer.SecondName, EvoAPI.Customer.SecondName)
                .Replace(Tags.Customer.LastName, EvoAPI.Customer.LastName)
                .Replace(Tags.Customer.Address, EvoAPI.Customer.Address)
                .Replace(Tags.Customer.City, EvoAPI.Customer.City)
                .Replace(Tags.Customer.ZIPCode, EvoAPI.Customer.ZIPCode)
                .Replace(Tags.Customer.State, EvoAPI.Customer.State)
                .Replace(Tags.Customer.Country, EvoAPI.Customer.Country)
                .Replace(Tags.Customer.Phone, EvoAPI.Customer.Phone)
                .Replace(Tags.Customer.Phone2, EvoAPI.Customer.Phone2)
                .Replace(Tags.Customer.Fax, EvoAPI.Customer.Fax)
                .Replace(Tags.Customer.Email, EvoAPI.Customer.Email)
                .Replace(Tags.Customer.Email2, EvoAPI.Customer.Email2)
                .Replace(Tags.Customer.Cellular, EvoAPI.Customer.Cellular)
                .Replace(Tags.Customer.Cellular2, EvoAPI.Customer.Cellular2)
                .Replace(Tags.Customer.BirthDate, Convert.ToString(EvoAPI.Customer.BirthDate))
                .Replace(Tags.Customer.Remarks, EvoAPI.Customer.Remarks)
                .Replace(Tags.Customer.PersonalId, EvoAPI.Customer.PersonalId)
                .Replace(Tags.Customer.CompleteName, EvoAPI.Customer.FullName)
                .Replace(Tags.Customer.Company, EvoAPI.Customer.Company)
                .Replace(Tags.Customer.Gender, EvoAPI.Customer.Gender)
                .Replace(Tags.Customer.Text1, EvoAPI.Customer.Text1)
                .Replace(Tags.Customer.Text2, EvoAPI.Customer.Text2)
                .Replace(Tags.Customer.Text3, EvoAPI.Customer.Text3)
                .Replace(Tags.Customer.Num1, Convert.ToString(EvoAPI.Customer.Num1))
                .Replace(Tags.Customer.Num2, Convert.ToString(EvoAPI.Customer.Num2))
                .Replace(Tags.Customer.Num3, Convert.ToString(EvoAPI.Customer.Num3));
            //Agente
            s
                .Replace(Tags.Agente.Nombre, Gestion.Agente.Nombre)
                .Replace(Tags.Agente.Apellido1, Gestion.Agente.Apellido1)
                .Replace(Tags.Agente.Apellido2, Gestion.Agente.Apellido2);
            //Campanya
            s
                .Replace(Tags.Campanya.Nombre, Gestion.Campanya.Nombre)
                .Replace(Tags.Campanya.Descripcion, Gestion.Campanya.Descripcion);
            //Campaign
            s
                .Replace(Tags.Campaign.Name, EvoAPI.Campaign.Name)
                .Replace(Tags.Campaign.Description, EvoAPI.Campaign.Description);
            //Transaccion
            s
                .Replace(Tags.Transaccion.Ani, Gestion.Transaccion.Ani)
                .Replace(Tags.Transaccion.Dnis, Gestion.Transaccion.Dnis)
                .Replace(Tags.Transaccion.LocalizadorActual, Gestion.Transaccion.LocalizadorActual);
            //Contacto
            if (inputString.Contains(Tags.Contacto.Origen) || inputString.Contains(Tags.Contacto.Destino))
            {
                // This block runs only when the original input holds a Contacto tag, so
                // Gestion.Transaccion.ContactoInicial is read only for templates that use it.
                s
                    .Replace(Tags.Contacto.Destino, Gestion.Transaccion.ContactoInicial.Destino)
                    .Replace(Tags.Contacto.Origen, Gestion.Transaccion.ContactoInicial.Origen);
            }
            if (inputString.Contains(Tags.Document.Subject))
            {
                // The same kind of guard: the initial contact's Document is reached only when the
                // subject tag appears in the input.
                s
                    .Replace(Tags.Document.Subject, Gestion.Transaccion.ContactoInicial.Document.Subject);
            }

            //Cliente - Datos adicionales
            if (inputString.Contains(Tags.Cliente.DatoAdicional))
            {
              // Load is called only while bLoaded is false, so the extra customer data is fetched
              // on first need.
              if (!Gestion.Cliente.DatosCliente.bLoaded)
              {
                Gestion.Cliente.DatosCliente.Load();
              }
                // Each extra-data entry replaces its own tag, built from the prefix, its Clave and
                // a closing '#'. For example, with Clave COLOR and Valor red, #CLIENTE_DATO_COLOR#
                // becomes red. A tag whose key has no entry stays in the output as written.
                foreach (DatosAdicionalesCliente datoCliente in DatosAdicionalesCliente.GetDatosAdicionalesClienteActual())
                {
                    s.Replace($"{Tags.Cliente.DatoAdicional}{datoCliente.Clave}#", datoCliente.Valor);
                }
            }
            return s.ToString();
        }



        /// <summary>
        /// Lists the files under a virtual folder whose extensions are in the comma-separated list,
        /// as paths relative to that folder. The list is split on commas, empty entries are dropped
        /// and each entry is trimmed, so "jpg, png" searches *.jpg and *.png. A null or blank list
        /// searches nothing and returns an empty list. Sorted subfolder paths come first, then the
        /// sorted files directly in the folder.
        /// </summary>
        public static List<string> GetResourcesList(string vpath, string extensions, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            string[] arrExtensions;
            // MapPath runs outside the try block, so a missing request context or a bad virtual
            // path throws to the caller instead of giving an empty list.
            var basePath = System.Web.HttpContext.Current.Request.MapPath(vpath);

            if (!string.IsNullOrWhiteSpace(extensions))
            {
                arrExtensions = extensions.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arrExtensions.Length; i++)
                {
                    arrExtensions[i] = arrExtensions[i].Trim();
                }
            }
            else
            {
                arrExtensions = new string[0];
            }

            var list = new List<string>();

            // A trailing separator is added so that removing basePath from a full path leaves a
            // relative name with no leading separator. For example, <base>\img\a.png becomes
            // img\a.png.
            if (string.IsNullOrWhiteSpace(basePath) || !basePath.EndsWith($@"{System.IO.Path.DirectorySeparatorChar}"))
            {
                basePath += $@"{System.IO.Path.DirectorySeparatorChar}";
            }

            try
            {
                var lstFiles = new List<string>();
                foreach (string extension in arrExtensions)
                {
                    // Each extension is searched on its own, so an extension listed twice makes
                    // its files appear twice.
                    foreach (string fullFilePath in Directory.GetFiles(basePath, $"*.{extension}", searchOption))
                    {
                        var filePath = fullFilePath.Replace(basePath, string.Empty);
                        // A separator left in the relative path means the file sits in a
                        // subfolder. That can only happen when searchOption is AllDirectories.
                        if (filePath.Contains($"{System.IO.Path.DirectorySeparatorChar}"))
                        {
                            list.Add(filePath);
                        }
                        else
                        {
                            lstFiles.Add(filePath);
                        }
                    }
                }

                lstFiles.Sort();
                list.Sort();
                // Subfolder paths go before top-level files, and each group is ordered by the
                // default string comparer.
                list.AddRange(lstFiles);

            }
            catch (System.Exception ex)
            {
                Traces.Error(ex);
                // Any failure while searching empties the list, so the caller gets either the full
                // result or nothing.
                list.Clear();
            }

            return list;
        }


        /// <summary>
        /// Reads a whole file into memory and returns an empty array on any error. Read is called
        /// until the array is full or the file ends.
        /// </summary>
        public static byte[] GetResource(string fullFileName)
        {
            try
            {
                var b = new byte[0];
                using (var fs = File.OpenRead(fullFileName))
                {
                    // The array is sized from the length when the file is opened. If the file ends
                    // sooner, the loop stops and the remaining bytes stay zero.
                    b = new byte[fs.Length];
                    // A Read may return fewer bytes than asked, so it is repeated for the rest.
                    int read = 0, n;
                    while (read < b.Length && (n = fs.Read(b, read, b.Length - read)) > 0)
                        read += n;
                }

                return b;
            }
            catch (System.Exception ex)
            {
                Traces.Error(ex);
                return new byte[0];
            }
        }
        
        /// <summary>
        /// Joins the physical folder of vpath with fileName and passes the path to the single-path
        /// overload. Because MapPath sits outside the try block, a mapping failure reaches the
        /// caller, while file errors still give an empty array.
        /// </summary>
        public static byte[] GetResource(string vpath, string fileName)
        {
            var basePath = System.Web.HttpContext.Current.Request.MapPath(vpath);
            try
            {
                return GetResource(Path.Combine(basePath, fileName));
            }
            catch (System.Exception ex)
            {
                Traces.Error(ex);
                return new byte[0];
            }
        }

        /// <summary>
        /// Reads the whole file as text, using StreamReader's default UTF-8 decoding with
        /// byte-order-mark detection, then fills its tags through ReplaceTags. An error while
        /// reading or while replacing tags is logged and gives an empty string.
        /// </summary>
        public static string GetResourceString(string fullFileName)
        {
            try
            {
                var s = string.Empty;
                using (StreamReader sr = new StreamReader(fullFileName))
                {
                    s = sr.ReadToEnd();
                    return ReplaceTags(s);
                }
            }
            catch (System.Exception ex)
            {
                Traces.Error(ex);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Maps the folder the same way as the byte overload: the virtual folder is resolved
        /// outside the try block, then the combined path goes to the single-path overload.
        /// </summary>
        public static string GetResourceString(string vpath, string fileName)
        {
            var basePath = System.Web.HttpContext.Current.Request.MapPath(vpath);
            try
            {
                return GetResourceString(Path.Combine(basePath, fileName));
            }
            catch (System.Exception ex)
            {
                Traces.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Drops the directory and extension before replacing tags. For example,
        /// docs/Carta_#CLIENTE_NOMBRE#.html gives Carta_ followed by the customer's Nombre. Errors,
        /// including invalid path characters, are logged and give an empty string.
        /// </summary>
        public static string ReplaceResourceNameTags(string fileName)
        {
            try
            {
                var s = Path.GetFileNameWithoutExtension(fileName);
                return ReplaceTags(s);
            }
            catch (System.Exception ex)
            {
                Traces.Error(ex);
                return string.Empty;
            }
        }
    }
}

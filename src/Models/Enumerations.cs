/*
 * Declares the customer attribute vocabulary twice, as AtributosCliente and CustomerAttributes,
 * and the include/exclude kind for schedule conditions. Both customer enums have the same members
 * in the same order, with the same Size and EnglishTranslation attributes on each. Those attribute
 * types come from the ExtensionMethods namespace imported below. The enums hold only names,
 * numbers and this attribute metadata, and no behaviour of their own. Because both customer enums
 * number their members implicitly, they stay aligned only by position, so any change to one has to
 * be repeated in the other.
 */
using System;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>
    /// Members have no explicit values, so they are numbered from 0 in declaration order. IdSujeto
    /// is 0, Nombre is 3 and Atributo_Segmento is 38. Adding, removing or moving a member shifts
    /// the number of every member after it, which changes any value already stored or cast from
    /// these numbers.
    /// </summary>
    public enum AtributosCliente
    {
        /// <summary>
        /// Each member pairs a Size number, here 10, with an English label that usually differs
        /// from the member name. IdSujeto, for example, is labelled CustomerId, so a lookup by the
        /// label will not match the member name.
        /// </summary>
        [Size(10)]
        [EnglishTranslation("CustomerId")]
        IdSujeto,
        [Size(2)]
        [EnglishTranslation("TypeId")]
        TipId,
        [Size(36)]
        [EnglishTranslation("OriginalId")]
        IdOriginal,
        [Size(50)]
        [EnglishTranslation("Name")]
        Nombre,
        [Size(50)]
        [EnglishTranslation("LastName")]
        Apellido1,
        [Size(50)]
        [EnglishTranslation("SecondLastName")]
        Apellido2,
        [Size(150)]
        [EnglishTranslation("Address")]
        Direccion,
        [Size(50)]
        [EnglishTranslation("City")]
        Poblacion,
        [Size(50)]
        [EnglishTranslation("ZipCode")]
        CodigoPostal,
        [Size(50)]
        [EnglishTranslation("State")]
        Provincia,
        [Size(50)]
        [EnglishTranslation("Country")]
        Pais,
        [Size(20)]
        [EnglishTranslation("Phone")]
        Telefono,
        [Size(20)]
        [EnglishTranslation("Phone2")]
        Telefono2,
        [Size(20)]
        [EnglishTranslation("Fax")]
        Fax,
        [Size(100)]
        [EnglishTranslation("Email")]
        Email,
        [Size(100)]
        [EnglishTranslation("Email2")]
        Email2,
        [Size(20)]
        [EnglishTranslation("MobilePhone")]
        Movil,
        [Size(20)]
        [EnglishTranslation("MobilePhone2")]
        Movil2,
        /// <summary>
        /// FechaNacimiento and FechaAlta are the only members in this enum with no Size attribute,
        /// so anything that reads Size finds none for these two dates.
        /// </summary>
        [EnglishTranslation("BirthDate")]
        FechaNacimiento,
        [EnglishTranslation("CreationDate")]
        FechaAlta,
        [Size(2)]
        [EnglishTranslation("LanguageId")]
        IdIdioma,
        /// <summary>
        /// At 8000, Observaciones has the largest Size in the enum. Sexo, at 1, has the smallest.
        /// </summary>
        [Size(8000)]
        [EnglishTranslation("Remarks")]
        Observaciones,
        [Size(4)]
        [EnglishTranslation("CallFrom")]
        LocalizableDesde,
        [Size(4)]
        [EnglishTranslation("CallTo")]
        LocalizableHasta,
        [Size(50)]
        [EnglishTranslation("PersonalID")]
        Dni,
        [Size(250)]
        [EnglishTranslation("FullName")]
        NombreCompleto,
        [Size(250)]
        [EnglishTranslation("Company")]
        Empresa,
        [Size(1)]
        [EnglishTranslation("Gender")]
        Sexo,
        [Size(2)]
        [EnglishTranslation("PreferredChannel")]
        CanalPreferencial,
        [Size(50)]
        [EnglishTranslation("Text1")]
        Texto1,
        [Size(50)]
        [EnglishTranslation("Text2")]
        Texto2,
        [Size(50)]
        [EnglishTranslation("Text3")]
        Texto3,
        [Size(10)]
        [EnglishTranslation("Numeric1")]
        Num1,
        [Size(10)]
        [EnglishTranslation("Numeric2")]
        Num2,
        [Size(10)]
        [EnglishTranslation("Numeric3")]
        Num3,
        [Size(5)]
        [EnglishTranslation("Priority")]
        Prioridad,
        [Size(50)]
        [EnglishTranslation("SkillAttribute")]
        AtributoSkill,
        [Size(50)]
        [EnglishTranslation("TimeZone")]
        TimeZone,
        [Size(50)]
        [EnglishTranslation("SegmentAttribute")]
        Atributo_Segmento
    }

    /// <summary>
    /// Enumeración con los nombres de atributos predefinidos de un cliente en el sistema. No incluye campos
    /// adicionales como el id de contacto o el nombre de la base de datos
    /// </summary>
    public enum CustomerAttributes
    {
        /// <summary>
        /// Every member here matches the member of the same name in AtributosCliente in position,
        /// Size and English label, so both enums give the same number for the same attribute. That
        /// holds only while the two are edited together.
        /// </summary>
        [Size(10)]
        [EnglishTranslation("CustomerId")]
        IdSujeto,
        [Size(2)]
        [EnglishTranslation("TypeId")]
        TipId,
        [Size(36)]
        [EnglishTranslation("OriginalId")]
        IdOriginal,
        [Size(50)]
        [EnglishTranslation("Name")]
        Nombre,
        [Size(50)]
        [EnglishTranslation("LastName")]
        Apellido1,
        [Size(50)]
        [EnglishTranslation("SecondLastName")]
        Apellido2,
        [Size(150)]
        [EnglishTranslation("Address")]
        Direccion,
        [Size(50)]
        [EnglishTranslation("City")]
        Poblacion,
        [Size(50)]
        [EnglishTranslation("ZipCode")]
        CodigoPostal,
        [Size(50)]
        [EnglishTranslation("State")]
        Provincia,
        [Size(50)]
        [EnglishTranslation("Country")]
        Pais,
        [Size(20)]
        [EnglishTranslation("Phone")]
        Telefono,
        [Size(20)]
        [EnglishTranslation("Phone2")]
        Telefono2,
        [Size(20)]
        [EnglishTranslation("Fax")]
        Fax,
        [Size(100)]
        [EnglishTranslation("Email")]
        Email,
        [Size(100)]
        [EnglishTranslation("Email2")]
        Email2,
        [Size(20)]
        [EnglishTranslation("MobilePhone")]
        Movil,
        [Size(20)]
        [EnglishTranslation("MobilePhone2")]
        Movil2,
        /// <summary>
        /// As in AtributosCliente, the two dates are the only members without a Size attribute.
        /// </summary>
        [EnglishTranslation("BirthDate")]
        FechaNacimiento,
        [EnglishTranslation("CreationDate")]
        FechaAlta,
        [Size(2)]
        [EnglishTranslation("LanguageId")]
        IdIdioma,
        /// <summary>
        /// Observaciones keeps the same 8000 Size as its counterpart, and the two short call-window
        /// fields that follow keep Size 4.
        /// </summary>
        [Size(8000)]
        [EnglishTranslation("Remarks")]
        Observaciones,
        [Size(4)]
        [EnglishTranslation("CallFrom")]
        LocalizableDesde,
        [Size(4)]
        [EnglishTranslation("CallTo")]
        LocalizableHasta,
        [Size(50)]
        [EnglishTranslation("PersonalID")]
        Dni,
        [Size(250)]
        [EnglishTranslation("FullName")]
        NombreCompleto,
        [Size(250)]
        [EnglishTranslation("Company")]
        Empresa,
        [Size(1)]
        [EnglishTranslation("Gender")]
        Sexo,
        [Size(2)]
        [EnglishTranslation("PreferredChannel")]
        CanalPreferencial,
        [Size(50)]
        [EnglishTranslation("Text1")]
        Texto1,
        [Size(50)]
        [EnglishTranslation("Text2")]
        Texto2,
        [Size(50)]
        [EnglishTranslation("Text3")]
        Texto3,
        [Size(10)]
        [EnglishTranslation("Numeric1")]
        Num1,
        [Size(10)]
        [EnglishTranslation("Numeric2")]
        Num2,
        [Size(10)]
        [EnglishTranslation("Numeric3")]
        Num3,
        [Size(5)]
        [EnglishTranslation("Priority")]
        Prioridad,
        [Size(50)]
        [EnglishTranslation("SkillAttribute")]
        AtributoSkill,
        [Size(50)]
        [EnglishTranslation("TimeZone")]
        TimeZone,
        /// <summary>
        /// Atributo_Segmento is the last member in both customer enums, with value 38. A member
        /// appended after it in both enums leaves every existing number unchanged.
        /// </summary>
        [Size(50)]
        [EnglishTranslation("SegmentAttribute")]
        Atributo_Segmento
    }

    /// <summary>
    /// Kind of a campaign schedule condition, as stored in tbScheduleConditions.Type.
    /// </summary>
    public enum eScheduleConditionType
    {
        /// <summary>
        /// Values are explicit, so reordering the members keeps INCLUDE at 0 and EXCLUDE at 1 as
        /// stored. A new kind needs a number not used by either of these.
        /// </summary>
        INCLUDE = 0,
        EXCLUDE = 1
    }
}

/*
 * Checks localization and enum helpers. L.GetString picks a text by the thread's UI culture,
 * ToDescription reads an enum value's description, and attribute extensions give field sizes and
 * English names. Configuration reads web.config settings and falls back to defaults. The UI
 * culture belongs to the thread, so it is saved and then restored in finally, leaving other tests
 * unaffected.
 */
using System.Globalization;
using System.Threading;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using Zaltevan.Evolution.EvolutionLibrary.I181n;

namespace EvolutionLibrary.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void GetString_FollowsUICulture_AndSpanishFallsBackToEnglish()
        {
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Unknown", L.GetString("ECanal_Unknown"));
                // An unknown key gives null.
                Assert.Null(L.GetString("NoSuchKey"));

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
                Assert.Equal("Desconocido", L.GetString("ECanal_Unknown"));
                Assert.Equal("Fax", L.GetString("ECanal_Fax"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void ChannelType_ToDescription_ReadsDescriptionAttribute()
        {
            Assert.Equal("Telefónico2", ChannelType.Phone.ToDescription());
            Assert.Equal("Otro", ChannelType.Other.ToDescription());
            // A value that matches no member gives its number as text.
            Assert.Equal("42", ((ChannelType)42).ToDescription());
        }
    }
}

namespace EvolutionLibrary.Tests
{
    public class EnumAndSettingsTests
    {
        [Fact]
        public void EnumAttributes_GiveSizesAndEnglishNames()
        {
            // Size comes from an attribute on the enum member: IdOriginal allows 36 characters,
            // the length of the original ids that AltaCliente generates.
            Assert.Equal(36, Zaltevan.Evolution.EvolutionLibrary.Models.AtributosCliente.IdOriginal.Size());
            Assert.Equal("OriginalId", Zaltevan.Evolution.EvolutionLibrary.Models.AtributosCliente.IdOriginal.EnglishTranslation());
            Assert.Null(ChannelType.Phone.EnglishTranslation());
            // A member without these attributes gives null for the English name and 0 for the
            // size.
            Assert.Equal(0, ChannelType.Phone.Size());
            Assert.Equal(50, Zaltevan.Evolution.EvolutionLibrary.Models.Cliente.PropertyMaxLen("Nombre"));
            // PropertyMaxLen matches the property name case-sensitively, so the lowercase name
            // gives 0.
            Assert.Equal(0, Zaltevan.Evolution.EvolutionLibrary.Models.Cliente.PropertyMaxLen("nombre"));
        }

        [Fact]
        public void Configuration_ReadsWebConfig_WithItsDefaults()
        {
            Web.Request();
            Assert.Equal(3, Configuration.TracesMaxLogNum);
            Assert.Equal(4000, Configuration.TracesLogBytes);
            Assert.Equal("tests.log", Configuration.TracesFileName);
            Assert.Equal("http://127.0.0.1/ScriptServer/Sys/", Configuration.ScriptServerSysUrl);
            // Unset: the defaults.
            Assert.Equal(60000, Configuration.TracesBufferSize);
            Assert.True(Configuration.ShowLogMilliseconds);
            Assert.Equal("localhost", Configuration.EvolutionServer);
            Assert.Equal(3777, Configuration.EvolutionServerMiscPort);
            Assert.Equal(180, Configuration.EvolutionServerMiscDelayToCloseSocket);
        }
    }
}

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
            Assert.Equal("42", ((ChannelType)42).ToDescription());
        }
    }
}

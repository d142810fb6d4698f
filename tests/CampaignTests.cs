/*
 * Checks the campaign layer through both faces of the library, the Spanish Gestion and the English
 * EvoAPI. The tests cover call dispositions filtered by text lists, ranges and id lists, a
 * calendar that turns a campaign on or off by day and hour, and campaign data read by name. Each
 * test calls Web.Init first, because the static faces read the contact it loads.
 */
using System;
using System.Linq;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;
using Zaltevan.Evolution.EvolutionLibrary.Models;

namespace EvolutionLibrary.Tests
{
    public class CampaignTests
    {
        [Fact]
        public void CallDispositions_FilteredByTextOrIdList()
        {
            Web.Init();
            // The text filter takes comma-separated ids, so "1,3" keeps dispositions 1 and 3, and
            // the dash form "2-3" below keeps both ends of its range.
            Assert.Equal(new long[] { 1, 3 }, Finales.GetFinalesCampanyaActual("1,3").Select(f => f.IdFinal).OrderBy(i => i));
            Assert.Equal(new long[] { 2, 3 }, Gestion.Campanya.Finales.In("2-3").Select(f => f.IdFinal).OrderBy(i => i));
            // A blank filter returns all three dispositions of the campaign, while an empty id
            // list below returns none.
            Assert.Equal(3, Finales.GetFinalesCampanyaActual(" ").Count);
            Assert.Empty(Gestion.Campanya.Finales.In(new System.Collections.Generic.List<long>()));
            Final rellamar = Gestion.Campanya.Finales.Single(f => f.IdFinal == 3);
            // The fields are compared as one boxed array, so their types must match: the class and
            // agent scheduling are int, and the minutes and maximum contacts are long.
            Assert.Equal(new object[] { "Rellamar", 3, 1, 60L, 5L }, new object[] { rellamar.Descripcion, rellamar.ClaseFinal, rellamar.PlanificacionAgente, rellamar.Minutos, rellamar.MaxContactos });

            Assert.Equal(new long[] { 2 }, CallDispositions.GetCallDispositionsCurrentCampaign("2").Select(c => c.CallDispositionId));
            // An id with no matching disposition, such as 9, is dropped rather than raising an
            // error.
            Assert.Equal(new long[] { 1, 2 }, EvoAPI.Campaign.CallDispositions.In(new System.Collections.Generic.List<long> { 1, 2, 9 }).Select(c => c.CallDispositionId).OrderBy(i => i));
            Assert.Equal(1, EvoAPI.Campaign.CallDispositions.Single(c => c.CallDispositionId == 3).LocatorsManagement);

            // A range with no forward step, or one that reaches Int64.MaxValue, ends.
            var finales = Gestion.Campanya.Finales;
            // The filter runs on a worker task so that a loop that never ends makes the
            // five-second Wait fail instead of hanging the test run.
            var ranges = System.Threading.Tasks.Task.Run(() => finales.In("1:0:3,9223372036854775806:1:9223372036854775807"));
            Assert.True(ranges.Wait(5000));
            Assert.Empty(ranges.Result);
        }

        [Fact]
        public void Calendar_IncludeAndExcludeConditions()
        {
            // Campaign 20 has a schedule. A weekday is on at ten and off at twenty hours, Saturday
            // is off, the August weekday is excluded, and Sunday is included.
            Web.Init(Web.Contact.Replace("IdCampanya=10", "IdCampanya=20"));
            DateTime monday = new DateTime(2026, 12, 14), saturday = new DateTime(2026, 12, 19), sunday = new DateTime(2026, 12, 20), augustMonday = new DateTime(2026, 8, 3);
            var ten = DateTime.Today.AddHours(10);
            var eight = DateTime.Today.AddHours(20);

            Assert.True(Gestion.Campanya.IsCampaignOn(monday, ten));
            // A null hour skips only the hour check: the excluded August day stays off even with
            // null.
            Assert.True(Gestion.Campanya.IsCampaignOn(monday, null));
            Assert.False(Gestion.Campanya.IsCampaignOn(monday, eight));
            Assert.False(Gestion.Campanya.IsCampaignOn(saturday, ten));
            Assert.False(Gestion.Campanya.IsCampaignOn(augustMonday, ten));
            Assert.False(Gestion.Campanya.IsCampaignOn(augustMonday, null));
            Assert.True(Gestion.Campanya.IsCampaignOn(sunday, ten));

            Assert.True(EvoAPI.Campaign.GetCampaignCalendarStatus(monday, ten));
            Assert.False(EvoAPI.Campaign.GetCampaignCalendarStatus(saturday, ten));
            Assert.False(EvoAPI.Campaign.GetCampaignCalendarStatus(augustMonday, ten));

            // Campaign 10 has no schedule: always on.
            Web.Init();
            Assert.True(Gestion.Campanya.IsCampaignOn(saturday, eight));
            Assert.True(EvoAPI.Campaign.GetCampaignCalendarStatus(augustMonday, eight));
        }

        [Fact]
        public void CampaignData_ByName()
        {
            Web.Init();
            Gestion.Campanya.GetDato("Producto", out string producto);
            Assert.Equal("Seguro hogar", producto);
            // An unknown name gives null, and a name containing an apostrophe is looked up exactly
            // as written.
            Gestion.Campanya.GetDato("NoExiste", out string none);
            Assert.Null(none);
            EvoAPI.Campaign.GetData("O'Brien", out string quoted);
            Assert.Equal("quoted", quoted);
        }
    }
}

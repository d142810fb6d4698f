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
            Assert.Equal(new long[] { 1, 3 }, Finales.GetFinalesCampanyaActual("1,3").Select(f => f.IdFinal).OrderBy(i => i));
            Assert.Equal(new long[] { 2, 3 }, Gestion.Campanya.Finales.In("2-3").Select(f => f.IdFinal).OrderBy(i => i));
            Assert.Equal(3, Finales.GetFinalesCampanyaActual(" ").Count);
            Assert.Empty(Gestion.Campanya.Finales.In(new System.Collections.Generic.List<long>()));
            Final rellamar = Gestion.Campanya.Finales.Single(f => f.IdFinal == 3);
            Assert.Equal(new object[] { "Rellamar", 3, 1, 60L, 5L }, new object[] { rellamar.Descripcion, rellamar.ClaseFinal, rellamar.PlanificacionAgente, rellamar.Minutos, rellamar.MaxContactos });

            Assert.Equal(new long[] { 2 }, CallDispositions.GetCallDispositionsCurrentCampaign("2").Select(c => c.CallDispositionId));
            Assert.Equal(new long[] { 1, 2 }, EvoAPI.Campaign.CallDispositions.In(new System.Collections.Generic.List<long> { 1, 2, 9 }).Select(c => c.CallDispositionId).OrderBy(i => i));
            Assert.Equal(1, EvoAPI.Campaign.CallDispositions.Single(c => c.CallDispositionId == 3).LocatorsManagement);
        }

        [Fact]
        public void Calendar_IncludeAndExcludeConditions()
        {
            Web.Init(Web.Contact.Replace("IdCampanya=10", "IdCampanya=20"));
            DateTime monday = new DateTime(2026, 12, 14), saturday = new DateTime(2026, 12, 19), augustMonday = new DateTime(2026, 8, 3);
            var ten = DateTime.Today.AddHours(10);
            var eight = DateTime.Today.AddHours(20);

            Assert.True(Gestion.Campanya.IsCampaignOn(monday, ten));
            Assert.True(Gestion.Campanya.IsCampaignOn(monday, null));
            Assert.False(Gestion.Campanya.IsCampaignOn(monday, eight));
            Assert.False(Gestion.Campanya.IsCampaignOn(saturday, ten));
            Assert.False(Gestion.Campanya.IsCampaignOn(augustMonday, ten));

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
            Gestion.Campanya.GetDato("NoExiste", out string none);
            Assert.Null(none);
            EvoAPI.Campaign.GetData("O'Brien", out string quoted);
            Assert.Equal("quoted", quoted);
        }
    }
}

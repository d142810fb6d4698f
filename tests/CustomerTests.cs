/*
 * Checks reading, saving and creating customers, and finding them by campaign or locator.
 * CargaCliente and EvoAPI.LoadCustomer load one customer into the session that both faces read.
 * Save writes that customer back to CLIENTES and tbIdentidadSujetoCampanya, and
 * UpdateClienteActual and UpdateCurrentCustomer write a whole object handed in for the session
 * customer. AltaCliente and CustomerCreation insert a customer or update one by its original id,
 * and return -1 when a name part is blank or null.
 */
using System;
using System.Linq;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;
using Zaltevan.Evolution.EvolutionLibrary.Models;

namespace EvolutionLibrary.Tests
{
    public class CustomerTests
    {
        [Fact]
        public void Cliente_SaveAndUpdateClienteActual_WriteBack()
        {
            Web.Init();
            Gestion.CargaCliente(2);
            Assert.Equal("Marta", Gestion.Cliente.Nombre);
            Gestion.Cliente.Poblacion = "Cádiz";
            Gestion.Cliente.Prioridad = 3;
            // The time zone is stored as a shift id in tbIdentidadSujetoCampanya, so the zone
            // built here reads back as 3 below.
            Gestion.Cliente.TimeZone = TZ_Factory.GetCustomTZ("ES", "Atlantic/Canary");
            Assert.True(Gestion.Cliente.Save().IsOk);
            Assert.Equal("Cádiz", Web.Scalar("SELECT Poblacion FROM CLIENTES WHERE IdSujeto = 2"));
            // Web.Scalar returns these numeric columns as decimal, so the expected values are
            // written as 3m and 4m.
            Assert.Equal(3m, Web.Scalar("SELECT Prioridad FROM tbIdentidadSujetoCampanya WHERE IdSujeto = 2"));
            Assert.Equal(3m, Web.Scalar("SELECT IdTimeZoneShift FROM tbIdentidadSujetoCampanya WHERE IdSujeto = 2"));

            // A bound form hands a new Cliente holding its values to a freshly loaded session customer.
            Web.Init(Web.Contact.Replace("IdSujeto=1", "IdSujeto=2"));
            // IdSujeto 2 matches the customer that the session loaded from IdSujeto=2 just above.
            Assert.True(Cliente.UpdateClienteActual(new Cliente { IdSujeto = 2, TipId = 1, IdOriginal = "ORIG-2", Nombre = "Marta", Apellido1 = "Ruiz", Texto1 = "editado" }));
            Assert.Equal("editado", Web.Scalar("SELECT Texto1 FROM CLIENTES WHERE IdSujeto = 2"));
            Gestion.CargaCliente(2);
            Assert.Equal("editado", Gestion.Cliente.Texto1);
            // After CargaCliente(2), EvoAPI.Customer shows the same id, because both faces follow
            // the customer loaded last.
            Assert.Equal(2, EvoAPI.Customer.CustomerId);
        }

        [Fact]
        public void Customer_SaveAndUpdateCurrentCustomer_WriteBack()
        {
            Web.Init();
            // LoadCustomer with an id loads the customer for the English face, and the Spanish
            // face follows, as IdSujeto 3 below shows.
            EvoAPI.LoadCustomer(3);
            Assert.Equal("Pedro", EvoAPI.Customer.Name);
            Assert.Equal(3, Gestion.Cliente.IdSujeto);
            EvoAPI.Customer.City = "Bilbao";
            EvoAPI.Customer.Priority = 4;
            Assert.True(EvoAPI.Customer.Save().IsOk);
            Assert.Equal("Bilbao", Web.Scalar("SELECT Poblacion FROM CLIENTES WHERE IdSujeto = 3"));
            Assert.Equal(4m, Web.Scalar("SELECT Prioridad FROM tbIdentidadSujetoCampanya WHERE IdSujeto = 3"));

            // SecondLastName is stored in Apellido2 and Text2 in Texto2.
            Assert.True(Customer.UpdateCurrentCustomer(new Customer { CustomerId = 3, TipId = 1, OriginalId = "ORIG-3", Name = "Pedro", SecondName = "Gil", SecondLastName = "Soto", Text2 = "edited" }));
            Assert.Equal("edited", Web.Scalar("SELECT Texto2 FROM CLIENTES WHERE IdSujeto = 3"));
            Assert.Equal("Soto", Web.Scalar("SELECT Apellido2 FROM CLIENTES WHERE IdSujeto = 3"));
        }

        [Fact]
        public void CustomerZero_IsRefused_AndAnUnknownIdLoadsTheBlankCustomer()
        {
            Web.Init();
            // An id with no row loads the blank customer, which has id 0 and the name "?".
            Gestion.CargaCliente(999);
            Assert.Equal(0, Gestion.Cliente.IdSujeto);
            Assert.Equal("?", Gestion.Cliente.Nombre);
            Assert.Equal(0, EvoAPI.Customer.CustomerId);

            Gestion.Cliente.Nombre = "Nadie";
            // Saving customer 0 returns a message of type SaveClienteZeroNotAllowed that names
            // CustomerId = 0, instead of throwing.
            ReturnMessage refused = Gestion.Cliente.Save();
            Assert.False(refused.IsOk);
            Assert.Equal(ReturnMessageTypes.SaveClienteZeroNotAllowed.ToString(), refused.Type.ToString());
            Assert.Contains("CustomerId = 0", refused.Message);

            // LoadCustomer with no argument also gives a customer whose Save is refused.
            EvoAPI.LoadCustomer();
            Assert.False(EvoAPI.Customer.Save().IsOk);
        }

        [Fact]
        public void AltaCliente_CreatesWithAGeneratedOriginalId_UpdatesAnExistingOne_AndNeedsAName()
        {
            Web.Init();
            string idOriginal = null;
            // A null original id is replaced by a generated 36-character value and returned
            // through ref. The extra fields go into CLIENTES columns, and the segment goes into
            // tbIdentidadSujetoCampanya.
            long id = Clientes.AltaCliente(10, "S1", ref idOriginal, "Nuevo", "Cliente", telefono: "611000111", tipId: 2, texto1: "extra", num1: 9);
            Assert.True(id > 3);
            Assert.Equal(36, idOriginal.Length);
            Assert.Equal("extra", Web.Scalar("SELECT Texto1 FROM CLIENTES WHERE IdSujeto = " + id));
            Assert.Equal(9L, Web.Scalar("SELECT Num1 FROM CLIENTES WHERE IdSujeto = " + id));
            Assert.Equal("S1", Web.Scalar("SELECT Atributo_Segmento FROM tbIdentidadSujetoCampanya WHERE IdSujeto = " + id));

            string same = idOriginal;
            // Passing that same original id updates the existing customer and returns its id
            // instead of inserting a new one.
            Assert.Equal(id, Clientes.AltaCliente(10, "S2", ref same, "Nuevo", "Cambiado", dni: "X1"));
            Assert.Equal("Cambiado", Web.Scalar("SELECT Apellido1 FROM CLIENTES WHERE IdSujeto = " + id));
            Assert.Equal("X1", Web.Scalar("SELECT sDNI FROM CLIENTES WHERE IdSujeto = " + id));

            string none = null;
            Assert.Equal(-1, Clientes.AltaCliente(10, "S1", ref none, " ", "Cliente"));
        }

        [Fact]
        public void CustomerCreation_CreatesWithAGeneratedOriginalId_AndNeedsAName()
        {
            Web.Init();
            string originalId = "";
            // An empty original id is replaced as well, handed back through ref, and matches
            // IdOriginal in CLIENTES.
            long id = Customers.CustomerCreation(20, "EN", ref originalId, "New", "Customer", company: "ACME", preferredChannel: 1, remarks: "first");
            Assert.True(id > 3);
            Assert.Equal(originalId, Web.Scalar("SELECT IdOriginal FROM CLIENTES WHERE IdSujeto = " + id));
            Assert.Equal("ACME", Web.Scalar("SELECT sEmpresa FROM CLIENTES WHERE IdSujeto = " + id));
            Assert.Equal("first", Web.Scalar("SELECT Observaciones FROM CLIENTES WHERE IdSujeto = " + id));

            string none = null;
            Assert.Equal(-1, Customers.CustomerCreation(20, "EN", ref none, "New", null));
        }

        [Fact]
        public void CampaignCustomers_AllOrByLocator()
        {
            Web.Init();
            // The filter keeps ids up to 3, so customers that AltaCliente adds to campaign 10 do
            // not change the result.
            Assert.Equal(new long[] { 1, 2 }, Clientes.GetClientesCampanyaActual().Select(c => c.IdSujeto).Where(i => i <= 3).OrderBy(i => i));
            // By main phone, and by a locator of tbLocalizador.
            var byPhone = Clientes.GetClientesPorCampanyaYLocalizador(10, "600333444").Single();
            Assert.Equal(2, byPhone.IdSujeto);
            Assert.Equal("B", byPhone.Atributo_Segmento);
            Assert.Equal(1, Clientes.GetClientesCampanyaActualPorLocalizador("911222333").Single().IdSujeto);
            // Locator matching is per campaign: the same number finds nobody in campaign 20.
            Assert.Empty(Clientes.GetClientesPorCampanyaYLocalizador(20, "911222333"));

            Assert.Equal(3, Customers.GetCustomersByCampaign(20).Select(c => c.CustomerId).Where(i => i <= 3).Single());
            Assert.Equal(new DateTime(1980, 5, 17), Customers.GetCustomersCurrentCampaign().Single(c => c.CustomerId == 1).BirthDate);
            var byLocator = Customers.GetCustomersCurrentCampaignByLocator("911222333").Single();
            Assert.Equal(1, byLocator.CustomerId);
            Assert.Equal("28001", byLocator.ZIPCode);
            Assert.Equal("vip", byLocator.SkillAttribute);
            Assert.Equal("A", byLocator.Segment_Attribute);
            // Customer 2 is found here by a locator in tbLocalizador rather than by the main phone
            // used above.
            Assert.Equal(2, Customers.GetCustomerByCampaignAndLocator(10, "955777888").Single().CustomerId);
        }
    }
}

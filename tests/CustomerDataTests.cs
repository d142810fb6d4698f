/*
 * Checks the customer's free key-value data, stored per customer in tbDatosCliente. It is reached
 * through the indexers Gestion.Cliente.DatosCliente and EvoAPI.Customer.CustomerData, and through
 * the list-and-update pair on DatosAdicionalesCliente and CustomerAdditionalData. Save writes the
 * values, and reloading with Gestion.CargaCliente shows what was stored.
 */
using System.Linq;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;
using Zaltevan.Evolution.EvolutionLibrary.Models;

namespace EvolutionLibrary.Tests
{
    public class CustomerDataTests
    {
        [Fact]
        public void DicDatosCliente_SetSaveReload()
        {
            Web.Init();
            Assert.Equal("Azul", Gestion.Cliente.DatosCliente["Color"]);
            // An absent key reads as null instead of throwing.
            Assert.Null(Gestion.Cliente.DatosCliente["NoExiste"]);
            Gestion.Cliente.DatosCliente["Color"] = "Rojo";
            Gestion.Cliente.DatosCliente["Deporte"] = new string('t', 300);
            Gestion.Cliente.DatosCliente.Save();

            Gestion.CargaCliente(1);
            Assert.Equal("Rojo", Gestion.Cliente.DatosCliente["Color"]);
            // The 300-character value comes back cut to 250 characters after the save and reload.
            Assert.Equal(250, Gestion.Cliente.DatosCliente["Deporte"].Length);
            // This key was never set in the test, so it is read from the stored data of customer 1
            // through the English face.
            Assert.Equal("Gato", EvoAPI.Customer.CustomerData["Mascota"]);
        }

        [Fact]
        public void DicCustomerData_SetSaveReload()
        {
            Web.Init();
            EvoAPI.Customer.CustomerData["Idioma"] = "en";
            EvoAPI.Customer.CustomerData.Save();
            Assert.Equal("en", Web.Scalar("SELECT valor FROM tbDatosCliente WHERE idSujeto = 1 AND clave = 'Idioma'"));

            // A key over 40 characters is kept under its first 40, set again and read back.
            string longKey = new string('k', 45);
            EvoAPI.Customer.CustomerData[longKey] = "first";
            EvoAPI.Customer.CustomerData[longKey] = "second";
            Assert.Equal("second", EvoAPI.Customer.CustomerData[longKey]);
        }

        [Fact]
        public void AdditionalData_ListAndUpdateForTheCurrentCustomer()
        {
            Web.Init();
            // An update before the list (the select) has loaded the data is refused.
            Assert.False(DatosAdicionalesCliente.UpdateDatosAdicionalesClienteActual(new DatosAdicionalesCliente { Clave = "Mascota", Valor = "Perro" }));
            Assert.Contains(DatosAdicionalesCliente.GetDatosAdicionalesClienteActual(), d => d.Clave == "Mascota" && d.Valor == "Gato");
            // Once the list has been read, the same update succeeds and reaches the database.
            Assert.True(DatosAdicionalesCliente.UpdateDatosAdicionalesClienteActual(new DatosAdicionalesCliente { Clave = "Mascota", Valor = "Perro" }));
            Assert.Equal("Perro", Web.Scalar("SELECT valor FROM tbDatosCliente WHERE idSujeto = 1 AND clave = 'Mascota'"));

            // The English pair keeps its own state: an update there is refused until its own list
            // has been read, even though the Spanish list was already read.
            Assert.False(CustomerAdditionalData.UpdateCurrentCustomerAdditionalData(new CustomerAdditionalData { Key = "Mascota", Value = "Gato" }));
            Assert.Contains(CustomerAdditionalData.GetCurrentCustomerAdditionalData(), d => d.Key == "Mascota" && d.Value == "Perro");
            Assert.True(CustomerAdditionalData.UpdateCurrentCustomerAdditionalData(new CustomerAdditionalData { Key = "Mascota", Value = "Gato" }));
            Assert.Equal("Gato", CustomerAdditionalData.GetCurrentCustomerAdditionalData().Single(d => d.Key == "Mascota").Value);
            Assert.Equal("Gato", Web.Scalar("SELECT valor FROM tbDatosCliente WHERE idSujeto = 1 AND clave = 'Mascota'"));
        }
    }
}

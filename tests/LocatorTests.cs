/*
 * Checks a customer's locators, read in order through Localizadores and Locators. The Spanish and
 * English lists hold the same rows, with the main locator first and positions counting from 1.
 */
using System.Linq;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;
using Zaltevan.Evolution.EvolutionLibrary.Models;

namespace EvolutionLibrary.Tests
{
    public class LocatorTests
    {
        [Fact]
        public void CustomerLocators_InOrder()
        {
            Web.Init();

            var localizadores = Localizadores.GetLocalizadoresClienteActual();
            Assert.Equal(new[] { "600111222", "911222333" }, localizadores.Select(l => l.LocalizadorValue));
            Assert.True(localizadores[0].IsPrincipal);
            Assert.Equal("Trabajo", localizadores[1].Observaciones);
            // IdFinal can be null: it is 2 here and null for customer 2 below.
            Assert.Equal(2, localizadores[1].IdFinal);
            // Customer 2's locator has no call disposition (NULL).
            var casa = Localizadores.GetLocalizadoresCliente(2).Single();
            Assert.Equal("955777888", casa.LocalizadorValue);
            Assert.Null(casa.IdFinal);

            var locators = Locators.GetLocatorsCurrentCostumer();
            Assert.Equal(new[] { "600111222", "911222333" }, locators.Select(l => l.LocatorValue));
            Assert.Equal(new[] { "Móvil", "Trabajo" }, locators.Select(l => l.Remarks));
            Assert.True(locators[0].IsMain);
            Assert.Equal(new long[] { 1, 2 }, locators.Select(l => l.Position));
            // A customer with no locators gives an empty list rather than null.
            Assert.Empty(Locators.GetCustomerLocators(3));
            var home = Locators.GetCustomerLocators(2).Single();
            Assert.Equal("955777888", home.LocatorValue);
            Assert.Null(home.CallDispositionId);
        }
    }
}

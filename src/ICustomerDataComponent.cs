using System;
using System.ComponentModel;
using System.Data.Odbc;


namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Same contract as IDatoClienteComponent, under the customer-data name.
    /// </summary>
    public interface ICustomerDataComponent : IComponent, IDisposable
    {

        //Marca los datos cargados como modificados, para que en un posterior saveKey
        //sean actualizados o insertados en base de datos.
        void saveKey();

    }
}

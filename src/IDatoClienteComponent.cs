using System;
using System.ComponentModel;
using System.Data.Odbc;


namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Component that stores customer data; saveKey marks the loaded data as changed so it is
    /// written later.
    /// </summary>
    public interface IDatoClienteComponent : IComponent, IDisposable
    {

        //Marca los datos cargados como modificados, para que en un posterior saveKey
        //sean actualizados o insertados en base de datos.
        void saveKey();

    }
}

/*
 * Result codes with readable Description text; code 1 rejects saving the customer with id 0.
 */
using System.ComponentModel;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    public enum ReturnMessageTypes
    {
        [Description("Ok.")]
        Ok = 0,
        [Description("The anonimous customer information can not be stored in database (CustomerId = 0).")]
        SaveClienteZeroNotAllowed = 1
    }
}

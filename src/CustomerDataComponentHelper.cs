/*
 * Collects the current page's controls that implement ICustomerDataComponent and saves customer
 * data through them and the customer models.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Zaltevan.Evolution.EvolutionLibrary 
{
    public class CustomerDataComponentHelper
    {
        public static List<ICustomerDataComponent> SearchICustomerDataComponent(System.Web.UI.ControlCollection cc)
        {
            List<Zaltevan.Evolution.EvolutionLibrary.ICustomerDataComponent> l = new List<Zaltevan.Evolution.EvolutionLibrary.ICustomerDataComponent>();
                                                
            foreach (System.Web.UI.Control c in cc)
            {
                if (c.GetType().GetInterface("ICustomerDataComponent") == typeof(Zaltevan.Evolution.EvolutionLibrary.ICustomerDataComponent))
                {
                    l.Add((Zaltevan.Evolution.EvolutionLibrary.ICustomerDataComponent)c);
                }

                // Recursion runs for every control, matched or not, so components nested at any
                // depth are collected in depth-first order.
                l.AddRange(SearchICustomerDataComponent(c.Controls));
            }

            return l;
        }

        public static void SaveCustomerData()
        {
            // The handler is cast to Control, so this needs a Control-based handler such as a
            // page. Each component's saveKey runs before the Customer, CustomerData and
            // DatoCliente saves.
            foreach (ICustomerDataComponent c in SearchICustomerDataComponent(((System.Web.UI.Control)System.Web.HttpContext.Current.Handler).Controls))
            {
                c.saveKey();
            }
            EvoAPI.Customer.Save();
            EvoAPI.Customer.CustomerData.Save();
            Zaltevan.Evolution.EvolutionLibrary.DatoClienteComponentHelper.GuardaDatosCliente();
        }
    }
}

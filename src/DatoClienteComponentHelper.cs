/*
 * Finds every control in the current handler's control tree that implements IDatoClienteComponent
 * and asks each one to save its key. It then persists Gestion.Cliente and its DatosCliente, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using Zaltevan.Evolution.EvolutionLibrary;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    public class DatoClienteComponentHelper
    {
        /// <summary>
        /// Walks the tree depth-first, adding a matching control before any matches among its
        /// descendants. The interface is found by name and then compared with the real type, so a
        /// same-named interface from elsewhere does not count.
        /// </summary>
        public static List<IDatoClienteComponent> BuscaIDatoClienteComponent(ControlCollection cc)
        {
            List<IDatoClienteComponent> res = new List<IDatoClienteComponent>();
            foreach (Control c in cc)
            {

                if (c.GetType().GetInterface("IDatoClienteComponent") == typeof(IDatoClienteComponent))
                {
                    res.Add((IDatoClienteComponent)c);
                }
                res.AddRange(BuscaIDatoClienteComponent(c.Controls));
            }
            return res;
        }
        
        public static void GuardaDatosCliente()
        {
            // The handler must expose a Controls property and is then cast to Control. Otherwise
            // an exception is thrown before any saving starts.
            if (HttpContext.Current.Handler.GetType().GetProperty("Controls") == null)
                throw new Exception();
            else
                foreach (IDatoClienteComponent c in BuscaIDatoClienteComponent((((Control)HttpContext.Current.Handler).Controls)))
                {
                    c.saveKey();
                }
            // Runs only after every component's saveKey call has returned.
            Gestion.Cliente.Save();
            Gestion.Cliente.DatosCliente.Save();
        }
    }
}

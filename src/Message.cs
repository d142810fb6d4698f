using System;
using System.ComponentModel;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

using System.Web;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Se trata en fundamentalmente de una clase que gestiona la visualización de posibles errores al utilizar la librería de EvolitonLibrary
    /// </summary>
    public static class Message
    {

        /// <summary>
        /// Cadena de texto que contiene la url del página de avisos
        /// </summary>
        private static readonly string ErrorsPage = string.Format("{0}Avisos.aspx", Configuration.ScriptServerSysUrl);


        /// <summary>
        /// Recibe la cadena msg y comprueba que no supere la longitud de 2000
        /// </summary>
        /// <param name="msg"></param>
        /// <returns>Devuelve la cadena msg formateada a su contenido y con una longitud inferior a 2000</returns>
        private static string PrepareMessage(string msg)
        {
            // The limit applies to the encoded length. Characters are added one at a time with
            // their own encoded length, so a multi-byte escape is never cut; "ñ" counts as 6, for
            // "%c3%b1". The "..." suffix adds 3 more, so the result can reach 2003.
            if (!string.IsNullOrEmpty(msg) && HttpUtility.UrlEncode(msg).Length > 2000)
            {
                //message is too long, truncate it at whole characters, so no escape is split...
                int len = 0, encoded = 0, next;
                while (encoded + (next = HttpUtility.UrlEncode(msg.Substring(len, 1)).Length) <= 2000)
                {
                    encoded += next;
                    len++;
                }
                msg = msg.Substring(0, len) + "...";
            }
            return HttpUtility.UrlEncode(msg);
        }

        /// <summary>
        /// Método encargado de mostrar una mensaje de error
        /// </summary>
        /// <param name="msg"> recibe la cadena que indica el error del mensaje</param>
        public static void ShowError(string msg)
        {
            Traces.Trace("Messages::ShowError: " + msg);
            // The message travels in the ErrText query parameter, and Response.Redirect ends the
            // current request.
            HttpContext.Current.Response.Redirect(string.Format("{0}?ErrText={1}", ErrorsPage, PrepareMessage(msg)));
        }

        /// <summary>
        /// Método encargado, en caso de recibir un mensaje de error haga lo que tenga que hacer(en este caso ShowError)
        /// </summary>
        /// <param name="rmsg">Recibe un tipo de dato con la condición de la rutas</param>
        public static void ShowError(ReturnMessageTypes rmsg)
        {
            ShowError(rmsg.ToDescription());
        }

        /// <summary>
        /// Metodo encargado de gestionar la posibilidad de recibir un error.
        /// </summary>
        /// <param name="rmsg">Puede recibir un error</param>
        public static void ShowError(ReturnMessage rmsg)
        {
            ShowError(rmsg.Message);
        }

        /// <summary>
        /// Metodo encargado de controlar la posibilidad de que exista un error durante ka ejecución
        /// </summary>
        /// <param name="e">Puede recibir un error</param>
        public static void ShowError(Exception e)
        {
            // A null exception shows nothing and does not redirect.
            if (e != null)
            {
                ShowError(e.Message);
            }
        }

        /// <summary>
        /// Devuelve un valor que indica si los objetos proporcionados son iguales.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        /// <summary>
        /// Se trata de un método por defecto que recibe dos valores y en caso de que estos 
        /// sean iguales, devuelve un valor True en caso contratio un valor False.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ReferenceEquals(object objA, object objB)
        {
            return objA == objB;
        }
    }
}

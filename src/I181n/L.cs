/*
 * Looks up localized strings by resource name. When the current UI culture's language is Spanish,
 * it reads the "es" resources and falls back to "en" when the entry is missing or empty. For any
 * other language it reads "en" directly.
 */
using System;
using System.Resources;
using System.Threading;
using Zaltevan.Evolution.EvolutionLibrary.Resources.I181n;

namespace Zaltevan.Evolution.EvolutionLibrary.I181n
{
    public static class L
    {
        public static string GetString(string name)
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "es")
            {
                return GetString(es.ResourceManager, name);
            }
            else
            {
                // This branch has no fallback, so a name missing from "en" gives null.
                return en.ResourceManager.GetString(name);
            }
        }
        private static string GetString(ResourceManager rm, string name)
        {
            string s = rm.GetString(name);
            //Si no esta traducido retornar el valor de resource por defecto
            if (String.IsNullOrEmpty(s))
            {
                s = en.ResourceManager.GetString(name);
            }
            return s;
        }
    }
}

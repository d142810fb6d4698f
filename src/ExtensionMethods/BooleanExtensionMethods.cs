/*
 * Writes a bool in IAgent format: "1" for true and "0" for false.
 */
using System;

namespace Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods
{
    public static class BooleanExtensionMethods
    {
        public static String ToIAgentFormat(this bool boolean)
        {
            return boolean ? "1" : "0";
        }
    }
}

using System;

namespace Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods
{
    public static class DateTimeExtensionMethods
    {
        public static String ToIAgentFormat(this DateTime dateTime)
        {
            // Example: 5 March 2024 14:07:09 gives "20240305T14:07:09". The separators are ':'
            // from the current culture's time separator, which may differ.
            return dateTime.ToString("yyyyMMddTHH:mm:ss");
        }
    }
}

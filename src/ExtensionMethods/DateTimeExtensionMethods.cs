using System;

namespace Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods
{
    public static class DateTimeExtensionMethods
    {
        public static String ToIAgentFormat(this DateTime dateTime)
        {
            // Example: 5 March 2024 14:07:09 gives "20240305T14:07:09", whatever the current
            // culture's calendar and time separator.
            return dateTime.ToString("yyyyMMddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

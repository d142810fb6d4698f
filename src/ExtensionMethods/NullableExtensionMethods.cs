/*
 * Turns a nullable Int32 or Int64 into an object: null when it has no value, otherwise the boxed
 * number.
 */
using System;

namespace Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods
{
    public static class NullableExtensionMethods
    {
        public static object ToObject(this Int32? i)
        {
            if (i == null)
                return null;
            return i.Value;
        }

        public static object ToObject(this Int64? i)
        {
            if (i == null)
                return null;
            return i.Value;
        }
    }
}

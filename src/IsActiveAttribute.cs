using System;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Marks an enum member (a channel) as in use or not.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IsActiveAttribute : Attribute
    {
        public bool IsActive { get; private set; }

        public IsActiveAttribute(bool isActive)
        {
            IsActive = isActive;
        }
    }
}

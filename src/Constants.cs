/*
 * Holds one shared static ChannelType that only this class or its subclasses can set.
 */
using System.Web;
using System.Xml.Serialization;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    public  class Constants
    {
        #region Fields

        public static ChannelType ChannelType { get; protected set; }

        #endregion
    }
}

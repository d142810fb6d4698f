/*
 * Wraps an operation's result as a ReturnMessageTypes code, and ReturnMessages hands out the
 * common results, building a new ReturnMessage on every property read.
 */
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Result of an operation: its ReturnMessageTypes code and the code's Description text.
    /// </summary>
    public class ReturnMessage
    {
        public ReturnMessageTypes Type { get; private set; }

        /// <summary>
        /// Computed on each read from Type through ToDescription, so the text always follows the
        /// code.
        /// </summary>
        public string Message { get { return Type.ToDescription(); } }

        public bool IsOk { get { return Type == ReturnMessageTypes.Ok; } }

        internal ReturnMessage(ReturnMessageTypes type)
        {
            Type = type;
        }
    }

    public static class ReturnMessages
    {
        public static ReturnMessage Ok { get { return new ReturnMessage(ReturnMessageTypes.Ok); } }

        public static ReturnMessage SaveClienteZeroNotAllowed { get { return new ReturnMessage(ReturnMessageTypes.SaveClienteZeroNotAllowed); } }
    }
}

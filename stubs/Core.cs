// Stand-in for the maker's ZALTEVAN.Core and ZALTEVAN.Core.Logging libraries (not available here):
// only the members that the library calls, written from its callers.
namespace ZALTEVAN.Core
{
    /// <summary>The empty argument of a service that takes no input.</summary>
    public class Nothing
    {
    }
}

namespace ZALTEVAN.Core.Logging
{
    /// <summary>Trace levels; a tracer keeps the entries whose level is at most its own.</summary>
    public enum TraceLevel
    {
        Error = 1,
        Warning = 2,
        Info = 3,
        Trace = 4,
        Debug = 5
    }

    /// <summary>Receives trace entries.</summary>
    public interface ILogger
    {
        void Write(TraceLevel level, string text, string origin, int sessionHash);
    }
}

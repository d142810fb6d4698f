// Stand-in for the maker's tracing classes in ZALTEVAN.Comun (not available here): a static tracer
// that hands each entry to the tracers added to it, a tracer that writes rotating log files, and the
// base class that traces through them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ZALTEVAN.Core.Logging;

namespace ZALTEVAN.Comun
{
    public static class zaltevanTracer
    {
        private static readonly List<ILogger> tracers = new List<ILogger>();

        /// <summary>The logger that hands every entry to all the added tracers.</summary>
        public static ILogger m_xZaltevanTracer { get; } = new Dispatcher();

        public static void addTracer(ILogger tracer)
        {
            lock (tracers) tracers.Add(tracer);
        }

        public static void removeAllTracers()
        {
            lock (tracers) tracers.Clear();
        }

        public static void Trace(string text, string origin, int sessionHash) => m_xZaltevanTracer.Write(TraceLevel.Trace, text, origin, sessionHash);
        public static void Debug(string text, string origin, int sessionHash) => m_xZaltevanTracer.Write(TraceLevel.Debug, text, origin, sessionHash);
        public static void Error(string text, string origin, int sessionHash) => m_xZaltevanTracer.Write(TraceLevel.Error, text, origin, sessionHash);
        public static void Info(string text, string origin, int sessionHash) => m_xZaltevanTracer.Write(TraceLevel.Info, text, origin, sessionHash);
        public static void Warning(string text, string origin, int sessionHash) => m_xZaltevanTracer.Write(TraceLevel.Warning, text, origin, sessionHash);

        private class Dispatcher : ILogger
        {
            public void Write(TraceLevel level, string text, string origin, int sessionHash)
            {
                ILogger[] all;
                lock (tracers) all = tracers.ToArray();
                foreach (var tracer in all)
                    tracer.Write(level, text, origin, sessionHash);
            }
        }
    }

    /// <summary>
    /// Writes one line per entry to a file and rolls it over to file.1, file.2, ... when it would
    /// pass maxBytes, keeping at most maxFiles files in all.
    /// </summary>
    public class zaltevanTracerToRotateFiles : ILogger
    {
        private readonly string path;
        private readonly long maxBytes;
        private readonly int maxFiles;
        private readonly object xLock = new object();
        private readonly object fileLock = new object();
        private Task pending = Task.FromResult(0);

        /// <summary>Highest level written (1 errors only ... 5 debug).</summary>
        public int m_dLevel = (int)TraceLevel.Trace;
        /// <summary>Size of the file stream's buffer, in bytes.</summary>
        public int m_bufferSize = 4096;
        /// <summary>When true, entries are written in order on a background task.</summary>
        public bool m_bAsync;
        public bool m_bShowMilliseconds;

        public zaltevanTracerToRotateFiles(string path, int maxBytes, int maxFiles)
        {
            this.path = path;
            this.maxBytes = maxBytes;
            this.maxFiles = Math.Max(1, maxFiles);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        }

        public void Write(TraceLevel level, string text, string origin, int sessionHash)
        {
            if ((int)level > m_dLevel)
                return;
            string line = string.Format("{0} {1,-7} [{2}] [{3}] {4}{5}",
                DateTime.Now.ToString(m_bShowMilliseconds ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss"),
                level.ToString().ToUpperInvariant(), origin, sessionHash, text, Environment.NewLine);
            lock (xLock)
            {
                if (m_bAsync)
                    pending = pending.ContinueWith(t => Append(line));
                else
                    Append(line);
            }
        }

        private void Append(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line);
            lock (fileLock)
            {
                var file = new FileInfo(path);
                if (file.Exists && file.Length > 0 && file.Length + bytes.Length > maxBytes)
                    Roll();
                using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, Math.Max(1, m_bufferSize)))
                    stream.Write(bytes, 0, bytes.Length);
            }
        }

        private void Roll()
        {
            File.Delete(path + "." + (maxFiles - 1));
            for (int i = maxFiles - 2; i >= 1; i--)
                if (File.Exists(path + "." + i))
                    File.Move(path + "." + i, path + "." + (i + 1));
            if (maxFiles > 1)
                File.Move(path, path + ".1");
            else
                File.Delete(path);
        }
    }

    /// <summary>Base of the maker's components: traces through zaltevanTracer under its type name.</summary>
    public class zaltevanBase
    {
        public void Trace(string text) => zaltevanTracer.Trace(text, GetType().Name, 0);

        public void Debug(string text) => zaltevanTracer.Debug(text, GetType().Name, 0);

        public void Dispose()
        {
        }
    }
}

// Stand-in for the maker's client of the contact-center server's misc service
// (ZALTEVAN.Comun.zaltevanCommMisc). That server commands other machines and is not rebuilt: this
// stand-in keeps the transactions' key/values itself, in the web application's process, and makes
// no connection.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZALTEVAN.Comun
{
    public class zaltevanCommMisc : IDisposable
    {
        /// <summary>Key/values of each transaction, shared by every client in the process.</summary>
        private static readonly ConcurrentDictionary<long, ConcurrentDictionary<string, string>> transactions =
            new ConcurrentDictionary<long, ConcurrentDictionary<string, string>>();
        private static long lastTransactionId = 1000000000;

        private bool started;

        public event EventHandler OnCleanConnection;

        public class ObtenerGrupoValoresData
        {
            public Dictionary<string, string> dicValorClave;
        }

        public zaltevanCommMisc(string host, int port, int responseTimeout)
        {
        }

        public void Start(bool reconnect)
        {
            started = true;
        }

        public void Stop()
        {
            started = false;
        }

        public void Dispose()
        {
            Stop();
            OnCleanConnection = null;
        }

        public long AsignarValorClave(long idTransaccion, string key, string value, out string sCodigoCausa, out string sCausa)
        {
            if (!Connected(out sCodigoCausa, out sCausa)
                || !Check(idTransaccion > 0, "1", "Transaction " + idTransaccion + " not found", out sCodigoCausa, out sCausa))
                return -1;
            transactions.GetOrAdd(idTransaccion, id => new ConcurrentDictionary<string, string>())[key] = value;
            return 0;
        }

        public long ObtenerValorClave(long idTransaccion, string key, out string value, out string sCodigoCausa, out string sCausa)
        {
            value = null;
            if (!Find(idTransaccion, out var values, out sCodigoCausa, out sCausa))
                return -1;
            if (!Check(values.TryGetValue(key, out value), "2", "Key " + key + " not found", out sCodigoCausa, out sCausa))
                return -1;
            return 0;
        }

        public long ObtenerGrupoValores(long idTransaccion, string keysRoot, out ObtenerGrupoValoresData xData, out string sCodigoCausa, out string sCausa)
        {
            xData = null;
            if (!Find(idTransaccion, out var values, out sCodigoCausa, out sCausa))
                return -1;
            xData = new ObtenerGrupoValoresData
            {
                dicValorClave = values.Where(kv => kv.Key.StartsWith(keysRoot ?? "", StringComparison.Ordinal))
                                      .ToDictionary(kv => kv.Key, kv => kv.Value)
            };
            return 0;
        }

        /// <summary>
        /// Queues the document as a new transaction whose key/values are dicDataRecords, and
        /// returns its id.
        /// </summary>
        public long ForwardDocument(long idTransaccionActual, long idCampanya, long idAgente,
            Dictionary<long, long> dicSkillSet, long nHandicap, int nPrioridad,
            Dictionary<string, string> dicDataRecords, long idSujeto, string sFrom, string sTo,
            long idDocument, int nChannel, string subject,
            out long idTransaccion, out string sCodigoCausa, out string sCausa)
        {
            idTransaccion = -1;
            if (!Connected(out sCodigoCausa, out sCausa)
                || !Check(idDocument > 0, "4", "Document " + idDocument + " not found", out sCodigoCausa, out sCausa))
                return -1;
            idTransaccion = Interlocked.Increment(ref lastTransactionId);
            transactions[idTransaccion] = new ConcurrentDictionary<string, string>(dicDataRecords ?? new Dictionary<string, string>());
            return 0;
        }

        private bool Find(long idTransaccion, out ConcurrentDictionary<string, string> values, out string sCodigoCausa, out string sCausa)
        {
            values = null;
            return Connected(out sCodigoCausa, out sCausa)
                && Check(transactions.TryGetValue(idTransaccion, out values), "1", "Transaction " + idTransaccion + " not found", out sCodigoCausa, out sCausa);
        }

        private bool Connected(out string sCodigoCausa, out string sCausa)
        {
            return Check(started, "3", "Not connected", out sCodigoCausa, out sCausa);
        }

        private bool Check(bool ok, string code, string cause, out string sCodigoCausa, out string sCausa)
        {
            sCodigoCausa = ok ? "" : code;
            sCausa = ok ? "" : cause;
            return ok;
        }
    }
}

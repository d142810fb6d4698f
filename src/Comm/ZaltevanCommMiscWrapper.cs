using System;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using ZALTEVAN.Comun;


namespace Zaltevan.Evolution.EvolutionLibrary.Comm
{
    /// <summary>
    /// Wraps a single zaltevanCommMisc connection. Every call goes through xLock, the link is
    /// reopened when it is missing, and it is closed after m_delayToClose of idle time.
    /// </summary>
    public class ZaltevanCommMiscWrapper : zaltevanBase, IDisposable
    {
        string m_sIpAddress;
        Int32 m_nPort;
        Int32 m_nResponseTimeout;
        zaltevanCommMisc m_xComm;
        Timer timer;
        object xLock = new object();
        DateTime m_LastUsage = DateTime.MinValue;
        TimeSpan m_delayToClose;
        RetryPolicy m_retryPolicy;

        public ZaltevanCommMiscWrapper(string sIpAddress, Int32 nPort, Int32 nResponseTimeout)
        {
            Debug("ZaltevanCommMiscWrapper created");
            m_sIpAddress = sIpAddress;
            m_nPort = nPort;
            m_nResponseTimeout = nResponseTimeout;
            m_delayToClose = TimeSpan.FromSeconds(Configuration.EvolutionServerMiscDelayToCloseSocket);
            // The waits go 100, 200, then 500 ms; the policy returns true only for retryCount 0
            // and 1, so Start makes at most three attempts.
            m_retryPolicy = () =>
            {
                var backoff = new long[] { 100, 200, 500 };
                return (int retryCount, Exception ex, out TimeSpan retryInterval) =>
                {
                    int i = Math.Min(retryCount, backoff.Count() - 1);
                    retryInterval = TimeSpan.FromMilliseconds(backoff[i]);
                    return retryCount < 2;
                };
            };
        }

        /// <summary>
        /// Runs every 10 s on a timer thread. Errors from Stop are swallowed so the callback never
        /// fails the process.
        /// </summary>
        void OnTimer(object state)
        {
            try
            {
                lock (xLock)
                {
                    // m_LastUsage is refreshed after every call, so only a connection left unused
                    // longer than the delay gets closed.
                    if (DateTime.Now > m_LastUsage + m_delayToClose)
                    {
                        //Demasiado tiempo desde el último uso de la conexión
                        Debug($"ZaltevanCommMiscWrapper:OnTimer() stop due to inactivity > {m_delayToClose.TotalSeconds.ToString()}s");
                        Stop();
                    }
                }
            }
            catch
            {
            }
        }
        public Boolean IsConnectionStarted() {
            return true;
        }
        public void Start()
        {
            Debug($"ZaltevanCommMiscWrapper:Start()");
            // Make sure it is running
            try
            {
                lock (xLock)
                {
                    // A connection that already exists is torn down first, so two connections are
                    // never open at once.
                    if (m_xComm != null)
                    {
                        Stop();
                    }
                    m_xComm = new zaltevanCommMisc(m_sIpAddress, m_nPort, m_nResponseTimeout);
                    // When the connection reports it was cleaned up, this wrapper closes itself;
                    // the next call then reopens it.
                    m_xComm.OnCleanConnection += M_xComm_OnCleanConnection;
                    try
                    {
                        int retryCount = 0;
                        var retryInterval = TimeSpan.FromMilliseconds(100);
                        bool retry = false;
                        do
                        {
                            try
                            {
                                m_xComm.Start(false);
                                retry = false;
                            }
                            catch (Exception ex)
                            {
                                Trace($"Try failed for ZaltevanCommMisc.Start() invocation count {retryCount},  ex.type {ex.GetType().ToString()}, ex.msg: {ex.Message}");
                                Debug($"  {ex.ToString()}");

                                // The policy is called anew on every failure, so each failure
                                // builds a fresh ShouldRetry with its own backoff table.
                                retry = m_retryPolicy()(retryCount, ex, out retryInterval);
                                retryCount++;
                                if (retry)
                                {
                                    Trace($"ZaltevanCommMiscWrapper:Start() retry in {((Int32)retryInterval.TotalMilliseconds).ToString()}ms");
                                    // Sleeps while xLock is held, so other callers wait for the
                                    // whole retry sequence.
                                    System.Threading.Thread.Sleep(retryInterval);
                                }
                                else
                                {
                                    Trace($"RetryPolicy for ZaltevanCommMisc.Start() No retrys left.");
                                    throw;
                                }
                            }
                        } while (retry);

                        m_LastUsage = DateTime.Now;
                        // The first check comes after one full idle delay, then every 10 s. The
                        // timer is created only after a successful start.
                        timer = new Timer(OnTimer, null, (int)m_delayToClose.TotalMilliseconds, 10000);
                    }
                    catch (Exception exStart)
                    {
                        Trace($"ZaltevanCommMiscWrapper:Start() 1 Exception throw: {exStart.ToString()}");
                        if (m_xComm != null)
                        {
                            // A failed start stops and releases the half-open connection, so the
                            // next CheckComm starts a new one.
                            Stop();
                        }
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace($"ZaltevanCommMiscWrapper:Start() 2 Exception throw: {ex.ToString()}");
                throw;
            }
        }

        public void Stop()
        {
            lock (xLock)
            {
                if (m_xComm != null)
                {
                    try
                    {
                        m_xComm.OnCleanConnection -= M_xComm_OnCleanConnection;
                        m_xComm.Stop();
                        m_xComm.Dispose();
                    }
                    finally
                    {
                        // Reset in finally, so the wrapper is clean even when Stop or Dispose of
                        // the connection throws.
                        m_xComm = null;
                        m_LastUsage = DateTime.MinValue;
                        if (timer != null)
                        {
                            timer.Dispose();
                            timer = null;
                        }
                        Debug($"ZaltevanCommMiscWrapper:Stop()");
                    }
                }
            }
        }
        private void M_xComm_OnCleanConnection(object sender, EventArgs e)
        {
            // Do as a different task because the collection must be changed after the control has processed the event.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Stop();
            });
        }

        /// <summary>
        /// Reopens the link on demand. The lock is re-entrant, so calling it from inside the
        /// callers' lock is allowed.
        /// </summary>
        public void CheckComm()
        {
            lock (xLock)
            {
                Debug($"ZaltevanCommMiscWrapper:CheckComm()");
                if (m_xComm == null)
                {
                    Start();
                }
            }
        }


        /// <summary>
        /// Asignar en objeto comun el valor de una clave
        /// </summary>
        /// <param name="idTransaccion">identificador de la transaccion</param>
        /// <param name="key">clave a asignar</param>
        /// <param name="value">valor de la clave</param>
        /// <param name="sCodigoCausa">codigo de la causa</param>
        /// <param name="sCausa">texto de la causa</param>
        /// <returns>Resultado de la actualizacion</returns>
        public Int64 AsignarValorClave(Int64 idTransaccion, string key, string value, out String sCodigoCausa, out String sCausa)
        {
            lock (xLock)
            {
                // Any failure in Start propagates, so the call is not attempted.
                CheckComm();
                Int64 retval = m_xComm.AsignarValorClave(idTransaccion, key, value, out sCodigoCausa, out sCausa);
                m_LastUsage = DateTime.Now;
                return retval;
            }
        }

        /// <summary>
        /// Forward an existing document to an agent
        /// </summary>
        /// <param name="idTransaccionActual"> id de la transaccion asociado con previous document</param>
        /// <param name="idCampanya"> id de la campanya a la que va a ser dirigida la interaccion</param>
        /// <param name="idAgente"> id del agente al que va dirigida la interaccion</param>
        /// <param name="dicSkillSet"> SkillSet a buscar en el servidor EVITecXXExe necesario en caso de no especificar Agente o Campanya</param>
        /// <param name="nHandicap"> reglas de handicap a aplicar a la SkillSet en caso de no especificar Agente o Campanya</param>
        /// <param name="nPrioridad"> prioridad para el trabajo</param>
        /// <param name="dicDataRecords"> Diccionario con datos a almacenar en el objeto comun</param>
        /// <param name="idSujeto"> id del sujeto asociado, 0 si no existe</param>
        /// <param name="sFrom"> from mail</param>
        /// <param name="sTo"> to mail</param>
        /// <param name="idDocument"> id of the document to be forwarded</param>
        /// <param name="nChannel"> canal de la interaccion</param>
        /// <param name="subject"> subject mail</param>
        /// <param name="idTransaccion"> Output. id de la transaccion asociada</param>
        /// <param name="sCodigoCausa"> Output codigo de error si se ha producido</param>
        /// <param name="sCausa"> Output Texto de error si se ha producido</param>
        public Int64 ForwardDocument(Int64 idTransaccionActual, Int64 idCampanya, Int64 idAgente,
            Dictionary<Int64, Int64> dicSkillSet, Int64 nHandicap, Int32 nPrioridad,
            Dictionary<String, String> dicDataRecords, Int64 idSujeto, String sFrom, String sTo,
            Int64 idDocument, Int32 nChannel, String subject,
            out Int64 idTransaccion, out String sCodigoCausa, out String sCausa)
        {
            lock (xLock)
            {
                CheckComm();
                Int64 retval = m_xComm.ForwardDocument(idTransaccionActual, idCampanya, idAgente, dicSkillSet, nHandicap, nPrioridad, dicDataRecords, idSujeto, sFrom, sTo, idDocument, nChannel, subject, out idTransaccion, out sCodigoCausa, out sCausa);
                m_LastUsage = DateTime.Now;
                return retval;
            }
        }

        public Int64 ObtenerValorClave(Int64 idTransaccion, string key, out string value, out String sCodigoCausa, out String sCausa)
        {
            lock (xLock)
            {
                CheckComm();
                Int64 retval = m_xComm.ObtenerValorClave(idTransaccion, key, out value, out sCodigoCausa, out sCausa);
                m_LastUsage = DateTime.Now;
                return retval;
            }
        }

        /// <summary>
        /// Obtener un conjunto de claves cuyo nombre empieza por un determinado texto
        /// </summary>
        /// <param name="idTransaccion">identificador de la transaccion</param>
        /// <param name="keysRoot">texto con el que deben comenzar las claves</param>
        /// <param name="xData">datos de las claves obtenidas</param>
        /// <param name="sCodigoCausa">codigo de la causa</param>
        /// <param name="sCausa">texto de la causa</param>
        /// <returns>Resultado de la actualizacion</returns>
        public Int64 ObtenerGrupoValores(Int64 idTransaccion, String keysRoot, out zaltevanCommMisc.ObtenerGrupoValoresData xData, out String sCodigoCausa, out String sCausa)
        {
            lock (xLock)
            {
                CheckComm();
                Int64 retval = m_xComm.ObtenerGrupoValores(idTransaccion, keysRoot, out xData, out sCodigoCausa, out sCausa);
                m_LastUsage = DateTime.Now;
                return retval;
            }
        }

        /// <summary>
        /// Closes the connection and timer before releasing the base class resources.
        /// </summary>
        public void Dispose()
        {
            Stop();
            base.Dispose();
        }
    }
}

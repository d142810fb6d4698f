/*
 * Sends log messages to the shared zaltevanTracer and tags each one with the agent id, the
 * client's host address and the session hash. Init sets up a rotating-file tracer once, under a
 * lock, when file writing is configured. Each logging method calls Init first for as long as Init
 * has not succeeded. The Exception overloads log only the message and ignore null.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Web;
using ZALTEVAN.Comun;
using ZALTEVAN.Core.Logging;

namespace Zaltevan.Evolution.EvolutionLibrary
{
  /// <summary>
  /// Clase que permite trazar las funciones lanzadas 
  /// </summary>
  public static class Traces
  {
    private static bool _bInit = false;
    private static readonly System.Object _xLock = new System.Object();

    public static ILogger Logger
    {
      get
      {
        return zaltevanTracer.m_xZaltevanTracer;
      }
    }

    public static void Init()
    {
      lock (_xLock)
      {
        // The flag is checked again under the lock, so concurrent first calls add the file tracer
        // only once.
        if (_bInit)
          return;

        // When file writing is off, all tracers are removed and _bInit stays false. Each later log
        // call therefore runs Init again and repeats the removal.
        if (Configuration.TracesWriteToFile != 1)
        {
          zaltevanTracer.removeAllTracers();
          return;
        }
        
        try
        {
          var xTrazaFichero = new zaltevanTracerToRotateFiles(System.IO.Path.Combine(Configuration.TracesLogsPath, Configuration.TracesFileName), Configuration.TracesLogBytes, Configuration.TracesMaxLogNum);
          xTrazaFichero.m_dLevel = Configuration.TracesTraceLevel;
          xTrazaFichero.m_bufferSize = Configuration.TracesBufferSize;
          xTrazaFichero.m_bAsync = Configuration.TracesAsync;
          xTrazaFichero.m_bShowMilliseconds = Configuration.ShowLogMilliseconds;
          // Add tracer
          zaltevanTracer.addTracer(xTrazaFichero);
          
          // The flag is set only after the tracer is added. If construction throws, the error is
          // swallowed and the next log call tries again.
          _bInit = true;
        }
        catch (Exception)
        {
        }
      }
    }

    public static void Trace(string sTexto)
    {
      // This check is done without the lock; Init repeats it under the lock.
      if (!_bInit)
        Init();
      // This line reads HttpContext.Current and the session hash, so it needs an active request.
      // Outside a request HttpContext.Current is null and the line throws.
      zaltevanTracer.Trace(sTexto, $"{Gestion.Agente.IdAgente}:{HttpContext.Current.Request.UserHostAddress}", MySession.SessionIdHash);
    }

    public static void Trace(Exception ex)
    {
      if (ex == null)
        return;
      Trace(ex.Message);
    }

    public static void Debug(string sTexto)
    {
      if (!_bInit)
        Init();
      zaltevanTracer.Debug(sTexto, $"{Gestion.Agente.IdAgente}:{HttpContext.Current.Request.UserHostAddress}", MySession.SessionIdHash);
    }

    public static void Debug(Exception ex)
    {
      if (ex == null)
        return;
      Debug(ex.Message);
    }

    public static void Error(string sTexto)
    {
      if (!_bInit)
        Init();
      zaltevanTracer.Error(sTexto, $"{Gestion.Agente.IdAgente}:{HttpContext.Current.Request.UserHostAddress}", MySession.SessionIdHash);
    }

    public static void Error(Exception ex)
    {
      if (ex == null)
        return;
      Error(ex.Message);
    }

    public static void Info(string sTexto)
    {
      if (!_bInit)
        Init();
      zaltevanTracer.Info(sTexto, $"{Gestion.Agente.IdAgente}:{HttpContext.Current.Request.UserHostAddress}", MySession.SessionIdHash);
    }

    public static void Info(Exception ex)
    {
      if (ex == null)
        return;
      Info(ex.Message);
    }

    public static void Warning(string sTexto)
    {
      if (!_bInit)
        Init();
      zaltevanTracer.Warning(sTexto, $"{Gestion.Agente.IdAgente}:{HttpContext.Current.Request.UserHostAddress}", MySession.SessionIdHash);
    }

    public static void Warning(Exception ex)
    {
      if (ex == null)
        return;
      Warning(ex.Message);
    }

    #region Overrides Nothing
    [EditorBrowsable(EditorBrowsableState.Never)]
    new public static bool Equals(object objA, object objB)
    {
      return (object.Equals(objA, objB));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    new public static bool ReferenceEquals(object objA, object objB)
    {
      // == on object operands compares references.
      return (objA == objB);
    }
    #endregion
  }
}

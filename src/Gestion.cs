using System;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Text;

using Zaltevan.Evolution.EvolutionLibrary.Models;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

using ZALTEVAN.Comun.Net;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Static facade over models kept in the ASP.NET session. Its members need HttpContext.Current
    /// with a session.
    /// </summary>
    public static class Gestion
    {
        // One per request thread, so requests that run Init at the same time keep their own parameters.
        [ThreadStatic]
        private static System.Collections.Specialized.NameValueCollection _queryString;

        /// <summary>
        /// Method to be used inside Page_Load at APX page to load all gestion vars
        /// 
        /// This method load into memory: <see cref="Cliente"/> , <see cref="Campanya"/> , <see cref="Transaccion"/>
        /// </summary>
        /// <param name="queryString">parameter: IdSujeto,IdSesionAgente,IdCampanya,IdTrans,IdAgente,SentidoContacto,Transferencia</param>
        /// <param name="paginaInicio"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Init(System.Collections.Specialized.NameValueCollection queryString,string paginaInicio=null)
        {
            _queryString = queryString;

            System.Text.StringBuilder querystring = new System.Text.StringBuilder();
            foreach (string key in _queryString)
            {
                // The waAPIToken value is written as *** so the token never reaches the trace. The
                // key match ignores case.
                querystring.Append(key + "=" + (string.Equals(key, "waAPIToken", StringComparison.OrdinalIgnoreCase) ? "***" : _queryString[key]) + ", ");
            }
            Traces.Info(string.Format("Gestion.Init -> {0}paginaInicio: {1}", querystring.ToString(), paginaInicio));

            // The check comes after the trace so that an empty call is still logged. ShowError
            // then redirects to the notice page.
            if (queryString.Count == 0)
            {
                Traces.Error("Gestion.Init -> Se invocó a Gestion.Init sin parametros querystring!");
                Message.ShowError("Se invocó a Gestion.Init sin parametros querystring.");
                return;
            }


            // --------------------------------
            // obtener los parámetros recibidos
            // --------------------------------
            long lIdSujeto;
            // A missing or non-numeric parameter leaves the id at 0. The same holds for every
            // TryParse below, and that 0 then goes into the session comparison and the Load calls.
            long.TryParse(getParamValue("IdSujeto"), out lIdSujeto);

            long lIdSesionAgente;
            long.TryParse(getParamValue("IdSesionAgente"), out lIdSesionAgente);

            long lIdCampanya;
            long.TryParse(getParamValue("IdCampanya"), out lIdCampanya);

            long lIdTransaccion;
            long.TryParse(getParamValue("IdTrans"), out lIdTransaccion);

            long lIdAgente;
            long.TryParse(getParamValue("IdAgente"), out lIdAgente);

            int iSentidoContacto;
            int.TryParse(getParamValue("SentidoContacto"), out iSentidoContacto);

            int iTransferencia;
            int.TryParse(getParamValue("Transferencia"), out iTransferencia);
            // Only exactly 1 counts as a transfer. A missing or any other value gives false.
            bool bTransferencia = iTransferencia == 1 ? true : false;

            long lIdContactoIn;
            long.TryParse(getParamValue("IdContacto"), out lIdContactoIn);

            int iAgentApp;
            int.TryParse(getParamValue("AgentApp"), out iAgentApp);

            string token = getParamValue("waAPIToken");
            string urlWebAgentAPI = getParamValue("WebAgentAPI");
            string urlWebAgentAPIPrivate = getParamValue("WebAgentAPIPrivate");
            string urlWebAgentAPIPublic = getParamValue("WebAgentAPIPublic");
            string sIdCallingDevice = getParamValue("IdCallingDevice");
            string sLocalizador = getParamValue("Localizador");
            string sDnis = getParamValue("Dnis");
            string sChatPrivateUrl = getParamValue("WebChatPrivateURL");

            // ---------------------------
            // comprobar datos de entrada
            // ---------------------------
            if (getParamValue("IdCampanya") == null ||
                getParamValue("IdAgente") == null ||
                getParamValue("IdTrans") == null)
            {
                Traces.Error("Gestion.Init -> Se invocó Gestion.Init sin parametros querystring de campaña, agente o transacción.");
            }

            // ---------------------------
            // limpiar datos de sesión si han cambiado datos de gestion. ej: campaña, agente, transacción
            // ---------------------------
            if (EvoAPI.Campaign.CampaignId != lIdCampanya ||
                EvoAPI.Transaction.TransactionId != lIdTransaccion ||
                EvoAPI.Agent.AgentId != lIdAgente ||
                EvoAPI.Agent.Session.AgentSessionId != lIdSesionAgente)
            {
                MySession.Clear();
            }

            
            // ----------------------------------
            // cargar datos en variables de sesión
            // ----------------------------------
            Cliente.Load(lIdSujeto);
            Campanya.Load(lIdCampanya);
            
            // -------------------------------
            // assign external paginaInit. Argumentario: Path to argumentario webapp
            // -------------------------------
            Campanya.Argumentario.PaginaInicio = paginaInicio;
            // The callback overload of FinalGestion builds Rellamadas.aspx under this path, so
            // that overload relies on Init having run in the session.
            Campanya.Argumentario.Url = HttpContext.Current.Request.ApplicationPath;

            // ---------------------------------
            // continue with more model initializations
            // ---------------------------------
            Agente.Load(lIdAgente, lIdSesionAgente);
            AgentApp.Init(iAgentApp, urlWebAgentAPI, token, urlWebAgentAPIPrivate, urlWebAgentAPIPublic, sChatPrivateUrl);
            Transaccion.Load(lIdTransaccion, sIdCallingDevice, iSentidoContacto, bTransferencia, sLocalizador, lIdAgente, lIdContactoIn, sDnis);
            
            // Compares the API state with what the models hold after loading, and reinitialises it
            // with the same query string only when some id differs.
            if (EvoAPI.Campaign.CampaignId != Campanya.IdCampanya ||
                EvoAPI.Transaction.TransactionId != Transaccion.IdTransaccion||
                EvoAPI.Agent.AgentId != Agente.IdAgente ||
                EvoAPI.Agent.Session.AgentSessionId != Agente.Sesion.IdSesionAgente)
            {
                EvoAPI.Init(queryString, paginaInicio);
            }
        }

        /// <summary>
        /// Obtiene un parámetro del querystring, sea por GET o por POST.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string getParamValue(string name)
        {
            try
            {
                // A value in the collection passed to Init wins. Otherwise Request[name] looks the
                // name up in the request's query string, form, cookies and server variables. If
                // Init has not run on this thread, _queryString is null, the access throws, and
                // the caught error yields null.
                return _queryString[name] == null ? HttpContext.Current.Request[name] : _queryString[name];
            }
            catch (Exception e)
            {
                Traces.Error("EvolutionLibrary.Gestion-> Error geting param value for name " + name + "Exception: " + e);
            }
            return null;
        }

        /// <summary>
        /// Method for load customer data. Cliente and Customer objects.
        /// Call it from GrigConfigurations pages init when a call Init pageload.
        /// </summary>
        /// <param name="idSujeto"></param>
        /// <remarks>
        /// This method , if the param idSujeto has value and it's different to session customer: loadCustomer fron server.
        /// If not exists customer: loadDefault.
        /// If idSujeto doesn't has value: loadDefault.
        /// * loadDefault: Se crea un nuevo cliente con sus atributos vacíos
        /// </remarks>
        public static void CargaCliente(long? idSujeto = null)
        {
            // -------------------------------
            // If idSujeto has value, load customer from db (by Id)
            // -------------------------------
            if (idSujeto != null)
            {
                // Load returning true means the customer exists. The API customer is reloaded only
                // when it is absent or holds a different id.
                if (Cliente.Load((long)idSujeto) == true)
                {
                    // -------------------------------
                    // if customer is not loaded, it loads it.
                    // -------------------------------
                    if (EvoAPI.Customer == null)
                    {
                        EvoAPI.LoadCustomer((long)idSujeto);
                    }
                    // -------------------------------
                    // otherwise, it requiers that customer is current
                    // -------------------------------
                    else if (EvoAPI.Customer.CustomerId != (long)idSujeto)
                    {
                        EvoAPI.LoadCustomer((long)idSujeto);
                    }
                }
                // -------------------------------
                // if not exists, it loadsDefault
                // -------------------------------
                else
                {
                    Cliente.LoadDefaultCliente();
                    EvoAPI.Customer.LoadDefaultCustomer();
                }

            }
            // -------------------------------
            // if idSujeto doesn't has value, it invokes loadDefault;
            // -------------------------------
            else
            {
                Cliente.LoadDefaultCliente();
                EvoAPI.Customer.LoadDefaultCustomer();
            }

        }

        /// <summary>
        /// Comprueba que esten cargadas la sesión del cliente, de la campaña y de la transacción.
        /// </summary>
        public static bool IsLoaded
        {
            get
            {
                try
                {
                    // Reads MySession directly rather than the Gestion properties, whose getters
                    // create and store empty objects and so would always report loaded. Without a
                    // request or session the access throws, and this returns false.
                    return (MySession.Cliente != null &&
                            MySession.Campanya != null &&
                            MySession.Transaccion != null);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Facilita el acceso a la información del Cliente a través del API.
        /// Crea una nueva variable de sesión para evitar problemas al acceder desde el API.
        /// La clase Cliente del proyecto depende y se utiliza para inicializar la clase Cliente del API.
        /// </summary>
        public static Cliente Cliente
        {
            // This never returns null. The first read in a session stores a new empty Cliente, and
            // later reads share that instance. The Agente, Campanya and Transaccion properties
            // behave the same way.
            get
            {
                Cliente mycliente = MySession.Cliente;
                if (mycliente == null)
                {
                    mycliente = new Cliente();
                    MySession.Cliente = mycliente;
                }
                return mycliente;
            }
            set
            {
                MySession.Cliente = value;
            }
        }



        /// <summary>
        /// Facilita el acceso a la información del <see cref="Agente"/> a través del API.
        /// Crea una nueva variable de sesión para evitar problemas al acceder desde el API
        /// </summary>
        public static Agente Agente
        {
            get {
                Agente myagent = MySession.Agente;
                if (myagent == null)
                {
                    myagent = new Agente();
                    MySession.Agente = myagent;
                }
                return myagent;
            }
            set
            {
                MySession.Agente = value;
            }
        }

        /// <summary>
        /// Facilita el acceso a la información de la <see cref="Campanya"/> a través del API.
        /// Crea una nueva variable de sesión para evitar problemas al acceder desde el API
        /// </summary>
        public static Campanya Campanya
        {
            get
            {
                Campanya mycampanya = MySession.Campanya;
                if (mycampanya == null)
                {
                    mycampanya = new Campanya();
                    MySession.Campanya = mycampanya;
                }
                return mycampanya;
            }
            set
            {
                MySession.Campanya = value;
            }
        }

        /// <summary>
        /// Facilita el acceso a la información de la <see cref="Transaccion"/> a través del API.
        /// Crea una nueva variable de sesión para evitar problemas al acceder desde el API
        /// </summary>
        public static Transaccion Transaccion
        {
            get
            {
                Transaccion mytransaccion = MySession.Transaccion;
                if (mytransaccion == null)
                {
                    mytransaccion = new Transaccion();
                    MySession.Transaccion = mytransaccion;
                }
                return mytransaccion;
            }
            set
            {
                MySession.Transaccion = value;
            }
        }

        internal static Comm.ZaltevanCommMiscWrapper EvoCommMisc
        {
            get
            {
                // if session comm misc is null, new instance of evo comm misc wrapper
                if (MySession.EvoCommMisc == null)
                {
                    // The wrapper is created once per session and kept there. Every read starts
                    // the connection again if it is not started.
                    MySession.EvoCommMisc = new Comm.ZaltevanCommMiscWrapper(Configuration.EvolutionServer, Configuration.EvolutionServerMiscPort, 5000);
                }
                // if it's not started, start it.
                if (!MySession.EvoCommMisc.IsConnectionStarted())
                {
                    MySession.EvoCommMisc.Start();
                }
                return MySession.EvoCommMisc;
            }
            set
            {
                MySession.EvoCommMisc = value;
            }
        }

        /// <summary>
        /// Define un final de gestión para la transacción actual y vuelve al Dispatcher.
        /// Si se indica la óptima de próximo contacto debe existir su argumentario de rellamada.
        /// 
        /// </summary>
        /// <param name="idFinal">Identificador único del final de gestión.
        /// Los valores a indicar son recuperados de las campaña por <strong>Campanya.Argumentario.Finales</strong></param>
        /// <param name="tHoraProxContacto">Próxima hora de contacto </param>
        /// <param name="iIntervalo">Intervalo</param>
        /// <param name="iCuota">Cuota</param>
        public static void FinalGestion(int idFinal, DateTime? tHoraProxContacto = null, int? iIntervalo = null, int? iCuota = null)
        {
            // idFinal must be one of the current campaign's finals. An unknown id shows an error,
            // and nothing is closed or redirected.
            Final final = Campanya.Finales.FirstOrDefault(f => f.IdFinal == idFinal);
            if (final != null)
            {
                // ---------------------------
                // if optima, invoke FinalGestion  same method with more prameter mask 
                // ---------------------------
                if (final.ClaseFinal == 3 && tHoraProxContacto == null)
                {
                    FinalGestion(idFinal, tHoraProxContacto, iIntervalo, iCuota, false, null);
                    return;
                }

                if (AgentApp.AgentAppType == EAgentApp.EAP_WEBAGENT)
                {
                    // instantiate response
                    GenericResponse response;

                    // -----------------
                    // calcunate restful client 
                    // ----------------------
                    RestClient restClient;
                    if (String.IsNullOrEmpty(AgentApp.WebagentAPIPrivate))
                    {
                        if (AgentApp.WebAgentServiceUrl.StartsWith("/"))
                        {
                            restClient = new RestClient()
                                                .Host(HttpContext.Current.Request.Url.Host)
                                                .Scheme(HttpContext.Current.Request.Url.Scheme)
                                                .BasePath(AgentApp.WebAgentServiceUrl == null ? "" : AgentApp.WebAgentServiceUrl + "");
                        }
                        else
                        {
                            restClient = new RestClient(AgentApp.WebAgentServiceUrl);
                        }
                    }
                    else
                    {
                        restClient = new RestClient(AgentApp.WebagentAPIPrivate);
                    }

                    // ----------
                    // prepare querystring for end transaction api invocation
                    // params: token, resolutionCodeId,scheduleOn,scheduleOverTime,quotaIncrement
                    // --------------
                    QueryStringBuilder qsb = new QueryStringBuilder()
                                .addOrUpdate("token", AgentApp.WebAgentAuthToken == null ? "" : AgentApp.WebAgentAuthToken + "")
                                .addOrUpdate("resolutionCodeId", idFinal.ToString() == null ? "" : idFinal.ToString() + "")
                                .addOrUpdate("scheduleOn", tHoraProxContacto == null ? "" : ((DateTime)tHoraProxContacto).ToIAgentFormat() + "")
                                .addOrUpdate("scheduleOverTime", iIntervalo == null ? "0" : iIntervalo.ToString() + "")
                                .addOrUpdate("quotaIncrement", iCuota == null ? "0" : iCuota.ToString() + "");
                    // transactionId add only if exists
                    if (Transaccion.IdTransaccion != 0)
                    {
                        qsb.addOrUpdate("transactionId", Transaccion.IdTransaccion.ToString() + "");
                    }
                    // make a complete request to webagent api for close transaction
                    String apiResponse;
                    String method = "CloseTransaction";
                    // Both a failed request and an unparsable reply become a failed
                    // GenericResponse, so the handling below is the same for either.
                    try
                    {
                        apiResponse = restClient.MakeRequest(method, qsb, "");
                        JavaScriptSerializer js = new JavaScriptSerializer();
                        response = (GenericResponse)js.Deserialize(apiResponse, typeof(GenericResponse));
                    }
                    catch (Exception e)
                    {
                        Traces.Error(String.Format("Error al invocar a la api de WebAgent [{2}]. Error: {0} / restClient URI: {1}{2}",
                            e.Message,
                            restClient.GetUri(), method));
                        response = new GenericResponse();
                        response.result = false;
                        response.eCodigoCausa = 0;
                        response.sTextoCausa = string.Format("Error al invocar a la api de WebAgent [{0}]. {1}", method, e.Message);
                    }

                    // ShowError redirects through Response.Redirect, which ends the request, so
                    // the Abandon below is reached only when the close succeeded.
                    if (!response.result)
                    {
                        Traces.Trace("Error al finalizar la transaccion. Causa:" + response.sTextoCausa);
                        Message.ShowError("Error ending the transaction. Cause: " + response.sTextoCausa);
                    }

                    // Closing the transaction drops the agent's session, and Response.End stops
                    // further processing of the page.
                    HttpContext.Current.Session.Abandon();
                    HttpContext.Current.Response.End();
                    return;
                }

                // ---------------------------
                // if not optimal, only send thors parameters requiered
                // ---------------------------
                string url = string.Format("{0}Final.aspx?idFinal={1}", Configuration.ScriptServerSysUrl, idFinal);
                url += tHoraProxContacto != null ? "&tProxContacto=" + tHoraProxContacto.Value.ToIAgentFormat() : "";
                url += iIntervalo != null ? "&Intervalo=" + iIntervalo.Value : "";
                url += iCuota != null ? "&Cuota=" + iCuota.Value : "";
                HttpContext.Current.Response.Redirect(url);
            }
            else
            {
                Message.ShowError("The call disposition set to the transaction doesn't exists for the current campaign.");
            }
        }

        /// <summary>
        /// Define un final de gestión para la transacción actual y vuelve a IAGENT.
        /// Si se indica la óptima de próximo contacto debe existir su argumentario de rellamada.
        ///
        /// </summary>
        /// <param name="idFinal">Identificador único del final de gestión</param>
        /// <param name="tHoraProxContacto">Próxima hora de contacto en formato dd/mm/aaaa hh:mm:ss </param>
        /// <param name="iIntervalo">Intervalo en días al próximo contacto</param>
        /// <param name="iCuota">Cuota en intentos al próximo contacto</param>
        /// <param name="bMostrarIntervalo"> Mostar (true), no mostrar (false)</param>
        /// <param name="sMascara"> Máscara útil si querems enmascarar el número principal</param>
        public static void FinalGestion(int idFinal, DateTime? tHoraProxContacto, int? iIntervalo, int? iCuota, bool bMostrarIntervalo, string sMascara)

        {
            // Unlike the first overload, bMostrarIntervalo is always appended, and sMascara only
            // when it is not empty.
            string url = string.Format("{0}/Rellamadas.aspx?idFinal={1}", Campanya.Argumentario.Url, idFinal);
            url += tHoraProxContacto != null ? "&tProxContacto=" + tHoraProxContacto.Value.ToIAgentFormat() : "";
            url += iIntervalo != null ? "&Intervalo=" + iIntervalo.Value : "";
            url += iCuota != null ? "&Cuota=" + iCuota.Value : "";
            url += !string.IsNullOrEmpty(sMascara) ? "&sMascara=" + sMascara : "";
            url += "&bMostrarIntervalo=" + bMostrarIntervalo.ToIAgentFormat();

            HttpContext.Current.Response.Redirect(url);
        }

        /// <summary>
        /// Devuelve un valor que indica si los objetos proporcionados son iguales.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        /// <summary>
        /// Se trata de un método por defecto que recibe dos valores y en caso de que estos 
        /// sean iguales, devuelve un valor True en caso contratio un valor False.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ReferenceEquals(object objA, object objB)
        {
            // With both operands typed object, == compares references, as object.ReferenceEquals
            // does.
            return objA == objB;
        }
    }
}

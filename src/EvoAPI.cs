/*
 * Binds a request's parameters to the library's session state. Init reads ids and settings from
 * the query string or the request and clears stored state when the campaign, transaction, agent or
 * agent session changes. It then loads the Customer, Campaign, Agent, AgentApp and Transaction
 * models and reinitialises Gestion when its ids disagree. Model properties lazily create empty
 * models in MySession. ApplyCallDisposition closes the transaction through the WebAgent REST API
 * or by redirecting to the script server, depending on the AgentAppType that Init sets.
 * LoadCustomer keeps Customer and Gestion.Cliente on the same customer.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using Zaltevan.Evolution.EvolutionLibrary.Comm;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using Zaltevan.Evolution.EvolutionLibrary.Models;
using ZALTEVAN.Comun.Net;
using Microsoft.CSharp.RuntimeBinder;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    public static class EvoAPI
    {
        // One per request thread, so requests that run Init at the same time keep their own parameters.
        [ThreadStatic]
        private static NameValueCollection _queryString;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Init(NameValueCollection queryString, string startPage = null)
        {
            // Stored first because getParamValue reads this field for every lookup below.
            _queryString = queryString;

            var sb = new StringBuilder();
            foreach (string key in _queryString.AllKeys)
            {
                // The token key is matched case-insensitively and written as *** so the auth token
                // stays out of this trace. Every other value is logged verbatim, giving for
                // example IdAgente=5, waAPIToken=***, .
                var value = string.Equals(key, "waAPIToken", StringComparison.OrdinalIgnoreCase) ? "***" : _queryString[key];
                sb.Append(key + "=" + value + ", ");
            }

            Traces.Info(string.Format("EvoAPI.Init -> {0}paginaInicio: {1}", sb.ToString(), startPage));

            // The trace above still runs for an empty collection. Only the loading below is
            // skipped, which leaves the stored models as they were.
            if (queryString.Count == 0)
            {
                Traces.Error("EvoAPI.Init -> EvoAPI.Init was invoked without querystring parameters!");
                Message.ShowError("EvoAPI.Init was invoked without querystring parameters.");

                return;
            }

            // TryParse failures are ignored: a missing or non-numeric value leaves 0, so
            // IdSujeto=abc loads customer 0. The same applies to every numeric id below.
            long IdSujeto;
            long.TryParse(getParamValue("IdSujeto"), out IdSujeto);

            long IdSesionAgente;
            long.TryParse(getParamValue("IdSesionAgente"), out IdSesionAgente);

            long IdCampanya;
            long.TryParse(getParamValue("IdCampanya"), out IdCampanya);

            long idTransaccion;
            long.TryParse(getParamValue("IdTrans"), out idTransaccion);

            long IdAgente;
            long.TryParse(getParamValue("IdAgente"), out IdAgente);

            int TipoContacto;
            int.TryParse(getParamValue("SentidoContacto"), out TipoContacto);

            int CompletarTransferencia;
            int.TryParse(getParamValue("Transferencia"), out CompletarTransferencia);
            // Only the exact value 1 marks a transfer; 0, 2 or an unparsed value all give false.
            var tipoTransferencia = CompletarTransferencia == 1;

            long idContacto;
            long.TryParse(getParamValue("IdContacto"), out idContacto);

            int AgentAppType;
            // An absent AgentApp parameter parses to 0, which AgentApp.Init casts straight to
            // EAgentApp instead of using its EAP_IAGENT default.
            int.TryParse(getParamValue("AgentApp"), out AgentAppType);

            String waAPItoken = getParamValue("waAPIToken");
            String webAgentServiceUrl = getParamValue("WebAgentAPI");
            string webagentAPIPrivate = getParamValue("WebAgentAPIPrivate");
            string webagentAPIPublic = getParamValue("WebAgentAPIPublic");
            String idCallingDevice = getParamValue("IdCallingDevice");
            String locator = getParamValue("Localizador");
            String dnis = getParamValue("Dnis");
            String webChatPrivateUrl = getParamValue("WebChatPrivateURL");

            // Missing campaign, agent or transaction ids are only logged, and loading continues
            // with the 0 values parsed above.
            if (getParamValue("IdCampanya") == null || getParamValue("IdAgente") == null || getParamValue("IdTrans") == null)
            {
                Traces.Error("Gestion.Init -> Se invocó Gestion.Init sin parametros querystring de campaña, agente o transacción.");
            }

            // The stored models are compared with the incoming ids before any load. If any of the
            // four differs, MySession.Clear runs so state from the previous transaction is not
            // carried into the new one. Equal ids keep the existing session contents.
            if (
                !(   
                   Campaign.CampaignId == IdCampanya  
                && idTransaccion       == Transaction.TransactionId 
                && Agent.AgentId       == IdAgente      
                && Agent.Session.AgentSessionId == IdSesionAgente
                 )
            )
            {
                MySession.Clear();
            }

            Customer.Load(IdSujeto);
            Campaign.Load(IdCampanya);
            // Set after Campaign.Load so the values land on the campaign just loaded. Url becomes
            // the application's virtual path, which RedirectToCallSchedulingForm builds on.
            Campaign.Script.StartPage = startPage;
            Campaign.Script.Url = HttpContext.Current.Request.ApplicationPath;
            Agent.Load(IdAgente, IdSesionAgente);

            // The token and URLs are stored for ApplyCallDisposition, which picks its closing path
            // from AgentAppType.
            AgentApp.Init(AgentAppType, webAgentServiceUrl, waAPItoken, webagentAPIPrivate, webagentAPIPublic, webChatPrivateUrl);

            Transaction.Load(idTransaccion,
                idCallingDevice,
                TipoContacto,
                tipoTransferencia,
                locator,
                IdAgente,
                idContacto,
                dnis);

            // Compared after loading, so Gestion is reinitialised with the same query string and
            // start page only when its campaign, transaction, agent or session ids differ from the
            // newly loaded models.
            if (
                Campaign.CampaignId    != Gestion.Campanya.IdCampanya
                 || Transaction.TransactionId != Gestion.Transaccion.IdTransaccion
                 || Agent.AgentId        != Gestion.Agente.IdAgente
                 || Agent.Session.AgentSessionId   != Gestion.Agente.Sesion.IdSesionAgente
                )
            {
                Gestion.Init(queryString, startPage);
            }
        }

        /// <summary>
        /// Looks in the collection given to Init first and falls back to
        /// HttpContext.Current.Request, whose indexer also searches form fields, cookies and server
        /// variables. Any exception is logged and turned into null, the same result as an absent
        /// parameter.
        /// </summary>
        private static string getParamValue(string name)
        {
            try
            {
                if (_queryString[name] == null)
                {
                    return HttpContext.Current.Request[name];
                }
                else
                {
                    return _queryString[name];
                }
            }
            catch (Exception e)
            {
                Traces.Error(
                    "EvolutionLibrary.Gestion-> Error geting param value for name " + name + "Exception: " + e);
            }

            return null;
        }

        public static void LoadCustomer(long? customerId = null)
        {
            // A null id or a failed Customer.Load both fall back to the default customer on both
            // Customer and Gestion.Cliente.
            if (customerId != null)
            {
                // On success, Gestion.CargaCliente runs only when Gestion has no customer or a
                // different one. For example, id 42 with Gestion.Cliente.IdSujeto 42 skips it,
                // while 41 reloads it.
                if (Customer.Load(customerId.Value))
                {
                    //compruebo si el cliente está cargado
                    if (Gestion.Cliente == null)//no está cargado, cargo el cliente!!
                    {
                        Gestion.CargaCliente(customerId.Value);
                    }
                    else
                    {
                        if (Gestion.Cliente.IdSujeto != customerId.Value)//el cliente cargado en la librería es distinto del cliente cargado antes
                        {
                            Gestion.CargaCliente(customerId.Value);
                        }
                    }
                }
                else
                {
                    Customer.LoadDefaultCustomer();
                    Gestion.Cliente.LoadDefaultCliente();
                }
            }
            else
            {
                Customer.LoadDefaultCustomer();
                Gestion.Cliente.LoadDefaultCliente();
            }
        }

        /// <summary>
        /// True only when the Gestion-side customer, campaign and transaction are all present in
        /// MySession. Any exception while reading them yields false instead of propagating.
        /// </summary>
        public static bool IsLoaded
        {
            get
            {
                try
                {
                    return MySession.Cliente != null && MySession.Campanya != null &&
                           MySession.Transaccion != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Each model getter creates and stores an empty model on first read, and a null assigned
        /// through the setter is replaced on the next read, so the getter does not return null.
        /// </summary>
        public static Zaltevan.Evolution.EvolutionLibrary.Models.Customer Customer
        {
            get { return MySession.Customer ?? (MySession.Customer = new Zaltevan.Evolution.EvolutionLibrary.Models.Customer()); }
            set { MySession.Customer = value; }
        }

        public static Zaltevan.Evolution.EvolutionLibrary.Models.Agent Agent
        {
            get { return MySession.Agent ?? (MySession.Agent = new Zaltevan.Evolution.EvolutionLibrary.Models.Agent()); }
            set { MySession.Agent = value; }
        }

        public static Campaign Campaign
        {
            get { return MySession.Campaign ?? (MySession.Campaign = new Campaign()); }
            set { MySession.Campaign = value; }
        }

        public static Zaltevan.Evolution.EvolutionLibrary.Models.Transaction Transaction
        {
            get { return MySession.Transaction ?? (MySession.Transaction = new Zaltevan.Evolution.EvolutionLibrary.Models.Transaction()); }
            set { MySession.Transaction = value; }
        }

        /// <summary>
        /// Created on first use from the configured server and misc port. Start is called on any
        /// read where the connection is not started, so each read attempts to hand back a started
        /// wrapper.
        /// </summary>
        internal static Zaltevan.Evolution.EvolutionLibrary.Comm.ZaltevanCommMiscWrapper EvoCommMisc
        {
            get
            {
                if (MySession.EvoCommMisc == null)
                {
                    MySession.EvoCommMisc = new Zaltevan.Evolution.EvolutionLibrary.Comm.ZaltevanCommMiscWrapper(Configuration.EvolutionServer,
                        Configuration.EvolutionServerMiscPort, 5000);
                }

                if (!MySession.EvoCommMisc.IsConnectionStarted())
                    MySession.EvoCommMisc.Start();

                return MySession.EvoCommMisc;
            }
            set
            {
                MySession.EvoCommMisc = value;
            }
        }

        public static void ApplyCallDisposition(int callDispositionId, DateTime? scheduledDateTime = null, int? iInterval= null, int? iQuota = null)
        {
            // An id not among the current campaign's dispositions reaches the error message at the
            // bottom, and nothing is sent or redirected.
            var cd = Campaign.CallDispositions.FirstOrDefault(f => f.CallDispositionId == callDispositionId);

            if (cd != null)
            {
                if (cd.CallDispositionClass == 3 && scheduledDateTime == null) //si es tipo rellamada y no está cargada la fecha de rellamada, redirecciono a la página de rellamada.
                {
                    RedirectToCallSchedulingForm(callDispositionId, scheduledDateTime, iInterval, iQuota, false, null);
                }
                else
                {
                    switch(AgentApp.AgentAppType)
                    {
                        case EAgentApp.EAP_WEBAGENT:
                            //URL Generation
                            RestClient restClient;
                            QueryStringBuilder queryStringBuilder;
                            GenericResponse response = new GenericResponse();

                            if (string.IsNullOrEmpty(AgentApp.WebagentAPIPrivate))
                            {
                                if (AgentApp.WebAgentServiceUrl.StartsWith("/"))
                                {
                                    restClient = new RestClient()
                                        .Host(HttpContext.Current.Request.Url.Host)
                                        .Scheme(HttpContext.Current.Request.Url.Scheme)
                                        .BasePath(AgentApp.WebAgentServiceUrl ?? "");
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

                            // Omitted optional values are still sent: scheduleOn as empty, and
                            // scheduleOverTime and quotaIncrement as 0. The CloseTransaction call
                            // therefore always carries all six parameters.
                            queryStringBuilder = new QueryStringBuilder()
                                .addOrUpdate("token", AgentApp.WebAgentAuthToken ?? "")
                                .addOrUpdate("resolutionCodeId", callDispositionId.ToString() ?? "")
                                .addOrUpdate("scheduleOn", scheduledDateTime != null ? scheduledDateTime.Value.ToIAgentFormat() : "")
                                .addOrUpdate("scheduleOverTime", iInterval != null ? iInterval.Value + "" : "0")
                                .addOrUpdate("quotaIncrement",   iQuota    != null ? iQuota.Value + ""    : "0")
                                .addOrUpdate("transactionId", Transaction.TransactionId.ToString());

                            String actionName = "CloseTransaction";
                            try
                            {
                                var jsonResponse = restClient.MakeRequest(actionName, queryStringBuilder);
                                System.Web.Script.Serialization.JavaScriptSerializer json_serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                                response = json_serializer.Deserialize<GenericResponse>(jsonResponse);
                            }
                            catch (Exception error)
                            {
                                // Any failure in the request or the JSON parsing becomes a failed
                                // GenericResponse, so the single result check below reports
                                // transport and API errors alike.
                                Traces.Error(string.Format("Error invoking the WebAgent EvoAPI [{2}]. Error: {0} / restClient URI: {1}{2}", error.Message, restClient.GetUri(), actionName));
                                response = new GenericResponse
                                {
                                    result = false,
                                    eCodigoCausa = 0,
                                    sTextoCausa = string.Format("Error invoking the WebAgent EvoAPI [{0}]. {1}", actionName, error.Message)
                                };
                            }
                            // A failed close is shown to the user but does not stop the session
                            // abandon and response end that follow.
                            if (!response.result)
                            {
                                Traces.Trace("Error Ending the management. Cause:" + response.sTextoCausa);
                                Message.ShowError("Error ending the transaction. Cause: " + response.sTextoCausa);
                            }

                            /* WEBAGENT
                             * Cerramos la session de la app al completar la transacción
                             * para que no se reaprovechen sesiones -- la librería no puede trabajar con múltiples transacciones
                             * */
                            HttpContext.Current.Session.Abandon();
                            // Ends the response right after abandoning the session, so no further
                            // output for this request reaches the client on the WebAgent path.
                            HttpContext.Current.Response.End();
                            break;
                        default:
                            // ScriptServerSysUrl is joined with no separator, so it must already
                            // end in one. Optional values are appended only when supplied: id 7
                            // with interval 30 gives ...Final.aspx?idFinal=7&Intervalo=30.
                            String url = string.Format("{0}Final.aspx?idFinal={1}",
                                                                Configuration.ScriptServerSysUrl,
                                                                callDispositionId);

                            url += scheduledDateTime != null  ? "&tProxContacto=" + ((DateTime)scheduledDateTime).ToIAgentFormat()
                                                              : "";
                            url += iInterval        != null  ? "&Intervalo="      + ((int)iInterval).ToString()    : "";
                            url += iQuota           != null  ? "&Cuota="          + ((int)iQuota).ToString()       : "";

                            HttpContext.Current.Response.Redirect(url);
                            break;
                    }
                }
            }
            else
            {
                Message.ShowError("The call disposition set to the transaction doesn't exists for the current campaign.");
            }
        }

        public static void RedirectToCallSchedulingForm(int callDispositionId, DateTime? tTimeNextContact, int? iInterval, int? iQuota, bool bShowInterval, string sMask)
        {
            // Builds on Campaign.Script.Url, which Init sets to the application path.
            // bMostrarIntervalo is always appended, while the other values appear only when
            // present: id 3 with quota 2 yields
            // .../Rellamadas.aspx?idFinal=3&Cuota=2&bMostrarIntervalo=...
            String url = string.Format("{0}/Rellamadas.aspx?idFinal={1}",
                                                    Campaign.Script.Url,
                                                    callDispositionId);

            url += tTimeNextContact != null       ? "&tProxContacto=" + ((DateTime)tTimeNextContact).ToIAgentFormat() : "";
            url += iInterval        != null       ? "&Intervalo="      + ((int)iInterval).ToString()                   : "";
            url += iQuota           != null       ? "&Cuota="          + ((int)iQuota).ToString()                      : "";
            url += !string.IsNullOrEmpty(sMask)   ? "&sMascara="       + sMask                                         : "";
            url += "&bMostrarIntervalo=" + bShowInterval.ToIAgentFormat();

            HttpContext.Current.Response.Redirect(url);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }
    }
}

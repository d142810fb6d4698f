/*
 * Drives the pages of the test site through Host, for jobs that need a real request. Most theories
 * run once per face: api=es uses Gestion and api=en uses EvoAPI, as the two Init error texts show.
 * Results are read from the status, the Location header, the body, the web agent log under
 * Host.State and the database.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;

namespace EvolutionLibrary.Tests
{
    /// <summary>Jobs that need a real request: closing the contact, the error page, resources, data controls.</summary>
    public class HostTests
    {
        const string Avisos = "http://scripts.test/ScriptServer/Sys/Avisos.aspx?ErrText=";
        /// <summary>
        /// Builds a web agent query string, with a token and an API endpoint, that targets the
        /// given transaction in place of 500.
        /// </summary>
        static string WebAgent(long transaction) =>
            Web.Contact.Replace("IdTrans=500", "IdTrans=" + transaction) + "&AgentApp=1&waAPIToken=tok&WebAgentAPI=http://127.0.0.1:8191/api";

        [Theory]
        [InlineData("es")]
        [InlineData("en")]
        public void IAgentClose_RedirectsToTheFinalPage_OrTheCallbackForm(string api)
        {
            // The callback time, interval and quota reach the redirect as tProxContacto, Intervalo
            // and Cuota; the date part of the time loses its dashes.
            var host = new Host().Get("Final.aspx?" + Web.Contact + "&api=" + api + "&final=1&at=2026-12-20T10:30:00&interval=2&quota=3");
            Assert.Equal(302, host.Status);
            Assert.Equal("http://scripts.test/ScriptServer/Sys/Final.aspx?idFinal=1&tProxContacto=20261220T10:30:00&Intervalo=2&Cuota=3", host.Location);

            // With no time, interval or quota given, only idFinal is passed.
            Assert.EndsWith("/Final.aspx?idFinal=2", host.Get("Final.aspx?" + Web.Contact + "&api=" + api + "&final=2").Location);
            // A callback disposition (class 3) without a date goes to the script's callback form.
            Assert.EndsWith("/Rellamadas.aspx?idFinal=3&Intervalo=1&bMostrarIntervalo=0", host.Get("Final.aspx?" + Web.Contact + "&api=" + api + "&final=3&interval=1").Location);
        }

        [Theory]
        [InlineData("es", 600)]
        [InlineData("en", 601)]
        public void WebAgentClose_CallsCloseTransaction_AndEndsTheSession(string api, long transaction)
        {
            var host = new Host().Get("Final.aspx?" + WebAgent(transaction) + "&api=" + api + "&final=2&interval=4");
            Assert.Equal(200, host.Status);
            Assert.DoesNotContain("not closed", host.Body);
            // The web agent closes the transaction through CloseTransaction and answers 200
            // instead of redirecting. The log shows an empty scheduleOn, and quotaIncrement 0 when
            // no quota was given.
            Assert.Contains($"CloseTransaction transactionId={transaction} resolutionCodeId=2 scheduleOn= scheduleOverTime=4 quotaIncrement=0",
                File.ReadAllLines(Path.Combine(Host.State, "webagent.log")));
            // State.aspx reports IsLoaded=False after the close, so the session no longer holds
            // the contact.
            Assert.StartsWith("IsLoaded=False", host.Get("State.aspx").Body);

            // The transaction is closed now: a second close is refused and shows the error page.
            host.Get("Final.aspx?" + WebAgent(transaction) + "&api=" + api + "&final=2");
            Assert.StartsWith(Avisos, host.Location);
            Assert.Contains("already closed", HttpUtility.UrlDecode(host.Location));
        }

        [Theory]
        [InlineData("es", "Se invocó a Gestion.Init sin parametros querystring.")]
        [InlineData("en", "EvoAPI.Init was invoked without querystring parameters.")]
        public void ErrorPage_ForInitWithoutQueryString_AndAnUnknownDisposition(string api, string message)
        {
            // The form is posted with no query string, and Init reports that as an error in the
            // language of the chosen face.
            var host = new Host().Get("Final.aspx", "api=" + api);
            Assert.Equal(302, host.Status);
            Assert.Equal(Avisos + HttpUtility.UrlEncode(message), host.Location);

            // Disposition 77 is not part of the campaign, so the close ends at the error page.
            host.Get("Final.aspx?" + Web.Contact + "&api=" + api + "&final=77");
            Assert.Equal(Avisos + HttpUtility.UrlEncode("The call disposition set to the transaction doesn't exists for the current campaign."), host.Location);
        }

        [Theory]
        [InlineData("code", "The anonimous customer information can not be stored in database (CustomerId = 0).")]
        [InlineData("message", "The anonimous customer information can not be stored in database (CustomerId = 0).")]
        [InlineData("exception", "Algo falló")]
        public void ShowError_RedirectsToTheAvisosPageWithTheText(string kind, string text)
        {
            // Each kind ends in a 302 to the Avisos page, with the text URL-encoded after
            // ErrText=.
            var host = new Host().Get("Error.aspx?" + Web.Contact + "&kind=" + kind);
            Assert.Equal(302, host.Status);
            Assert.Equal(Avisos + HttpUtility.UrlEncode(text), host.Location);
        }

        [Fact]
        public void Resources_ListReadFillAndAttach()
        {
            // The page writes name=value lines. Each line is split at its first '=', so a value
            // may itself contain '='.
            var lines = new Host().Get("Resources.aspx?" + Web.Contact + "&IdContacto=5000").Body.Split('\n')
                .Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));

            Assert.Equal("sub/pie.html|carta.txt|nota.txt", lines["list"]);
            Assert.Equal("carta.txt|nota.txt", lines["top"]);
            Assert.Equal("Estimado Luis Pérez: le atiende Ana (Ventas, Campaña de ventas). Llamada de 600111222 a 900100100, contacto luis@example.com, asunto Consulta de precio, mascota Gato.", lines["string"].TrimEnd());
            // The bytes line must equal the size of the file on disk, and a missing resource gives
            // 0.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../site/res/carta.txt")).Length.ToString(), lines["bytes"]);
            Assert.Equal("0", lines["missing"]);
            Assert.Equal("Dear Luis Pérez of Madrid (Astilleros Ría), 42, Ventas", lines["customer"]);
            Assert.Equal("Luis_Ana", lines["name"]);
            Assert.Equal("2 True True False", lines["attachments"]);
        }

        [Theory]
        [InlineData("es", "Verde")]
        [InlineData("en", "Negro")]
        public void DataControls_SaveTheirValuesAndTheCustomer(string api, string color)
        {
            // Each value reaches a different store: color and hobby become tbDatosCliente keys,
            // and texto3 becomes a CLIENTES column of customer 2.
            var host = new Host().Get("Datos.aspx?" + Web.Contact.Replace("IdSujeto=1", "IdSujeto=2") + "&api=" + api + "&color=" + color + "&hobby=Vela&texto3=" + api);
            Assert.StartsWith("saved", host.Body);
            Assert.Equal(color, Web.Scalar("SELECT valor FROM tbDatosCliente WHERE idSujeto = 2 AND clave = 'Color'"));
            Assert.Equal("Vela", Web.Scalar("SELECT valor FROM tbDatosCliente WHERE idSujeto = 2 AND clave = 'Hobby'"));
            Assert.Equal(api, Web.Scalar("SELECT Texto3 FROM CLIENTES WHERE IdSujeto = 2"));
        }
    }
}

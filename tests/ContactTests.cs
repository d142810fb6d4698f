/*
 * Checks what loading a contact puts into the session, and how the contact's fields, its document
 * and forwarding behave. Web.Request alone leaves Gestion.IsLoaded false until Gestion.Init or
 * EvoAPI.Init reads the query string. Both faces read one session, so a value set through one face
 * shows through the other, as the Treated flag does when it is written to tbContactosDoc.
 */
using System.Linq;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;

namespace EvolutionLibrary.Tests
{
    public class ContactTests
    {
        [Fact]
        public void GestionInit_LoadsTheWholeContactIntoTheSession()
        {
            Web.Request(Web.Contact);
            // With only the request in place the session holds nothing yet, so IsLoaded reads
            // false.
            Assert.False(Gestion.IsLoaded);

            // The second argument is the script's start page, and it comes back as
            // Argumentario.PaginaInicio.
            Gestion.Init(System.Web.HttpContext.Current.Request.QueryString, "Inicio.aspx");

            Assert.True(Gestion.IsLoaded);
            Assert.Equal("Luis", Gestion.Cliente.Nombre);
            Assert.Equal("A", Gestion.Cliente.Atributo_Segmento);
            Assert.Equal("Ventas", Gestion.Campanya.Nombre);
            Assert.Equal(new long[] { 1, 2, 3 }, Gestion.Campanya.Finales.Select(f => f.IdFinal).OrderBy(i => i));
            Assert.Equal("Inicio.aspx", Gestion.Campanya.Argumentario.PaginaInicio);
            Assert.Equal("Ana", Gestion.Agente.Nombre);
            Assert.Equal(2, Gestion.Agente.Tipo);
            Assert.Equal(33, Gestion.Agente.Sesion.IdPuestoTrabajo);
            Assert.Equal(500, Gestion.Transaccion.IdTransaccion);
            // Without IdContacto in the query string, the transaction's initial contact 5001 is
            // loaded; the next test passes IdContacto=5000 to pick another contact.
            Assert.Equal("600111222", Gestion.Transaccion.LocalizadorActual);
            Assert.Equal(5001, Gestion.Transaccion.ContactoInicial.IdContacto);
            Assert.Equal("600111222", Gestion.Transaccion.ContactoInicial.Origen);
            // Gestion.Init hands on to EvoAPI.Init, which fills the English face too.
            Assert.Equal("Luis", EvoAPI.Customer.Name);
            Assert.Equal(7, EvoAPI.Agent.AgentId);
            Assert.Equal("ana@example.com", EvoAPI.Agent.Email);
            Assert.Equal(5001, EvoAPI.Transaction.OriginatingContact.ContactId);
            Assert.Equal(3, EvoAPI.Campaign.CallDispositions.Count);

            // An agent whose type is NULL gets type -1.
            Web.Init(Web.Contact.Replace("IdAgente=7", "IdAgente=8"));
            Assert.Equal(-1, Gestion.Agente.Tipo);
            Assert.Equal(-1, EvoAPI.Agent.Type);
        }

        [Fact]
        public void EvoAPIInit_WithIdContacto_LoadsThatContact()
        {
            // AgentApp=1 makes AgentApp.AgentAppType report EAP_WEBAGENT, and WebAgentAPI gives
            // the endpoint of that application.
            Web.Request(Web.Contact + "&IdContacto=5000&AgentApp=1&WebAgentAPI=http://127.0.0.1:1/api");

            EvoAPI.Init(System.Web.HttpContext.Current.Request.QueryString, "Start.aspx");

            Assert.True(EvoAPI.IsLoaded);
            Assert.Equal(EAgentApp.EAP_WEBAGENT, AgentApp.AgentAppType);
            Assert.Equal("Start.aspx", EvoAPI.Campaign.Script.StartPage);
            Assert.Equal("/app", EvoAPI.Campaign.Script.Url);
            Assert.Equal(5000, EvoAPI.Transaction.OriginatingContact.ContactId);
            Assert.Equal("luis@example.com", EvoAPI.Transaction.OriginatingContact.Origin);
            // The contact picked by IdContacto is also the Spanish face's initial contact.
            Assert.Equal(5000, Gestion.Transaccion.ContactoInicial.IdContacto);
        }
    }
}

namespace EvolutionLibrary.Tests
{
    public class ContactDocumentTests
    {
        [Fact]
        public void Contact_FieldsChannelTreatedAndDocument()
        {
            Web.Init(Web.Contact + "&IdContacto=5000");
            var contact = EvoAPI.Transaction.OriginatingContact;

            Assert.Equal("ventas@example.com", contact.Target);
            Assert.Equal("Email", contact.ChannelString);
            // Treated starts false here. Each set writes bTreated at once, which Web.Scalar then
            // reads back without any Save call.
            Assert.False(contact.Treated);
            contact.Treated = true;
            Assert.Equal(1, System.Convert.ToInt32(Web.Scalar("SELECT bTreated FROM tbContactosDoc WHERE idContacto = 5000")));
            Assert.True(Gestion.Transaccion.ContactoInicial.Tratado);
            Gestion.Transaccion.ContactoInicial.Tratado = false;
            Assert.Equal(0, System.Convert.ToInt32(Web.Scalar("SELECT bTreated FROM tbContactosDoc WHERE idContacto = 5000")));
            Assert.Equal("Email", Gestion.Transaccion.ContactoInicial.CanalString);

            // Clearing the flag on contacts not read yet writes it, whatever the field held.
            Web.Scalar("UPDATE tbContactosDoc SET bTreated = 1 WHERE idContacto = 5000");
            Web.Init(Web.Contact + "&IdContacto=5000");
            EvoAPI.Transaction.OriginatingContact.Treated = false;
            Assert.Equal(0, System.Convert.ToInt32(Web.Scalar("SELECT bTreated FROM tbContactosDoc WHERE idContacto = 5000")));
            Web.Scalar("UPDATE tbContactosDoc SET bTreated = 1 WHERE idContacto = 5000");
            Gestion.Transaccion.ContactoInicial.Tratado = false;
            Assert.Equal(0, System.Convert.ToInt32(Web.Scalar("SELECT bTreated FROM tbContactosDoc WHERE idContacto = 5000")));

            // This contact's document has no modified date, so ModifiedOn is null, and an unknown
            // property gives an empty string rather than null.
            var document = contact.Document;
            Assert.Equal(900, document.IdDocument);
            Assert.Equal("Consulta de precio", document.Subject);
            Assert.Equal("text/plain", document.MimeType);
            Assert.Equal(new System.DateTime(2026, 1, 2, 10, 0, 0), document.CreatedOn);
            Assert.Null(document.ModifiedOn);
            Assert.Equal("high", document.GetProperty("Priority"));
            Assert.Equal("", document.GetProperty("NoExiste"));
            // Content holds the raw bytes, UTF-8 in this case, and ContentLen equals their count.
            Assert.Equal("Hola, ¿cuánto cuesta?", System.Text.Encoding.UTF8.GetString(document.Content));
            Assert.Equal(document.Content.Length, document.ContentLen);
        }

        [Fact]
        public void ChannelText_FallsBackToTheNumber()
        {
            // Transaction 501 gives a channel name. Transaction 502 has no contact, so ContactId
            // is -1 and ChannelString falls back to that number as text.
            Web.Request(Web.Contact.Replace("IdTrans=500", "IdTrans=501"));
            EvoAPI.Init(System.Web.HttpContext.Current.Request.QueryString);
            Assert.Equal(5003, EvoAPI.Transaction.OriginatingContact.ContactId);
            Assert.Equal("Facebook_Messenger", EvoAPI.Transaction.OriginatingContact.ChannelString);

            Web.Request(Web.Contact.Replace("IdTrans=500", "IdTrans=502"));
            EvoAPI.Init(System.Web.HttpContext.Current.Request.QueryString);
            Assert.Equal(-1, EvoAPI.Transaction.OriginatingContact.ContactId);
            Assert.Equal("-1", EvoAPI.Transaction.OriginatingContact.ChannelString);
        }
    }
}

namespace EvolutionLibrary.Tests
{
    public class ForwardTests
    {
        [Fact]
        public void DocumentForward_GivesANewTransactionCarryingTheData()
        {
            Web.Init(Web.Contact + "&IdContacto=5000");

            // The values 500 and 10 match the IdTrans and IdCampanya of the loaded contact. The
            // new transaction's id comes back through the out parameter, and the data records
            // travel as a dictionary.
            var response = EvoAPI.Transaction.OriginatingContact.Document.Forward(out long idTransaccion, 500, 10,
                dicDataRecords: new System.Collections.Generic.Dictionary<string, string> { { "Motivo", "Reenvío" } });
            Assert.True(response.result);
            Assert.True(idTransaccion > 500);

            // Contact 5001 has no document: the server refuses it with a cause.
            Web.Init();
            // On refusal the out id is -1, and eCodigoCausa carries the cause code sent by the
            // server.
            var refused = Gestion.Transaccion.ContactoInicial.Document.Forward(out long none, 500, 10);
            Assert.False(refused.result);
            Assert.Equal(-1, none);
            Assert.Equal(4, refused.eCodigoCausa);
        }
    }
}

<%@ Page Language="C#" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary.Models" %>
<script runat="server">
    // A script page: loads the contact from the query string, shows it, and closes the transaction
    // with the disposition chosen (?final=N).
    void Page_Load(object sender, EventArgs e)
    {
        Gestion.Init(Request.QueryString, "Default.aspx");
        if (Request["final"] != null)
            Gestion.FinalGestion(int.Parse(Request["final"]));
    }

    string CloseUrl(Final f)
    {
        return "Default.aspx?" + Request.QueryString + "&final=" + f.IdFinal;
    }
</script>
<html>
<head><title>Script - <%= Server.HtmlEncode(Gestion.Campanya.Nombre) %></title></head>
<body>
  <h1><%= Server.HtmlEncode(Gestion.Campanya.Nombre) %></h1>
  <p><%= Server.HtmlEncode(Gestion.Campanya.Descripcion) %></p>
  <h2>Cliente</h2>
  <p><%= Server.HtmlEncode(Gestion.Cliente.Nombre + " " + Gestion.Cliente.Apellido1) %>,
     <%= Server.HtmlEncode(Gestion.Cliente.Telefono) %>, <%= Server.HtmlEncode(Gestion.Cliente.Poblacion) %></p>
  <h2>Agente</h2>
  <p><%= Server.HtmlEncode(Gestion.Agente.Nombre + " " + Gestion.Agente.Apellido1) %> (<%= Gestion.Agente.Login %>)</p>
  <h2>Transacción</h2>
  <p><%= Gestion.Transaccion.IdTransaccion %>: <%= Server.HtmlEncode(Gestion.Transaccion.Ani) %> &rarr; <%= Server.HtmlEncode(Gestion.Transaccion.Dnis) %>,
     contacto <%= Gestion.Transaccion.ContactoInicial.IdContacto %> (<%= Gestion.Transaccion.ContactoInicial.CanalString %>)</p>
  <h2>Finales</h2>
  <ul>
  <% foreach (Final f in Gestion.Campanya.Finales) { %>
    <li><a href="<%= Server.HtmlEncode(CloseUrl(f)) %>"><%= Server.HtmlEncode(f.Descripcion) %></a></li>
  <% } %>
  </ul>
</body>
</html>

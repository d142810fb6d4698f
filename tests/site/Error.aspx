<%@ Page Language="C#" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary" %>
<script runat="server">
    // Message.ShowError with a code (kind=code), a customer's refused save (kind=message) or an exception.
    void Page_Load(object sender, EventArgs e)
    {
        Gestion.Init(Request.QueryString);
        if (Request["kind"] == "code") Message.ShowError(ReturnMessageTypes.SaveClienteZeroNotAllowed);
        else if (Request["kind"] == "message") { Gestion.CargaCliente(); Message.ShowError(Gestion.Cliente.Save()); }
        else Message.ShowError(new InvalidOperationException("Algo falló"));
    }
</script>

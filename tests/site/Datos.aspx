<%@ Page Language="C#" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary" %>
<script runat="server">
    // A data control of a script page: saveKey puts its value into the customer's data.
    class DatoBox : Control, IDatoClienteComponent
    {
        public string Clave, Valor;
        public void saveKey() { Gestion.Cliente.DatosCliente[Clave] = Valor; }
    }

    void Page_Load(object sender, EventArgs e)
    {
        Gestion.Init(Request.QueryString);
        var panel = new Panel();
        panel.Controls.Add(new DatoBox { Clave = "Color", Valor = Request["color"] });
        Controls.Add(panel);
        Controls.Add(new DatoBox { Clave = "Hobby", Valor = Request["hobby"] });
        Gestion.Cliente.Texto3 = Request["texto3"];
        if (Request["api"] == "en") CustomerDataComponentHelper.SaveCustomerData(); else DatoClienteComponentHelper.GuardaDatosCliente();
        Response.Write("saved");
    }
</script>

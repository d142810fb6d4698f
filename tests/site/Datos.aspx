<%@ Page Language="C#" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary" %>
<script runat="server">
    // A data control of a script page: saveKey puts its value into the customer's data.
    class DatoBox : Control, IDatoClienteComponent
    {
        public string Clave, Valor;
        public void saveKey() { Gestion.Cliente.DatosCliente[Clave] = Valor; }
    }

    // The English face's data control: saveKey puts its value into EvoAPI.Customer's data.
    class CustomerBox : Control, ICustomerDataComponent
    {
        public string Key, Value;
        public void saveKey() { EvoAPI.Customer.CustomerData[Key] = Value; }
    }

    void Page_Load(object sender, EventArgs e)
    {
        Gestion.Init(Request.QueryString);
        var panel = new Panel();
        Controls.Add(panel);
        if (Request["api"] == "en")
        {
            panel.Controls.Add(new CustomerBox { Key = "Color", Value = Request["color"] });
            Controls.Add(new CustomerBox { Key = "Hobby", Value = Request["hobby"] });
            EvoAPI.Customer.Text3 = Request["texto3"];
            CustomerDataComponentHelper.SaveCustomerData();
        }
        else
        {
            panel.Controls.Add(new DatoBox { Clave = "Color", Valor = Request["color"] });
            Controls.Add(new DatoBox { Clave = "Hobby", Valor = Request["hobby"] });
            Gestion.Cliente.Texto3 = Request["texto3"];
            DatoClienteComponentHelper.GuardaDatosCliente();
        }
        Response.Write("saved");
    }
</script>

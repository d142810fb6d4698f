<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Net.Mail" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods" %>
<script runat="server">
    // Prints the template and resource jobs, one line each.
    void Page_Load(object sender, EventArgs e)
    {
        Gestion.Init(Request.QueryString);
        Response.ContentType = "text/plain";
        Response.Write("list=" + string.Join("|", ResourcesXX.GetResourcesList("~/res", "txt, html", SearchOption.AllDirectories)) + "\n");
        Response.Write("top=" + string.Join("|", ResourcesXX.GetResourcesList("~/res", "txt")) + "\n");
        Response.Write("string=" + ResourcesXX.GetResourceString("~/res", "carta.txt") + "\n");
        Response.Write("bytes=" + ResourcesXX.GetResource("~/res", "carta.txt").Length + "\n");
        Response.Write("missing=" + ResourcesXX.GetResource("~/res", "nada.txt").Length + "\n");
        Response.Write("customer=" + ResourcesXX.ReplaceTags("Dear #CUSTOMER_NAME# #CUSTOMER_SECONDNAME# of #CUSTOMER_CITY# (#CLIENTE_COMPANY#), #CUSTOMER_NUM1#, #CAMPAIGN_NAME#") + "\n");
        Response.Write("name=" + ResourcesXX.ReplaceResourceNameTags("#CLIENTE_NOMBRE#_#AGENTE_NOMBRE#.pdf") + "\n");
        var mail = new MailMessage();
        mail.Attachments.Add("~/res/carta.txt");
        mail.Attachments.Add("~/res/nada.txt");
        mail.Attachments.Add("~/res/sub/pie.html", "firma.html");
        Response.Write("attachments=" + mail.Attachments.Count + " " + mail.Attachments.Contains("carta.txt") + " " + mail.Attachments.Contains("firma.html") + " " + mail.Attachments.Contains("CARTA.TXT") + "\n");
    }
</script>

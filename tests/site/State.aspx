<%@ Page Language="C#" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        Response.Write("IsLoaded=" + Gestion.IsLoaded);
    }
</script>

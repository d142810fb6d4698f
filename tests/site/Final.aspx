<%@ Page Language="C#" %>
<%@ Import Namespace="Zaltevan.Evolution.EvolutionLibrary" %>
<script runat="server">
    // Starts the contact (api=en: EvoAPI) and closes it with the disposition "final".
    void Page_Load(object sender, EventArgs e)
    {
        bool en = Request["api"] == "en";
        if (en) EvoAPI.Init(Request.QueryString); else Gestion.Init(Request.QueryString);
        int id = int.Parse(Request["final"]);
        DateTime? at = Request["at"] == null ? (DateTime?)null : DateTime.Parse(Request["at"], System.Globalization.CultureInfo.InvariantCulture);
        int? interval = Request["interval"] == null ? (int?)null : int.Parse(Request["interval"]);
        int? quota = Request["quota"] == null ? (int?)null : int.Parse(Request["quota"]);
        if (en) EvoAPI.ApplyCallDisposition(id, at, interval, quota); else Gestion.FinalGestion(id, at, interval, quota);
        Response.Write("not closed");
    }
</script>

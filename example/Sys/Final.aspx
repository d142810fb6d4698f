<%@ Page Language="C#" %>
<%-- Stands in for the script server's Final page, where a closed transaction goes. --%>
<p>Transacción cerrada con el final <%= Server.HtmlEncode(Request["idFinal"]) %> <%= Server.HtmlEncode(Request["tProxContacto"]) %></p>

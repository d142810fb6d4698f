<%@ Page Language="C#" %>
<%-- Stands in for the script server's Avisos page, which shows the library's errors. --%>
<p>Aviso: <%= Server.HtmlEncode(Request["ErrText"]) %></p>

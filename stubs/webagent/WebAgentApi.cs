// Stand-in for the WebAgent API of the agent's desktop server (which commands other machines and is
// not rebuilt). It answers GET <base>/CloseTransaction?token=&resolutionCodeId=&scheduleOn=
// &scheduleOverTime=&quotaIncrement=&transactionId= with the JSON of a GenericResponse: result true
// when it closes that transaction, false with a cause when the token or the transaction is missing
// or the transaction is already closed. Each close is appended to the log file.
// Usage: mono WebAgentApi.exe <prefix, e.g. http://127.0.0.1:8091/api/> <log file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

static class WebAgentApi
{
    static void Main(string[] args)
    {
        var closed = new HashSet<string>();
        var listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            var query = context.Request.QueryString;
            string token = query["token"], transactionId = query["transactionId"];
            string json;
            if (!context.Request.Url.AbsolutePath.EndsWith("/CloseTransaction"))
                json = Response(false, 404, "Unknown action");
            else if (string.IsNullOrEmpty(token))
                json = Response(false, 1, "Missing token");
            else if (string.IsNullOrEmpty(transactionId))
                json = Response(false, 2, "Missing transaction");
            else if (!closed.Add(transactionId))
                json = Response(false, 3, "Transaction " + transactionId + " already closed");
            else
            {
                File.AppendAllText(args[1], string.Format("CloseTransaction transactionId={0} resolutionCodeId={1} scheduleOn={2} scheduleOverTime={3} quotaIncrement={4}{5}",
                    transactionId, query["resolutionCodeId"], query["scheduleOn"], query["scheduleOverTime"], query["quotaIncrement"], Environment.NewLine));
                json = Response(true, 0, "");
            }
            byte[] body = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    static string Response(bool result, int code, string cause)
    {
        return "{\"result\":" + (result ? "true" : "false") + ",\"eCodigoCausa\":" + code + ",\"sTextoCausa\":\"" + cause.Replace("\"", "'") + "\"}";
    }
}

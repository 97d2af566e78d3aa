// Stand-in for the Odoo licence server that the subscription check (Odoo.OdooConnector) asks. It
// answers XML-RPC on /xmlrpc/2/common and /xmlrpc/2/object and ALWAYS refuses: authenticate answers
// false (sign-in refused) and every execute_kw answers an access fault. No subscription is ever valid.
// Run: mono OdooStandIn.exe [prefix, default http://localhost:8069/]; then start the program with
// NORMEZO_ODOO_URL=http://localhost:8069 so that the connector asks this server.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

static class OdooStandIn
{
    static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://localhost:8069/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Odoo stand-in (refuses every sign-in) on " + prefix);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            string method = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(ctx.Request.InputStream);
                method = doc.SelectSingleNode("/methodCall/methodName")?.InnerText ?? "";
            }
            catch (XmlException) { }

            string answer = method == "authenticate"
                ? "<params><param><value><boolean>0</boolean></value></param></params>"
                : "<fault><value><struct>"
                  + "<member><name>faultCode</name><value><int>3</int></value></member>"
                  + "<member><name>faultString</name><value><string>Access denied</string></value></member>"
                  + "</struct></value></fault>";
            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><methodResponse>" + answer + "</methodResponse>");
            ctx.Response.ContentType = "text/xml";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
            Console.WriteLine(DateTime.Now + ": " + ctx.Request.Url.AbsolutePath + " " + method + " -> refused");
        }
    }
}

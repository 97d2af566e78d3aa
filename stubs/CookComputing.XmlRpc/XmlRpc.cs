// Stand-in for the XML-RPC client library CookComputing.XmlRpc, which no package registry serves here.
// Written from the callers (005_NormeZo/src/Odoo): the URL and method attributes, IXmlRpcProxy, and
// XmlRpcProxyGen.Create<T>() that makes a proxy for such an interface. A call on the proxy posts an
// XML-RPC methodCall over HTTP(S) and turns the methodResponse into .NET values (a fault throws).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class XmlRpcUrlAttribute : Attribute
    {
        public XmlRpcUrlAttribute(string uri) { Uri = uri; }
        public string Uri { get; }
    }

    /// <summary>
    /// This stub has only the constructor taking a method name; the library's attribute also has a
    /// parameterless constructor and further settings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute(string method) { Method = method; }
        public string Method { get; }
    }

    /// <summary>What every proxy offers besides the interface's methods.</summary>
    public interface IXmlRpcProxy
    {
        /// <summary>
        /// Only Url and Timeout exist here, while the library's IXmlRpcProxy also carries HTTP
        /// settings such as credentials, headers and the user agent.
        /// </summary>
        string Url { get; set; }
        int Timeout { get; set; }
    }

    [Serializable]
    public class XmlRpcFaultException : Exception
    {
        protected XmlRpcFaultException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            FaultCode = info.GetInt32("FaultCode");
            FaultString = info.GetString("FaultString");
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("FaultCode", FaultCode);
            info.AddValue("FaultString", FaultString);
        }

        public XmlRpcFaultException(int faultCode, string faultString) : base(faultString)
        {
            FaultCode = faultCode;
            FaultString = faultString;
        }
        public int FaultCode { get; }
        public string FaultString { get; }
    }

    public static class XmlRpcProxyGen
    {
        /// <summary>
        /// The stub builds the proxy as a remoting RealProxy, whereas the library emits a class
        /// deriving from XmlRpcClientProtocol, so a cast of the proxy to that class fails here.
        /// </summary>
        public static T Create<T>() => (T)new Proxy(typeof(T)).GetTransparentProxy();

        private class Proxy : RealProxy
        {
            private string _url;
            private int _timeout = 100000;

            public Proxy(Type t) : base(t)
            {
                var a = (XmlRpcUrlAttribute)Attribute.GetCustomAttribute(t, typeof(XmlRpcUrlAttribute));
                _url = a?.Uri;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var m = (MethodInfo)call.MethodBase;
                try
                {
                    switch (m.Name)
                    {
                        case "get_Url": return new ReturnMessage(_url, null, 0, call.LogicalCallContext, call);
                        case "set_Url": _url = (string)call.Args[0]; return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                        case "get_Timeout": return new ReturnMessage(_timeout, null, 0, call.LogicalCallContext, call);
                        case "set_Timeout": _timeout = (int)call.Args[0]; return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                    }
                    var ma = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(m, typeof(XmlRpcMethodAttribute));
                    object ret = XmlRpcClient.Call(_url, ma?.Method ?? m.Name, call.Args, _timeout);
                    return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }
    }

    /// <summary>methodCall / methodResponse over HTTP POST.</summary>
    internal static class XmlRpcClient
    {
        public static object Call(string url, string method, object[] args, int timeout)
        {
            var sb = new StringBuilder("<?xml version=\"1.0\"?><methodCall><methodName>");
            sb.Append(SecurityElementEscape(method)).Append("</methodName><params>");
            foreach (object a in args)
            {
                sb.Append("<param>");
                WriteValue(sb, a);
                sb.Append("</param>");
            }
            sb.Append("</params></methodCall>");

            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "text/xml";
            req.Timeout = timeout;
            byte[] body = Encoding.UTF8.GetBytes(sb.ToString());
            req.ContentLength = body.Length;
            using (Stream s = req.GetRequestStream())
                s.Write(body, 0, body.Length);

            var doc = new XmlDocument();
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (Stream s = resp.GetResponseStream())
                doc.Load(s);

            XmlNode fault = doc.SelectSingleNode("/methodResponse/fault/value");
            if (fault != null)
            {
                var f = ReadValue(fault) as IDictionary;
                int code = f != null && f["faultCode"] is int c ? c : 0;
                throw new XmlRpcFaultException(code, f?["faultString"] as string ?? "fault");
            }
            XmlNode v = doc.SelectSingleNode("/methodResponse/params/param/value");
            if (v == null)
                throw new XmlRpcFaultException(0, "invalid methodResponse");
            return ReadValue(v);
        }

        private static string SecurityElementEscape(string s) => System.Security.SecurityElement.Escape(s);

        private static void WriteValue(StringBuilder sb, object o)
        {
            sb.Append("<value>");
            switch (o)
            {
                case null: sb.Append("<nil/>"); break;
                case string s: sb.Append("<string>").Append(SecurityElementEscape(s)).Append("</string>"); break;
                case bool b: sb.Append("<boolean>").Append(b ? "1" : "0").Append("</boolean>"); break;
                case int i: sb.Append("<int>").Append(i.ToString(CultureInfo.InvariantCulture)).Append("</int>"); break;
                case double d: sb.Append("<double>").Append(d.ToString("R", CultureInfo.InvariantCulture)).Append("</double>"); break;
                case DateTime t: sb.Append("<dateTime.iso8601>").Append(t.ToString("yyyyMMdd'T'HH:mm:ss", CultureInfo.InvariantCulture)).Append("</dateTime.iso8601>"); break;
                case byte[] bytes: sb.Append("<base64>").Append(Convert.ToBase64String(bytes)).Append("</base64>"); break;
                case IDictionary dict:
                    sb.Append("<struct>");
                    foreach (DictionaryEntry e in dict)
                    {
                        sb.Append("<member><name>").Append(SecurityElementEscape(e.Key.ToString())).Append("</name>");
                        WriteValue(sb, e.Value);
                        sb.Append("</member>");
                    }
                    sb.Append("</struct>");
                    break;
                case IEnumerable list:
                    sb.Append("<array><data>");
                    foreach (object x in list)
                        WriteValue(sb, x);
                    sb.Append("</data></array>");
                    break;
                default:
                    // Any other object goes as a struct of its public fields and properties.
                    sb.Append("<struct>");
                    foreach (FieldInfo f in o.GetType().GetFields())
                    {
                        sb.Append("<member><name>").Append(f.Name).Append("</name>");
                        WriteValue(sb, f.GetValue(o));
                        sb.Append("</member>");
                    }
                    foreach (PropertyInfo p in o.GetType().GetProperties())
                    {
                        if (p.GetIndexParameters().Length > 0) continue;
                        sb.Append("<member><name>").Append(p.Name).Append("</name>");
                        WriteValue(sb, p.GetValue(o));
                        sb.Append("</member>");
                    }
                    sb.Append("</struct>");
                    break;
            }
            sb.Append("</value>");
        }

        private static object ReadValue(XmlNode value)
        {
            XmlElement e = null;
            foreach (XmlNode n in value.ChildNodes)
                if (n is XmlElement x) { e = x; break; }
            if (e == null)
                return value.InnerText; // no type element means string
            string t = e.InnerText;
            switch (e.Name)
            {
                case "i4":
                case "int": return int.Parse(t.Trim(), CultureInfo.InvariantCulture);
                case "boolean": return t.Trim() == "1";
                case "double": return double.Parse(t.Trim(), CultureInfo.InvariantCulture);
                case "string": return t;
                case "nil": return null;
                case "base64": return Convert.FromBase64String(t.Trim());
                case "dateTime.iso8601":
                    return DateTime.ParseExact(t.Trim(), new[] { "yyyyMMdd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
                case "struct":
                    var st = new XmlRpcStruct();
                    foreach (XmlNode m in e.SelectNodes("member"))
                        st[m.SelectSingleNode("name").InnerText] = ReadValue(m.SelectSingleNode("value"));
                    return st;
                case "array":
                    var list = new List<object>();
                    foreach (XmlNode v in e.SelectNodes("data/value"))
                        list.Add(ReadValue(v));
                    return list.ToArray();
                default:
                    throw new XmlRpcFaultException(0, "unknown XML-RPC type " + e.Name);
            }
        }
    }

    /// <summary>An XML-RPC struct: member names to values.</summary>
    public class XmlRpcStruct : Hashtable
    {
    }
}

/*
 * XML-RPC proxy contract for the server's common endpoint. The URL attribute fixes where generated
 * proxies send calls.
 */
namespace Odoo
{
    using CookComputing.XmlRpc;
    
    
    [CookComputing.XmlRpc.XmlRpcUrlAttribute("https://erp-instance.example/xmlrpc/2/common")]
    public interface COMMONRPC : CookComputing.XmlRpc.IXmlRpcProxy
    {
        /// <summary>
        /// Sends db, username, password and arr as positional XML-RPC parameters. The result comes
        /// back untyped as object.
        /// </summary>
        [CookComputing.XmlRpc.XmlRpcMethodAttribute("authenticate")]
        object authenticate(string db, string username, string password, string[] arr);
    }
}

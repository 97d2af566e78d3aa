/*
 * XML-RPC proxy contract for the object endpoint. Both overloads send the same remote method name.
 */
namespace Odoo
{
    using CookComputing.XmlRpc;
    
    
    [CookComputing.XmlRpc.XmlRpcUrlAttribute("https://erp-instance.example/xmlrpc/2/object")]
    public interface OBJECTRPC : CookComputing.XmlRpc.IXmlRpcProxy
    {
        /// <summary>
        /// Sends seven parameters, with x passed after param.
        /// </summary>
        [CookComputing.XmlRpc.XmlRpcMethodAttribute("execute_kw")]
        object execute_kw(string db, int userId, string password, string modelName, string methodName, object[] param, object x);
        
        /// <summary>
        /// Omits x, so the server receives only six parameters.
        /// </summary>
        [CookComputing.XmlRpc.XmlRpcMethodAttribute("execute_kw")]
        object execute_kw(string db, int userId, string password, string modelName, string methodName, object[] param);
    }
}

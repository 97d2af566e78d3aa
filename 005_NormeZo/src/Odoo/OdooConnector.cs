using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using CookComputing.XmlRpc;

namespace Odoo
{
    /// <summary>
    /// Result of a subscription check on the licence server.
    /// </summary>
    public class SubscriptionInfo
    {
        public bool IsSubscriptionValid { get; set; }
        public DateTime SubscriptionEndDate { get; set; }
    }

    /// <summary>
    /// Asks the Odoo licence server whether the user holds a running service subscription: signs in
    /// with authenticate on the common endpoint, then reads the user's subscription of the given type
    /// with execute_kw on the object endpoint. Any failure counts as no subscription.
    /// </summary>
    public class OdooConnector
    {
        /// <summary>
        /// The subscription product a program checks for.
        /// </summary>
        public enum SubscriptionType
        {
            None,
            EvdeTiaPro
        }

        /// <summary>
        /// Server base address (e.g. "http://localhost:8069"); empty uses the addresses of the
        /// interfaces. Taken from the environment variable NORMEZO_ODOO_URL.
        /// </summary>
        public static string ServerUrl = Environment.GetEnvironmentVariable("NORMEZO_ODOO_URL") ?? "";

        /// <summary>
        /// Name of the Odoo database; from NORMEZO_ODOO_DB.
        /// </summary>
        public static string Database = Environment.GetEnvironmentVariable("NORMEZO_ODOO_DB") ?? "";

        private readonly string m_user;
        private readonly string m_password;

        public OdooConnector(string user, string password)
        {
            m_user = user;
            m_password = password;
        }

        public SubscriptionInfo checkSubscription(SubscriptionType type)
        {
            SubscriptionInfo info = new SubscriptionInfo { IsSubscriptionValid = false, SubscriptionEndDate = DateTime.MinValue };
            if (type == SubscriptionType.None)
                return info;
            try
            {
                COMMONRPC common = XmlRpcProxyGen.Create<COMMONRPC>();
                OBJECTRPC obj = XmlRpcProxyGen.Create<OBJECTRPC>();
                if (ServerUrl.Length > 0)
                {
                    common.Url = ServerUrl.TrimEnd('/') + "/xmlrpc/2/common";
                    obj.Url = ServerUrl.TrimEnd('/') + "/xmlrpc/2/object";
                }

                // authenticate answers the user ID, or false when the sign-in is refused
                object uid = common.authenticate(Database, m_user, m_password, new string[0]);
                if (!(uid is int))
                {
                    Trace.WriteLine($"{DateTime.Now}: OdooConnector.checkSubscription : sign-in refused");
                    return info;
                }

                object[] domain = new object[] {
                    new object[] { "code", "=", type.ToString() },
                    new object[] { "stage_category", "=", "progress" } };
                XmlRpcStruct options = new XmlRpcStruct();
                options["fields"] = new string[] { "date" };
                options["limit"] = 1;
                object result = obj.execute_kw(Database, (int)uid, m_password, "sale.subscription", "search_read", new object[] { domain }, options);

                if (result is object[] records && records.Length > 0 && records[0] is IDictionary record
                    && record["date"] is string date
                    && DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end))
                {
                    info.IsSubscriptionValid = true;
                    info.SubscriptionEndDate = end;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine($"{DateTime.Now}: OdooConnector.checkSubscription : {e.Message}");
            }
            return info;
        }
    }
}

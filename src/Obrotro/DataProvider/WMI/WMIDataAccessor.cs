/*
 * Builds a WQL select for one WMI class and runs it against a namespace on a named machine. The
 * constructor stores the machine, namespace, class and an optional filter. QueryString picks the
 * plain or filtered form, and OpenQuery connects and returns the matching objects. Each OpenQuery
 * call opens a new connection.
 */
using System;
using System.Management;


namespace Obrotro.DataProvider.WMI
{
    public class WMIDataAccessor
    {
        public const string SELECT_FROM_FORMAT       = "select * from {0}";
        public const string SELECT_FROM_WHERE_FORMAT = "select * from {0} where {1}";

        private string _MachineName;
        private string _Namespace;
        private string _ClassName;
        private string _Where;

        public WMIDataAccessor(string machineName, string namespaceName, string className, string where = null) //optional where clause
        {
            _MachineName = machineName;
            _Namespace = namespaceName;
            _ClassName = className;
            _Where = where;
        }

        private string FormatQueryString()
        {
            return string.Format(SELECT_FROM_FORMAT, _ClassName);
        }

        private string FormatQueryString(string @where)
        {
            return string.Format(SELECT_FROM_WHERE_FORMAT, _ClassName, @where);
        }

        public string QueryString
        {
            get
            {
                // For class Obrotro_Sessions and filter "SessionID = 1" this gives "select * from
                // Obrotro_Sessions where SessionID = 1"; only null, not an empty string, selects
                // the unfiltered form.
                if (_Where != null)
                    return FormatQueryString(_Where);

                return FormatQueryString();
            }
        }

        public ManagementObjectCollection OpenQuery()
        {
            // For machine "PC1" and namespace "root\obrotro\hdx" the path is
            // \\PC1\root\obrotro\hdx.
            var path = String.Format(@"\\{0}\{1}", _MachineName, _Namespace);
            var sco = new ManagementScope(path);
            var conn = new ConnectionOptions();
            // Packet privacy encrypts the traffic, and impersonation makes the provider act with
            // the caller's identity.
            conn.Authentication = AuthenticationLevel.PacketPrivacy;
            conn.Impersonation = ImpersonationLevel.Impersonate;
            conn.EnablePrivileges = true;
            sco.Options = conn;
            sco.Connect();

            var oquery = new ObjectQuery(QueryString);

            using (var mos = new ManagementObjectSearcher(sco, oquery))
            {
                return mos.Get();
            }
        }
    }
}

using System;
using System.DirectoryServices;

namespace NorlalorUtils.Utils
{
    /// <summary>
    /// A logon to a directory: ActiveDirectory is the domain's root entry, bound with the user
    /// exactly as typed.
    /// </summary>
    public class ADProvider
    {
        public enum Protocol
        {
            LDAP
        }

        public Protocol protocol;
        public string server;
        public string domain;
        public string user;
        public string password;

        private DirectoryEntry entry;

        public ADProvider()
        {
        }

        public ADProvider(Protocol protocol, string server, string domain, string user, string password)
        {
            this.protocol = protocol;
            this.server = server;
            this.domain = domain;
            this.user = user;
            this.password = password;
        }

        /// <summary>
        /// The root entry of the domain, for example LDAP://server/DC=example,DC=test for the
        /// domain example.test. An entry its caller closed does not bind again under Mono, so one
        /// that no longer reads the directory is replaced by a new one.
        /// </summary>
        public DirectoryEntry ActiveDirectory
        {
            get
            {
                if (entry != null)
                {
                    try
                    {
                        entry.RefreshCache();
                    }
                    catch
                    {
                        entry = null;
                    }
                }
                if (entry == null)
                    entry = new DirectoryEntry(protocol + "://" + server + "/DC=" + domain.Replace(".", ",DC="),
                                               user, password, AuthenticationTypes.None);
                return entry;
            }
        }

        /// <summary>
        /// True when the logon binds.
        /// </summary>
        public bool isValid
        {
            get
            {
                try
                {
                    ActiveDirectory.RefreshCache();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            if (entry != null)
                entry.Close();
            entry = null;
        }
    }
}

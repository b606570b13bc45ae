/*
 * Holds per-user string settings for the directory logon and the appliance address, each with a
 * default used until a value is saved.
 */
namespace WizardADImport.Properties
{
    /// <summary>
    /// The logon fields the wizard keeps between runs; passwords are never kept. The defaults
    /// name the sample directory and appliance of the stand-ins on this machine.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance so its values can be read and set from
        /// more than one thread.
        /// </summary>
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// User scope lets a new value be set at run time and kept for that user once Save is
        /// called.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1:3890")]
        public string adServer
        {
            // The indexer key must match the property name; a different key throws because no such
            // setting is defined.
            get { return (string)this["adServer"]; }
            set { this["adServer"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("example.test")]
        public string adDomain
        {
            get { return (string)this["adDomain"]; }
            set { this["adDomain"] = value; }
        }

        /// <summary>
        /// The default user is a full distinguished name, not a short account name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("cn=admin,dc=example,dc=test")]
        public string adUser
        {
            get { return (string)this["adUser"]; }
            set { this["adUser"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string saServer
        {
            get { return (string)this["saServer"]; }
            set { this["saServer"] = value; }
        }

        /// <summary>
        /// The port is kept as text, so a caller must convert it before use.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4500")]
        public string saPort
        {
            get { return (string)this["saPort"]; }
            set { this["saPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("admin")]
        public string saUser
        {
            get { return (string)this["saUser"]; }
            set { this["saUser"] = value; }
        }
    }
}

using System.Configuration;

namespace Belrezo.Licensing.Properties
{
    /// <summary>
    /// The library's settings: the licence server's addresses, which a host's .config can set, and
    /// the proxy that the licence dialog saves for the user.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Gets the shared settings instance.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Gets the address that licences are requested from.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(Consts.Manager.ActivateUrl)]
        public string ActivateUrl
        {
            get { return (string)this["ActivateUrl"]; }
        }

        /// <summary>
        /// Gets the address that licences are deactivated at.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(Consts.Manager.DeactivateUrl)]
        public string DeactivateUrl
        {
            get { return (string)this["DeactivateUrl"]; }
        }

        /// <summary>
        /// Gets or sets whether requests go through a proxy.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseProxy
        {
            get { return (bool)this["UseProxy"]; }
            set { this["UseProxy"] = value; }
        }

        /// <summary>
        /// Gets or sets the proxy server.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyServer
        {
            get { return (string)this["ProxyServer"]; }
            set { this["ProxyServer"] = value; }
        }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("80")]
        public int ProxyPort
        {
            get { return (int)this["ProxyPort"]; }
            set { this["ProxyPort"] = value; }
        }

        /// <summary>
        /// Gets or sets the proxy user name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyUsername
        {
            get { return (string)this["ProxyUsername"]; }
            set { this["ProxyUsername"] = value; }
        }

        /// <summary>
        /// Gets or sets the proxy password.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyPassword
        {
            get { return (string)this["ProxyPassword"]; }
            set { this["ProxyPassword"] = value; }
        }
    }
}

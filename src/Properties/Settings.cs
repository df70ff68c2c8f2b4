/*
 * Holds the user's settings through ApplicationSettingsBase: five strings that start empty and one
 * flag, oneTest, that starts True. Each value is read and written through the base class's
 * indexer, and changes stay in memory until Save is called on the instance.
 */
namespace RaltaNix.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Wrapped by Synchronized so that the one shared instance can be read and set from several
        /// threads; Default returns this same object every time.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UploadedFilesEncrypt
        {
            // The key in each accessor must match the property's name exactly, because the base
            // class looks the setting up by that name; CheckedFilesDecryped keeps its spelling in
            // both places.
            get { return ((string)(this["UploadedFilesEncrypt"])); }
            set { this["UploadedFilesEncrypt"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CheckedFilesEncrypted
        {
            get { return ((string)(this["CheckedFilesEncrypted"])); }
            set { this["CheckedFilesEncrypted"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CheckedUsers
        {
            get { return ((string)(this["CheckedUsers"])); }
            set { this["CheckedUsers"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UploadedFilesDecrypt
        {
            get { return ((string)(this["UploadedFilesDecrypt"])); }
            set { this["UploadedFilesDecrypt"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CheckedFilesDecryped
        {
            get { return ((string)(this["CheckedFilesDecryped"])); }
            set { this["CheckedFilesDecryped"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool oneTest
        {
            get { return ((bool)(this["oneTest"])); }
            set { this["oneTest"] = value; }
        }
    }
}

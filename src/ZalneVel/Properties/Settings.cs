using System.Configuration;

namespace ZalneVel.Properties
{
    /// <summary>The add-in's user settings.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes the single shared instance safe to use from several threads.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string KY_LastSelPath
        {
            get { return (string)this["KY_LastSelPath"]; }
            set { this["KY_LastSelPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public int KY_iDecimals
        {
            // There is no setter, so the value is whatever is stored, else 3.
            get { return (int)this["KY_iDecimals"]; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool GC_ShowGCD
        {
            // There is no setter; the value is whatever is stored, else true.
            get { return (bool)this["GC_ShowGCD"]; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Z_UserName
        {
            get { return (string)this["Z_UserName"]; }
            set { this["Z_UserName"] = value; }
        }
    }
}

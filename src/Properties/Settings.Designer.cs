namespace riseandshine.Properties {
    /// <summary>
    /// The user's saved settings: read at start, written on exit.
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get { return defaultInstance; }
        }

        // year 1 means never set
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("01/01/0001 00:00:00")]
        public System.DateTime wakeupTime {
            get { return ((System.DateTime)(this["wakeupTime"])); }
            set { this["wakeupTime"] = value; }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("9")]
        public int snoozeTime {
            get { return ((int)(this["snoozeTime"])); }
            set { this["snoozeTime"] = value; }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("HH:mm:ss")]
        public string timeMode {
            get { return ((string)(this["timeMode"])); }
            set { this["timeMode"] = value; }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("24")]
        public string currclockmode {
            get { return ((string)(this["currclockmode"])); }
            set { this["currclockmode"] = value; }
        }

        // comma-separated paths
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string songsLocation {
            get { return ((string)(this["songsLocation"])); }
            set { this["songsLocation"] = value; }
        }

        // -1 means never saved
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("-1")]
        public int appVolumeBar {
            get { return ((int)(this["appVolumeBar"])); }
            set { this["appVolumeBar"] = value; }
        }
    }
}

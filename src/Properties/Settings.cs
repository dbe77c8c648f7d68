namespace PhotoSync.Properties {

    /// <summary>The program's user settings, kept in the user's config file.</summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Mono writes a setting that still holds its default as an empty value, which reads back
        /// as "" (uploadFiles then gives no list): each value is set again before it is saved.
        /// </summary>
        public override void Save() {
            foreach (global::System.Configuration.SettingsProperty property in Properties) {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int FilterIndex {
            get {
                return ((int)(this["FilterIndex"]));
            }
            set {
                this["FilterIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string InitialDirectory {
            get {
                return ((string)(this["InitialDirectory"]));
            }
            set {
                this["InitialDirectory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool autotransferDeleteAterTransfer {
            get {
                return ((bool)(this["autotransferDeleteAterTransfer"]));
            }
            set {
                this["autotransferDeleteAterTransfer"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string autotransferDeviceAddress {
            get {
                return ((string)(this["autotransferDeviceAddress"]));
            }
            set {
                this["autotransferDeviceAddress"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string autotransferDeviceHostname {
            get {
                return ((string)(this["autotransferDeviceHostname"]));
            }
            set {
                this["autotransferDeviceHostname"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int autotransferDevicePort {
            get {
                return ((int)(this["autotransferDevicePort"]));
            }
            set {
                this["autotransferDevicePort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string autotransferDeviceTargetAlbum {
            get {
                return ((string)(this["autotransferDeviceTargetAlbum"]));
            }
            set {
                this["autotransferDeviceTargetAlbum"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string autotransferDeviceTitle {
            get {
                return ((string)(this["autotransferDeviceTitle"]));
            }
            set {
                this["autotransferDeviceTitle"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool autotransferEnabled {
            get {
                return ((bool)(this["autotransferEnabled"]));
            }
            set {
                this["autotransferEnabled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string autotransferFilename {
            get {
                return ((string)(this["autotransferFilename"]));
            }
            set {
                this["autotransferFilename"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string autotransferPath {
            get {
                return ((string)(this["autotransferPath"]));
            }
            set {
                this["autotransferPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool checkResume {
            get {
                return ((bool)(this["checkResume"]));
            }
            set {
                this["checkResume"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool dontCheckForFirewall {
            get {
                return ((bool)(this["dontCheckForFirewall"]));
            }
            set {
                this["dontCheckForFirewall"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int fileSort {
            get {
                return ((int)(this["fileSort"]));
            }
            set {
                this["fileSort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool firstRun {
            get {
                return ((bool)(this["firstRun"]));
            }
            set {
                this["firstRun"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool flatSave {
            get {
                return ((bool)(this["flatSave"]));
            }
            set {
                this["flatSave"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ignorePermissionSettings {
            get {
                return ((bool)(this["ignorePermissionSettings"]));
            }
            set {
                this["ignorePermissionSettings"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool loadOnStartup {
            get {
                return ((bool)(this["loadOnStartup"]));
            }
            set {
                this["loadOnStartup"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string machineName {
            get {
                return ((string)(this["machineName"]));
            }
            set {
                this["machineName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string manualIP {
            get {
                return ((string)(this["manualIP"]));
            }
            set {
                this["manualIP"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string manualPort {
            get {
                return ((string)(this["manualPort"]));
            }
            set {
                this["manualPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("[]")]
        public string manuallyAdded {
            get {
                return ((string)(this["manuallyAdded"]));
            }
            set {
                this["manuallyAdded"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool openAfterTransfer {
            get {
                return ((bool)(this["openAfterTransfer"]));
            }
            set {
                this["openAfterTransfer"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1025")]
        public int port {
            get {
                return ((int)(this["port"]));
            }
            set {
                this["port"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsSerializeAs(global::System.Configuration.SettingsSerializeAs.Xml)]
        public global::PhotoSync.ReceiveFoldersDataSource receiveDirectories {
            get {
                return ((global::PhotoSync.ReceiveFoldersDataSource)(this["receiveDirectories"]));
            }
            set {
                this["receiveDirectories"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int resizeImages {
            get {
                return ((int)(this["resizeImages"]));
            }
            set {
                this["resizeImages"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool restartAfterHibernation {
            get {
                return ((bool)(this["restartAfterHibernation"]));
            }
            set {
                this["restartAfterHibernation"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string savePath {
            get {
                return ((string)(this["savePath"]));
            }
            set {
                this["savePath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool searchForUpdates {
            get {
                return ((bool)(this["searchForUpdates"]));
            }
            set {
                this["searchForUpdates"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool shellExtension {
            get {
                return ((bool)(this["shellExtension"]));
            }
            set {
                this["shellExtension"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool showBalloonTips {
            get {
                return ((bool)(this["showBalloonTips"]));
            }
            set {
                this["showBalloonTips"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool showDragAndDrop {
            get {
                return ((bool)(this["showDragAndDrop"]));
            }
            set {
                this["showDragAndDrop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool showDragDropQuestion {
            get {
                return ((bool)(this["showDragDropQuestion"]));
            }
            set {
                this["showDragDropQuestion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool showQuickstart {
            get {
                return ((bool)(this["showQuickstart"]));
            }
            set {
                this["showQuickstart"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool showTransferWindow {
            get {
                return ((bool)(this["showTransferWindow"]));
            }
            set {
                this["showTransferWindow"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool transferModeManual {
            get {
                return ((bool)(this["transferModeManual"]));
            }
            set {
                this["transferModeManual"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool transferPreview {
            get {
                return ((bool)(this["transferPreview"]));
            }
            set {
                this["transferPreview"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool upgraded {
            get {
                return ((bool)(this["upgraded"]));
            }
            set {
                this["upgraded"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("[]")]
        public string uploadFiles {
            get {
                return ((string)(this["uploadFiles"]));
            }
            set {
                this["uploadFiles"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool useRecordingDate {
            get {
                return ((bool)(this["useRecordingDate"]));
            }
            set {
                this["useRecordingDate"] = value;
            }
        }
    }
}

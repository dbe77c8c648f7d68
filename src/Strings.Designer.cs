namespace PhotoSync {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio generiert.
    // Um einen Namen hinzuzufügen bzw. zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PhotoSync.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string about {
            get {
                return ResourceManager.GetString("about", resourceCulture);
            }
        }
        
        public static string aboutPhotoSync {
            get {
                return ResourceManager.GetString("aboutPhotoSync", resourceCulture);
            }
        }
        
        public static string Activate {
            get {
                return ResourceManager.GetString("Activate", resourceCulture);
            }
        }
        
        public static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        public static string ActualDate {
            get {
                return ResourceManager.GetString("ActualDate", resourceCulture);
            }
        }
        
        public static string ActualDateTime {
            get {
                return ResourceManager.GetString("ActualDateTime", resourceCulture);
            }
        }
        
        public static string ActualMonthDay {
            get {
                return ResourceManager.GetString("ActualMonthDay", resourceCulture);
            }
        }
        
        public static string ActualYearMonth {
            get {
                return ResourceManager.GetString("ActualYearMonth", resourceCulture);
            }
        }
        
        public static string ActualYearMonthDay {
            get {
                return ResourceManager.GetString("ActualYearMonthDay", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string album {
            get {
                return ResourceManager.GetString("album", resourceCulture);
            }
        }
        
        public static string Android {
            get {
                return ResourceManager.GetString("Android", resourceCulture);
            }
        }
        
        public static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }
        
        public static string applog {
            get {
                return ResourceManager.GetString("applog", resourceCulture);
            }
        }
        
        public static string Automatic {
            get {
                return ResourceManager.GetString("Automatic", resourceCulture);
            }
        }
        
        public static string autotransfer {
            get {
                return ResourceManager.GetString("autotransfer", resourceCulture);
            }
        }
        
        public static string autotransfer_delete_after_transfer {
            get {
                return ResourceManager.GetString("autotransfer_delete_after_transfer", resourceCulture);
            }
        }
        
        public static string autotransfer_device_browser {
            get {
                return ResourceManager.GetString("autotransfer_device_browser", resourceCulture);
            }
        }
        
        public static string autotransfer_enable {
            get {
                return ResourceManager.GetString("autotransfer_enable", resourceCulture);
            }
        }
        
        public static string autotransfer_filename {
            get {
                return ResourceManager.GetString("autotransfer_filename", resourceCulture);
            }
        }
        
        public static string autotransfer_path {
            get {
                return ResourceManager.GetString("autotransfer_path", resourceCulture);
            }
        }
        
        public static string autotransfer_remove_device {
            get {
                return ResourceManager.GetString("autotransfer_remove_device", resourceCulture);
            }
        }
        
        public static string autotransfer_set_device {
            get {
                return ResourceManager.GetString("autotransfer_set_device", resourceCulture);
            }
        }
        
        public static string autotransfer_target_album {
            get {
                return ResourceManager.GetString("autotransfer_target_album", resourceCulture);
            }
        }
        
        public static string autotransfer_target_device {
            get {
                return ResourceManager.GetString("autotransfer_target_device", resourceCulture);
            }
        }
        
        public static string BonjourAlreadyRegistered {
            get {
                return ResourceManager.GetString("BonjourAlreadyRegistered", resourceCulture);
            }
        }
        
        public static string BonjourBadFlags {
            get {
                return ResourceManager.GetString("BonjourBadFlags", resourceCulture);
            }
        }
        
        public static string BonjourBadInterfaceIndex {
            get {
                return ResourceManager.GetString("BonjourBadInterfaceIndex", resourceCulture);
            }
        }
        
        public static string BonjourBadParam {
            get {
                return ResourceManager.GetString("BonjourBadParam", resourceCulture);
            }
        }
        
        public static string BonjourBadReference {
            get {
                return ResourceManager.GetString("BonjourBadReference", resourceCulture);
            }
        }
        
        public static string BonjourBadState {
            get {
                return ResourceManager.GetString("BonjourBadState", resourceCulture);
            }
        }
        
        public static string BonjourBadTime {
            get {
                return ResourceManager.GetString("BonjourBadTime", resourceCulture);
            }
        }
        
        public static string BonjourDoubleNAT {
            get {
                return ResourceManager.GetString("BonjourDoubleNAT", resourceCulture);
            }
        }
        
        public static string BonjourFirewall {
            get {
                return ResourceManager.GetString("BonjourFirewall", resourceCulture);
            }
        }
        
        public static string BonjourIncompatible {
            get {
                return ResourceManager.GetString("BonjourIncompatible", resourceCulture);
            }
        }
        
        public static string BonjourInvalid {
            get {
                return ResourceManager.GetString("BonjourInvalid", resourceCulture);
            }
        }
        
        public static string BonjourNameConflict {
            get {
                return ResourceManager.GetString("BonjourNameConflict", resourceCulture);
            }
        }
        
        public static string BonjourNATTraversal {
            get {
                return ResourceManager.GetString("BonjourNATTraversal", resourceCulture);
            }
        }
        
        public static string BonjourNoAuth {
            get {
                return ResourceManager.GetString("BonjourNoAuth", resourceCulture);
            }
        }
        
        public static string BonjourNoMemory {
            get {
                return ResourceManager.GetString("BonjourNoMemory", resourceCulture);
            }
        }
        
        public static string BonjourNoSuchKey {
            get {
                return ResourceManager.GetString("BonjourNoSuchKey", resourceCulture);
            }
        }
        
        public static string BonjourNoSuchName {
            get {
                return ResourceManager.GetString("BonjourNoSuchName", resourceCulture);
            }
        }
        
        public static string BonjourNoSuchRecord {
            get {
                return ResourceManager.GetString("BonjourNoSuchRecord", resourceCulture);
            }
        }
        
        public static string BonjourNotInitialized {
            get {
                return ResourceManager.GetString("BonjourNotInitialized", resourceCulture);
            }
        }
        
        public static string BonjourRefused {
            get {
                return ResourceManager.GetString("BonjourRefused", resourceCulture);
            }
        }
        
        public static string BonjourStatus {
            get {
                return ResourceManager.GetString("BonjourStatus", resourceCulture);
            }
        }
        
        public static string BonjourUnknown {
            get {
                return ResourceManager.GetString("BonjourUnknown", resourceCulture);
            }
        }
        
        public static string BonjourUnsupported {
            get {
                return ResourceManager.GetString("BonjourUnsupported", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string cancelTransfer {
            get {
                return ResourceManager.GetString("cancelTransfer", resourceCulture);
            }
        }
        
        public static string cannotOpenTargetFolder {
            get {
                return ResourceManager.GetString("cannotOpenTargetFolder", resourceCulture);
            }
        }
        
        public static string ChangeAlbum {
            get {
                return ResourceManager.GetString("ChangeAlbum", resourceCulture);
            }
        }
        
        public static string ChangeAlbumSelection {
            get {
                return ResourceManager.GetString("ChangeAlbumSelection", resourceCulture);
            }
        }
        
        public static string ChangeFolder {
            get {
                return ResourceManager.GetString("ChangeFolder", resourceCulture);
            }
        }
        
        public static string chbShowBalloonTips {
            get {
                return ResourceManager.GetString("chbShowBalloonTips", resourceCulture);
            }
        }
        
        public static string chbUseRecordingDate {
            get {
                return ResourceManager.GetString("chbUseRecordingDate", resourceCulture);
            }
        }
        
        public static string checkForUpdates {
            get {
                return ResourceManager.GetString("checkForUpdates", resourceCulture);
            }
        }
        
        public static string checkResume {
            get {
                return ResourceManager.GetString("checkResume", resourceCulture);
            }
        }
        
        public static string checkResumeMessage {
            get {
                return ResourceManager.GetString("checkResumeMessage", resourceCulture);
            }
        }
        
        public static string chooseNewSavePath {
            get {
                return ResourceManager.GetString("chooseNewSavePath", resourceCulture);
            }
        }
        
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string couldNotCheckVersion {
            get {
                return ResourceManager.GetString("couldNotCheckVersion", resourceCulture);
            }
        }
        
        public static string create {
            get {
                return ResourceManager.GetString("create", resourceCulture);
            }
        }
        
        public static string CreateNewAlbum {
            get {
                return ResourceManager.GetString("CreateNewAlbum", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string defaultFolder {
            get {
                return ResourceManager.GetString("defaultFolder", resourceCulture);
            }
        }
        
        public static string descriptionTargetDevice {
            get {
                return ResourceManager.GetString("descriptionTargetDevice", resourceCulture);
            }
        }
        
        public static string deviceAutoDetection {
            get {
                return ResourceManager.GetString("deviceAutoDetection", resourceCulture);
            }
        }
        
        public static string deviceFound {
            get {
                return ResourceManager.GetString("deviceFound", resourceCulture);
            }
        }
        
        public static string deviceName {
            get {
                return ResourceManager.GetString("deviceName", resourceCulture);
            }
        }
        
        public static string devicesFound {
            get {
                return ResourceManager.GetString("devicesFound", resourceCulture);
            }
        }
        
        public static string dontCheckForFirewall {
            get {
                return ResourceManager.GetString("dontCheckForFirewall", resourceCulture);
            }
        }
        
        public static string dontShowAgain {
            get {
                return ResourceManager.GetString("dontShowAgain", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string enterDeviceAddress {
            get {
                return ResourceManager.GetString("enterDeviceAddress", resourceCulture);
            }
        }
        
        public static string enterScanMode {
            get {
                return ResourceManager.GetString("enterScanMode", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string errorGetVersionNumber {
            get {
                return ResourceManager.GetString("errorGetVersionNumber", resourceCulture);
            }
        }
        
        public static string errorPhotoSync {
            get {
                return ResourceManager.GetString("errorPhotoSync", resourceCulture);
            }
        }
        
        public static string fileOf {
            get {
                return ResourceManager.GetString("fileOf", resourceCulture);
            }
        }
        
        public static string FilterAllPhotosAndVideos {
            get {
                return ResourceManager.GetString("FilterAllPhotosAndVideos", resourceCulture);
            }
        }
        
        public static string FilterPhotos {
            get {
                return ResourceManager.GetString("FilterPhotos", resourceCulture);
            }
        }
        
        public static string FilterRAW {
            get {
                return ResourceManager.GetString("FilterRAW", resourceCulture);
            }
        }
        
        public static string FilterVideos {
            get {
                return ResourceManager.GetString("FilterVideos", resourceCulture);
            }
        }
        
        public static string firstRunInfo {
            get {
                return ResourceManager.GetString("firstRunInfo", resourceCulture);
            }
        }
        
        public static string firstRunTitle {
            get {
                return ResourceManager.GetString("firstRunTitle", resourceCulture);
            }
        }
        
        public static string GeneralSettings {
            get {
                return ResourceManager.GetString("GeneralSettings", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string HelpCenter {
            get {
                return ResourceManager.GetString("HelpCenter", resourceCulture);
            }
        }
        
        public static string HideDragDrop {
            get {
                return ResourceManager.GetString("HideDragDrop", resourceCulture);
            }
        }
        
        public static string hostnameEmptyError {
            get {
                return ResourceManager.GetString("hostnameEmptyError", resourceCulture);
            }
        }
        
        public static string ignorePermissionSettings {
            get {
                return ResourceManager.GetString("ignorePermissionSettings", resourceCulture);
            }
        }
        
        public static string Importing {
            get {
                return ResourceManager.GetString("Importing", resourceCulture);
            }
        }
        
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        public static string iPad {
            get {
                return ResourceManager.GetString("iPad", resourceCulture);
            }
        }
        
        public static string iPad_Simulator {
            get {
                return ResourceManager.GetString("iPad_Simulator", resourceCulture);
            }
        }
        
        public static string IPAddress {
            get {
                return ResourceManager.GetString("IPAddress", resourceCulture);
            }
        }
        
        public static string iPhone {
            get {
                return ResourceManager.GetString("iPhone", resourceCulture);
            }
        }
        
        public static string iPhone_Simulator {
            get {
                return ResourceManager.GetString("iPhone_Simulator", resourceCulture);
            }
        }
        
        public static string ipNotFound {
            get {
                return ResourceManager.GetString("ipNotFound", resourceCulture);
            }
        }
        
        public static string ipNotValid {
            get {
                return ResourceManager.GetString("ipNotValid", resourceCulture);
            }
        }
        
        public static string iPod_touch {
            get {
                return ResourceManager.GetString("iPod_touch", resourceCulture);
            }
        }
        
        public static string isActualVersion {
            get {
                return ResourceManager.GetString("isActualVersion", resourceCulture);
            }
        }
        
        public static string isNewerVersion {
            get {
                return ResourceManager.GetString("isNewerVersion", resourceCulture);
            }
        }
        
        public static string labelAlbumName {
            get {
                return ResourceManager.GetString("labelAlbumName", resourceCulture);
            }
        }
        
        public static string labelCheck {
            get {
                return ResourceManager.GetString("labelCheck", resourceCulture);
            }
        }
        
        public static string labelContinue {
            get {
                return ResourceManager.GetString("labelContinue", resourceCulture);
            }
        }
        
        public static string labelDeviceInstructions {
            get {
                return ResourceManager.GetString("labelDeviceInstructions", resourceCulture);
            }
        }
        
        public static string labelDragDropForm {
            get {
                return ResourceManager.GetString("labelDragDropForm", resourceCulture);
            }
        }
        
        public static string labelLogField {
            get {
                return ResourceManager.GetString("labelLogField", resourceCulture);
            }
        }
        
        public static string labelNetworkInfo {
            get {
                return ResourceManager.GetString("labelNetworkInfo", resourceCulture);
            }
        }
        
        public static string labelReceive {
            get {
                return ResourceManager.GetString("labelReceive", resourceCulture);
            }
        }
        
        public static string labelSearchForDevices {
            get {
                return ResourceManager.GetString("labelSearchForDevices", resourceCulture);
            }
        }
        
        public static string labelSend {
            get {
                return ResourceManager.GetString("labelSend", resourceCulture);
            }
        }
        
        public static string labelTargetDevice {
            get {
                return ResourceManager.GetString("labelTargetDevice", resourceCulture);
            }
        }
        
        public static string later {
            get {
                return ResourceManager.GetString("later", resourceCulture);
            }
        }
        
        public static string listenerErrorDescription {
            get {
                return ResourceManager.GetString("listenerErrorDescription", resourceCulture);
            }
        }
        
        public static string listenerErrorLink {
            get {
                return ResourceManager.GetString("listenerErrorLink", resourceCulture);
            }
        }
        
        public static string loading {
            get {
                return ResourceManager.GetString("loading", resourceCulture);
            }
        }
        
        public static string loadOnStartup {
            get {
                return ResourceManager.GetString("loadOnStartup", resourceCulture);
            }
        }
        
        public static string Mac {
            get {
                return ResourceManager.GetString("Mac", resourceCulture);
            }
        }
        
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        public static string ManuallyAdddedDevices {
            get {
                return ResourceManager.GetString("ManuallyAdddedDevices", resourceCulture);
            }
        }
        
        public static string msgBonjourServiceFound {
            get {
                return ResourceManager.GetString("msgBonjourServiceFound", resourceCulture);
            }
        }
        
        public static string msgBonjourServiceNotAvailable {
            get {
                return ResourceManager.GetString("msgBonjourServiceNotAvailable", resourceCulture);
            }
        }
        
        public static string msgCannotMoveTempFile {
            get {
                return ResourceManager.GetString("msgCannotMoveTempFile", resourceCulture);
            }
        }
        
        public static string msgCannotReadLogfile {
            get {
                return ResourceManager.GetString("msgCannotReadLogfile", resourceCulture);
            }
        }
        
        public static string msgCannotWriteToProtectedSavePath {
            get {
                return ResourceManager.GetString("msgCannotWriteToProtectedSavePath", resourceCulture);
            }
        }
        
        public static string msgCannotWriteToSavePath {
            get {
                return ResourceManager.GetString("msgCannotWriteToSavePath", resourceCulture);
            }
        }
        
        public static string msgCouldNotRegisterBonjourService {
            get {
                return ResourceManager.GetString("msgCouldNotRegisterBonjourService", resourceCulture);
            }
        }
        
        public static string msgDirectoryDoesntExist {
            get {
                return ResourceManager.GetString("msgDirectoryDoesntExist", resourceCulture);
            }
        }
        
        public static string msgDragDropSettings {
            get {
                return ResourceManager.GetString("msgDragDropSettings", resourceCulture);
            }
        }
        
        public static string msgErrorWritingTargetFile {
            get {
                return ResourceManager.GetString("msgErrorWritingTargetFile", resourceCulture);
            }
        }
        
        public static string msgNoDeviceFound {
            get {
                return ResourceManager.GetString("msgNoDeviceFound", resourceCulture);
            }
        }
        
        public static string msgNoUploadFilesFound {
            get {
                return ResourceManager.GetString("msgNoUploadFilesFound", resourceCulture);
            }
        }
        
        public static string msgSavePathMissing {
            get {
                return ResourceManager.GetString("msgSavePathMissing", resourceCulture);
            }
        }
        
        public static string msgXPSP2Required {
            get {
                return ResourceManager.GetString("msgXPSP2Required", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NewAlbum {
            get {
                return ResourceManager.GetString("NewAlbum", resourceCulture);
            }
        }
        
        public static string NewAlbumDescription {
            get {
                return ResourceManager.GetString("NewAlbumDescription", resourceCulture);
            }
        }
        
        public static string NewAlbumTitle {
            get {
                return ResourceManager.GetString("NewAlbumTitle", resourceCulture);
            }
        }
        
        public static string newerVersionFound {
            get {
                return ResourceManager.GetString("newerVersionFound", resourceCulture);
            }
        }
        
        public static string newestVersion {
            get {
                return ResourceManager.GetString("newestVersion", resourceCulture);
            }
        }
        
        public static string NewFolder {
            get {
                return ResourceManager.GetString("NewFolder", resourceCulture);
            }
        }
        
        public static string NewFolderDescription {
            get {
                return ResourceManager.GetString("NewFolderDescription", resourceCulture);
            }
        }
        
        public static string NewFolderTitle {
            get {
                return ResourceManager.GetString("NewFolderTitle", resourceCulture);
            }
        }
        
        public static string noFolderChooseNew {
            get {
                return ResourceManager.GetString("noFolderChooseNew", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string NotRunning {
            get {
                return ResourceManager.GetString("NotRunning", resourceCulture);
            }
        }
        
        public static string notTransferring {
            get {
                return ResourceManager.GetString("notTransferring", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string openAfterTransfer {
            get {
                return ResourceManager.GetString("openAfterTransfer", resourceCulture);
            }
        }
        
        public static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        public static string pathLabel {
            get {
                return ResourceManager.GetString("pathLabel", resourceCulture);
            }
        }
        
        public static string PhotoSyncServiceError {
            get {
                return ResourceManager.GetString("PhotoSyncServiceError", resourceCulture);
            }
        }
        
        public static string PhotoSyncServiceNotRunning {
            get {
                return ResourceManager.GetString("PhotoSyncServiceNotRunning", resourceCulture);
            }
        }
        
        public static string PhotoSyncServiceRunning {
            get {
                return ResourceManager.GetString("PhotoSyncServiceRunning", resourceCulture);
            }
        }
        
        public static string PhotoSyncSettings {
            get {
                return ResourceManager.GetString("PhotoSyncSettings", resourceCulture);
            }
        }
        
        public static string PictureDate {
            get {
                return ResourceManager.GetString("PictureDate", resourceCulture);
            }
        }
        
        public static string PictureDateTime {
            get {
                return ResourceManager.GetString("PictureDateTime", resourceCulture);
            }
        }
        
        public static string PictureMonthDay {
            get {
                return ResourceManager.GetString("PictureMonthDay", resourceCulture);
            }
        }
        
        public static string PictureYearMonth {
            get {
                return ResourceManager.GetString("PictureYearMonth", resourceCulture);
            }
        }
        
        public static string PictureYearMonthDay {
            get {
                return ResourceManager.GetString("PictureYearMonthDay", resourceCulture);
            }
        }
        
        public static string portEmptyError {
            get {
                return ResourceManager.GetString("portEmptyError", resourceCulture);
            }
        }
        
        public static string portRangeError {
            get {
                return ResourceManager.GetString("portRangeError", resourceCulture);
            }
        }
        
        public static string prepareUpload {
            get {
                return ResourceManager.GetString("prepareUpload", resourceCulture);
            }
        }
        
        public static string quickStart {
            get {
                return ResourceManager.GetString("quickStart", resourceCulture);
            }
        }
        
        public static string quickStartDescription1 {
            get {
                return ResourceManager.GetString("quickStartDescription1", resourceCulture);
            }
        }
        
        public static string quickStartDescription2 {
            get {
                return ResourceManager.GetString("quickStartDescription2", resourceCulture);
            }
        }
        
        public static string quickStartDescription3 {
            get {
                return ResourceManager.GetString("quickStartDescription3", resourceCulture);
            }
        }
        
        public static string quickStartHelp {
            get {
                return ResourceManager.GetString("quickStartHelp", resourceCulture);
            }
        }
        
        public static string quickStartLabel1 {
            get {
                return ResourceManager.GetString("quickStartLabel1", resourceCulture);
            }
        }
        
        public static string quickStartLabel2 {
            get {
                return ResourceManager.GetString("quickStartLabel2", resourceCulture);
            }
        }
        
        public static string quickStartLabel3 {
            get {
                return ResourceManager.GetString("quickStartLabel3", resourceCulture);
            }
        }
        
        public static string quit {
            get {
                return ResourceManager.GetString("quit", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string resetToDefaults {
            get {
                return ResourceManager.GetString("resetToDefaults", resourceCulture);
            }
        }
        
        public static string resetToDefaultsQuestion {
            get {
                return ResourceManager.GetString("resetToDefaultsQuestion", resourceCulture);
            }
        }
        
        public static string resizeImagesTo {
            get {
                return ResourceManager.GetString("resizeImagesTo", resourceCulture);
            }
        }
        
        public static string restartAfterHibernation {
            get {
                return ResourceManager.GetString("restartAfterHibernation", resourceCulture);
            }
        }
        
        public static string RestartPhotoSyncService {
            get {
                return ResourceManager.GetString("RestartPhotoSyncService", resourceCulture);
            }
        }
        
        public static string rightclickForMenu {
            get {
                return ResourceManager.GetString("rightclickForMenu", resourceCulture);
            }
        }
        
        public static string Running {
            get {
                return ResourceManager.GetString("Running", resourceCulture);
            }
        }
        
        public static string searchForDevice {
            get {
                return ResourceManager.GetString("searchForDevice", resourceCulture);
            }
        }
        
        public static string searchForUpdates {
            get {
                return ResourceManager.GetString("searchForUpdates", resourceCulture);
            }
        }
        
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        public static string selectDevice {
            get {
                return ResourceManager.GetString("selectDevice", resourceCulture);
            }
        }
        
        public static string selectTargetFolder {
            get {
                return ResourceManager.GetString("selectTargetFolder", resourceCulture);
            }
        }
        
        public static string sendPhotos {
            get {
                return ResourceManager.GetString("sendPhotos", resourceCulture);
            }
        }
        
        public static string sendToPhotoSync {
            get {
                return ResourceManager.GetString("sendToPhotoSync", resourceCulture);
            }
        }
        
        public static string serverPort {
            get {
                return ResourceManager.GetString("serverPort", resourceCulture);
            }
        }
        
        public static string serverPortMessage {
            get {
                return ResourceManager.GetString("serverPortMessage", resourceCulture);
            }
        }
        
        public static string ServiceStatus {
            get {
                return ResourceManager.GetString("ServiceStatus", resourceCulture);
            }
        }
        
        public static string serviceSupport {
            get {
                return ResourceManager.GetString("serviceSupport", resourceCulture);
            }
        }
        
        public static string settingsLabel {
            get {
                return ResourceManager.GetString("settingsLabel", resourceCulture);
            }
        }
        
        public static string shellExtension {
            get {
                return ResourceManager.GetString("shellExtension", resourceCulture);
            }
        }
        
        public static string showDragAndDrop {
            get {
                return ResourceManager.GetString("showDragAndDrop", resourceCulture);
            }
        }
        
        public static string ShowDragDrop {
            get {
                return ResourceManager.GetString("ShowDragDrop", resourceCulture);
            }
        }
        
        public static string showQuickStartOnStartup {
            get {
                return ResourceManager.GetString("showQuickStartOnStartup", resourceCulture);
            }
        }
        
        public static string showTransferWindow {
            get {
                return ResourceManager.GetString("showTransferWindow", resourceCulture);
            }
        }
        
        public static string sizeFull {
            get {
                return ResourceManager.GetString("sizeFull", resourceCulture);
            }
        }
        
        public static string sizeLarge {
            get {
                return ResourceManager.GetString("sizeLarge", resourceCulture);
            }
        }
        
        public static string sizeMedium {
            get {
                return ResourceManager.GetString("sizeMedium", resourceCulture);
            }
        }
        
        public static string sizeSmall {
            get {
                return ResourceManager.GetString("sizeSmall", resourceCulture);
            }
        }
        
        public static string sizeTiny {
            get {
                return ResourceManager.GetString("sizeTiny", resourceCulture);
            }
        }
        
        public static string sortDateAsc {
            get {
                return ResourceManager.GetString("sortDateAsc", resourceCulture);
            }
        }
        
        public static string sortDateDesc {
            get {
                return ResourceManager.GetString("sortDateDesc", resourceCulture);
            }
        }
        
        public static string sortNameAsc {
            get {
                return ResourceManager.GetString("sortNameAsc", resourceCulture);
            }
        }
        
        public static string sortNameDesc {
            get {
                return ResourceManager.GetString("sortNameDesc", resourceCulture);
            }
        }
        
        public static string sortScreenAsc {
            get {
                return ResourceManager.GetString("sortScreenAsc", resourceCulture);
            }
        }
        
        public static string sortScreenDesc {
            get {
                return ResourceManager.GetString("sortScreenDesc", resourceCulture);
            }
        }
        
        public static string sortUploadsBy {
            get {
                return ResourceManager.GetString("sortUploadsBy", resourceCulture);
            }
        }
        
        public static string StartPhotoSyncService {
            get {
                return ResourceManager.GetString("StartPhotoSyncService", resourceCulture);
            }
        }
        
        public static string StartupOptions {
            get {
                return ResourceManager.GetString("StartupOptions", resourceCulture);
            }
        }
        
        public static string StorageLocation {
            get {
                return ResourceManager.GetString("StorageLocation", resourceCulture);
            }
        }
        
        public static string Subfolder {
            get {
                return ResourceManager.GetString("Subfolder", resourceCulture);
            }
        }
        
        public static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        public static string syncFolder {
            get {
                return ResourceManager.GetString("syncFolder", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string titleCreateNewAlbum {
            get {
                return ResourceManager.GetString("titleCreateNewAlbum", resourceCulture);
            }
        }
        
        public static string titleMustNotBeEmpty {
            get {
                return ResourceManager.GetString("titleMustNotBeEmpty", resourceCulture);
            }
        }
        
        public static string transferPreview {
            get {
                return ResourceManager.GetString("transferPreview", resourceCulture);
            }
        }
        
        public static string transferringBubble {
            get {
                return ResourceManager.GetString("transferringBubble", resourceCulture);
            }
        }
        
        public static string transferringEnding {
            get {
                return ResourceManager.GetString("transferringEnding", resourceCulture);
            }
        }
        
        public static string transferringFile {
            get {
                return ResourceManager.GetString("transferringFile", resourceCulture);
            }
        }
        
        public static string transferringInfo {
            get {
                return ResourceManager.GetString("transferringInfo", resourceCulture);
            }
        }
        
        public static string transferringProgress {
            get {
                return ResourceManager.GetString("transferringProgress", resourceCulture);
            }
        }
        
        public static string transferringStarting {
            get {
                return ResourceManager.GetString("transferringStarting", resourceCulture);
            }
        }
        
        public static string transferringTitle {
            get {
                return ResourceManager.GetString("transferringTitle", resourceCulture);
            }
        }
        
        public static string tutorials {
            get {
                return ResourceManager.GetString("tutorials", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string UnknownDevice {
            get {
                return ResourceManager.GetString("UnknownDevice", resourceCulture);
            }
        }
        
        public static string updateFound {
            get {
                return ResourceManager.GetString("updateFound", resourceCulture);
            }
        }
        
        public static string updateFoundDesc {
            get {
                return ResourceManager.GetString("updateFoundDesc", resourceCulture);
            }
        }
        
        public static string versionInformation {
            get {
                return ResourceManager.GetString("versionInformation", resourceCulture);
            }
        }
        
        public static string versionString {
            get {
                return ResourceManager.GetString("versionString", resourceCulture);
            }
        }
        
        public static string visualAppearance {
            get {
                return ResourceManager.GetString("visualAppearance", resourceCulture);
            }
        }
        
        public static string welcome {
            get {
                return ResourceManager.GetString("welcome", resourceCulture);
            }
        }
        
        public static string welcomeDescription {
            get {
                return ResourceManager.GetString("welcomeDescription", resourceCulture);
            }
        }
        
        public static string welcomeLink {
            get {
                return ResourceManager.GetString("welcomeLink", resourceCulture);
            }
        }
        
        public static string welcomeToPhotoSyncCompanion {
            get {
                return ResourceManager.GetString("welcomeToPhotoSyncCompanion", resourceCulture);
            }
        }
        
        public static string win {
            get {
                return ResourceManager.GetString("win", resourceCulture);
            }
        }
        
        public static string writeProtectedFolderChooseNew {
            get {
                return ResourceManager.GetString("writeProtectedFolderChooseNew", resourceCulture);
            }
        }
        
        public static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
    }
}

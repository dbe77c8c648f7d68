using ZeroconfService;

namespace PhotoSync
{
    /// <summary>
    /// What the scanner knows of a found device: the resolved Bonjour service, or a saved manual
    /// device and its alive answer. A Bonjour device tells its kind in the TXT record: system
    /// ("win", "mac", "ios", "android"), device (the model, e.g. "iPhone", "iPad", "iPod touch")
    /// and os (the system version).
    /// </summary>
    public class ServiceData
    {
        public ServiceData()
        {
        }

        public ServiceData(ManualDevice device)
        {
            manualDevice = device;
        }

        public NetService service { get; set; }

        public ManualDevice manualDevice { get; private set; }

        public bool isManual()
        {
            return manualDevice != null;
        }

        /// <summary>"Windows" or "Mac" for a desktop, otherwise the device's model name.</summary>
        public string Device
        {
            get
            {
                if (isManual())
                {
                    return DeviceName(manualDevice.system == null ? null : manualDevice.system.ToLower(), manualDevice.devicetype);
                }
                return DeviceName(Txt("system"), Txt("device"));
            }
        }

        /// <summary>The system version of a Bonjour device; null for a manual device.</summary>
        public string OS
        {
            get { return isManual() ? null : Txt("os"); }
        }

        private static string DeviceName(string system, string model)
        {
            switch (system)
            {
                case "win": return "Windows";
                case "mac": return "Mac";
            }
            // The model stays as the device gives it, since the scanner compares it with
            // "iphone", "ipad" and "ipod touch".
            if (string.IsNullOrEmpty(model))
            {
                return "android".Equals(system) ? Strings.Android : Strings.UnknownDevice;
            }
            return model;
        }

        /// <summary>A TXT record value as text, or null when the service has no such key.</summary>
        private string Txt(string key)
        {
            if (service == null || service.TXTRecordData == null)
            {
                return null;
            }
            return (string)NetService.DictionaryFromTXTRecordData(service.TXTRecordData)[key];
        }
    }
}

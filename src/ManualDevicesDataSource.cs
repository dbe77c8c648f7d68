/*
 * Keeps a list of manually added devices that is loaded from and saved to a JSON array string.
 */
namespace PhotoSync {
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class ManualDevicesDataSource : List<ManualDevice> {

        public ManualDevicesDataSource(string json) : base() {
            try {
                // Invalid JSON, or "null", which makes AddRange throw, is swallowed and leaves the
                // list empty.
                this.AddRange(JsonConvert.DeserializeObject<List<ManualDevice>>(json));
            } catch (Exception) {
            }
        }

        public string toJSON() {
            string json = "[]";
            try {
                json = JsonConvert.SerializeObject(this);
            } catch (System.Exception) {
            }
            return json;
        }

        public bool DeviceExists(ManualDevice device) {
            try {
                foreach (ManualDevice saved in this) {
                    // Devices match on address and port only; a saved entry with a null address
                    // throws, which ends the search and returns false.
                    if (saved.address.Equals(device.address) && device.port.Equals(saved.port)) {
                        return true;
                    }
                }
            } catch (Exception) {
            }
            return false;
        }
    }
}

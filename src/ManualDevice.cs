/*
 * Describes a device entered by hand and serializes it to JSON with Newtonsoft.
 */
namespace PhotoSync {
    using System;
    using Newtonsoft.Json;

    public class ManualDevice {
        public string address { get; set; }
        public int port { get; set; }
        public string system { get; set; }
        public string devicetype { get; set; }
        public string name { get; set; }

        public string longaddress {
            get {
                // Joins address and port, e.g. address "host" and port 8080 give "host:8080".
                return string.Format("{0}:{1:d}", this.address, this.port);
            }
            // The setter discards its value, so a longaddress in JSON input has no effect.
            set {}
        }

        public string toJSON() {
            // Returned unchanged if serialization throws.
            string json = "{}";
            try {
                json = JsonConvert.SerializeObject(this);
            } catch (System.Exception) {
            }
            return json;
        }
    }
}

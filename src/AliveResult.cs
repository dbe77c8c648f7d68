/*
 * Holds device type, service name, system and photokit strings as plain settable properties.
 */
namespace PhotoSync {
    using Newtonsoft.Json;

    public class AliveResult {
        public string devicetype { get; set; }
        public string servicename { get; set; }
        public string system { get; set; }
        public string photokit { get; set; }
    }
}

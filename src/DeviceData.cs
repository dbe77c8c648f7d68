using System.ComponentModel;

namespace PhotoSync
{
    /// <summary>
    /// One row of the device grid in BonjourScanner: the grid generates its columns from the
    /// public properties, name first and device second.
    /// </summary>
    public class DeviceData
    {
        public string name { get; set; }
        public string device { get; set; }

        /// <summary>The device title that autotransfer shows and stores; kept out of the grid.</summary>
        [Browsable(false)]
        public string fullname
        {
            get { return string.IsNullOrEmpty(device) ? name : name + " (" + device + ")"; }
        }
    }

    public delegate void DeviceSelected(DeviceData deviceData, ServiceData serviceData);
}

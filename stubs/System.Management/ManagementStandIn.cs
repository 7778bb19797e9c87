// Stand-in for WMI (System.Management) where Windows' serial-port list is not available.
// Win32_SerialPort lists the ports registered in the plain text file named by the environment
// variable SERIAL_PORTS_FILE, one port a line: DeviceID, a tab, PNPDeviceID.
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Options of an enumeration of instances
    /// </summary>
    public class EnumerationOptions
    {
        /// <summary>
        /// Gets or sets whether the call returns before the enumeration ends.
        /// </summary>
        public bool ReturnImmediately { get; set; }

        /// <summary>
        /// Gets or sets whether the collection can be enumerated again.
        /// </summary>
        public bool Rewindable { get; set; }

        /// <summary>
        /// Gets or sets the time allowed for the enumeration.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Gets or sets whether instances of subclasses are enumerated too.
        /// </summary>
        public bool EnumerateDeep { get; set; }
    }

    /// <summary>
    /// A management class, such as Win32_SerialPort
    /// </summary>
    public class ManagementClass
    {
        /// <summary>
        /// The class name
        /// </summary>
        private string path;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementClass"/> class.
        /// </summary>
        /// <param name="path">The class name.</param>
        public ManagementClass(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Gets the instances of the class: for Win32_SerialPort, the registered serial ports.
        /// </summary>
        /// <returns>The instances</returns>
        public ManagementObjectCollection GetInstances()
        {
            ManagementObjectCollection instances = new ManagementObjectCollection();
            string file = Environment.GetEnvironmentVariable("SERIAL_PORTS_FILE");
            if (path != "Win32_SerialPort" || !File.Exists(file))
                return instances;

            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split('\t');
                ManagementObject port = new ManagementObject();
                port.properties["DeviceID"] = fields[0];
                port.properties["PNPDeviceID"] = fields[1];
                instances.objects.Add(port);
            }
            return instances;
        }
    }

    /// <summary>
    /// The instances found by an enumeration
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        /// <summary>
        /// The instances
        /// </summary>
        internal List<ManagementObject> objects = new List<ManagementObject>();

        /// <summary>
        /// Returns an enumerator over the instances.
        /// </summary>
        /// <returns>The enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    /// <summary>
    /// One instance and its properties
    /// </summary>
    public class ManagementObject
    {
        /// <summary>
        /// The properties by name
        /// </summary>
        internal Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// Gets the value of a property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The value</returns>
        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }
}

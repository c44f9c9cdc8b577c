// Stand-in for WMI (System.Management), which throws NotImplementedException under Mono.
// Only what the control calls: a class's instances and their properties by name.
// Win32_NetworkAdapterConfiguration yields one object per network interface of this machine.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var instances = new List<ManagementObject>();
            if (path == "Win32_NetworkAdapterConfiguration")
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    byte[] address = adapter.GetPhysicalAddress().GetAddressBytes();
                    var properties = new Dictionary<string, object>();
                    // WMI writes the address as upper-case hex pairs joined by ':', and null where there is none.
                    properties["MacAddress"] = address.Length == 0 || address.All(b => b == 0)
                        ? null
                        : string.Join(":", address.Select(b => b.ToString("X2")));
                    instances.Add(new ManagementObject(properties));
                }
            }
            return new ManagementObjectCollection(instances);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }
}

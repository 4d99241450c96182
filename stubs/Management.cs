/*
 * Stand-in for WMI (System.Management), which this machine lacks: only the members that
 * AbstractLicenseManage calls, answering from this machine.
 * - a query on win32_processor: one object whose ProcessorID is the text of /etc/machine-id, or
 *   the host name where that file is missing;
 * - a query on Win32_DiskDrive: one object whose SerialNumber is the first serial found under
 *   /sys/block/<disk>/device/serial, or "" where no disk has one;
 * - any other query: no objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// Runs a query on this machine (stand-in).
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string query;

        /// <summary>
        /// Keeps the query for Get.
        /// </summary>
        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        /// <summary>
        /// The objects that answer the query.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var found = new List<ManagementObject>();
            if (query.IndexOf("win32_processor", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id") : Environment.MachineName;
                found.Add(new ManagementObject("ProcessorID", id.Trim()));
            }
            else if (query.IndexOf("Win32_DiskDrive", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string serial = Directory.Exists("/sys/block")
                    ? Directory.GetDirectories("/sys/block")
                        .Select(d => Path.Combine(d, "device", "serial"))
                        .Where(File.Exists)
                        .Select(f => File.ReadAllText(f).Trim())
                        .FirstOrDefault(s => s.Length > 0)
                    : null;
                found.Add(new ManagementObject("SerialNumber", serial ?? ""));
            }
            return new ManagementObjectCollection(found);
        }
    }

    /// <summary>
    /// The result of a query (stand-in).
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        /// <summary>
        /// Enumerates the objects found.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// One object with one property (stand-in).
    /// </summary>
    public class ManagementObject
    {
        private readonly string name;
        private readonly object value;

        internal ManagementObject(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// The property's value, or null for any other name.
        /// </summary>
        public object this[string propertyName]
        {
            get { return string.Equals(propertyName, name, StringComparison.OrdinalIgnoreCase) ? value : null; }
        }
    }
}

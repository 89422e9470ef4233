// Stand-in for WMI, a Windows service this machine does not have: a System.Management assembly
// that stubs/run puts on MONO_PATH, where Mono loads it ahead of its own (which throws for every
// query). It holds only what DiagnosticTool.exe calls on its system-information path, with the
// framework's signatures, and answers the Win32 classes that SystemInfoWMI asks for from this
// machine's /etc/os-release, /proc and /sys when the query runs. Any other class throws, as WMI
// does for an invalid class.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public virtual string QueryString { get; set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string queryOrClassName) : base("select * from " + queryOrClassName)
        {
            ClassName = queryOrClassName;
        }

        public string ClassName { get; set; }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// A property the class has but this machine gives no value for is null, as in WMI.
        /// </summary>
        public object this[string propertyName]
        {
            get { return properties.TryGetValue(propertyName, out object value) ? value : null; }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(IEnumerable<Dictionary<string, object>> items)
        {
            this.items = items.Select(properties => new ManagementBaseObject(properties)).ToList();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            string className = (query as SelectQuery)?.ClassName;
            switch (className)
            {
                case "Win32_OperatingSystem":
                    return new ManagementObjectCollection(new[] { OperatingSystem() });
                case "Win32_Processor":
                    return new ManagementObjectCollection(Processors());
                case "Win32_ComputerSystem":
                    return new ManagementObjectCollection(new[] { new Dictionary<string, object> { ["TotalPhysicalMemory"] = ulong.Parse(Field("/proc/meminfo", "MemTotal").Split(' ')[0], CultureInfo.InvariantCulture) * 1024 } });
                case "Win32_NetworkAdapter":
                    return new ManagementObjectCollection(Directory.GetDirectories("/sys/class/net").OrderBy(path => path, StringComparer.Ordinal).Select(NetworkAdapter));
                case "Win32_LogicalDisk":
                    return new ManagementObjectCollection(LogicalDisks());
                default:
                    throw new ArgumentException("Invalid class: " + (className ?? query.QueryString));
            }
        }

        public void Dispose()
        {
        }

        private static Dictionary<string, object> OperatingSystem()
        {
            return new Dictionary<string, object>
            {
                ["Caption"] = Field("/etc/os-release", "PRETTY_NAME", '=')?.Trim('"'),
                ["Version"] = File.ReadAllText("/proc/sys/kernel/osrelease").Trim(),
                ["OSArchitecture"] = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit"
            };
        }

        /// <summary>
        /// One processor per physical id in /proc/cpuinfo (one in all where it names none).
        /// </summary>
        private static IEnumerable<Dictionary<string, object>> Processors()
        {
            var logicalProcessors = File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(block => block.Split('\n').Where(line => line.Contains(':')).ToLookup(line => line.Split(':')[0].Trim(), line => line.Substring(line.IndexOf(':') + 1).Trim()))
                .Where(fields => fields.Contains("processor"));
            return logicalProcessors.GroupBy(fields => fields["physical id"].FirstOrDefault()).Select(socket =>
            {
                var first = socket.First();
                var processor = new Dictionary<string, object>
                {
                    ["Name"] = first["model name"].FirstOrDefault(),
                    ["NumberOfCores"] = (uint)(first.Contains("core id") ? socket.Select(fields => fields["core id"].First()).Distinct().Count() : socket.Count()),
                    ["DataWidth"] = (ushort)(Environment.Is64BitOperatingSystem ? 64 : 32)
                };
                if (first.Contains("cpu MHz"))
                {
                    processor["CurrentClockSpeed"] = (uint)Math.Round(double.Parse(first["cpu MHz"].First(), CultureInfo.InvariantCulture));
                }
                return processor;
            });
        }

        private static Dictionary<string, object> NetworkAdapter(string path)
        {
            var adapter = new Dictionary<string, object>
            {
                ["PhysicalAdapter"] = Directory.Exists(Path.Combine(path, "device")),
                ["NetConnectionID"] = Path.GetFileName(path),
                ["AdapterType"] = Read(Path.Combine(path, "type")) == "1" ? "Ethernet 802.3" : null,
                ["Description"] = Field(Path.Combine(path, "device", "uevent"), "DRIVER", '=') ?? Path.GetFileName(path)
            };
            if (long.TryParse(Read(Path.Combine(path, "speed")), NumberStyles.Integer, CultureInfo.InvariantCulture, out long megabits) && megabits > 0)
            {
                adapter["Speed"] = (ulong)megabits * 1000000;
            }
            switch (Read(Path.Combine(path, "operstate")))
            {
                case "up":
                    adapter["NetConnectionStatus"] = (ushort)2;
                    break;
                case "down":
                case "lowerlayerdown":
                    adapter["NetConnectionStatus"] = (ushort)7;
                    break;
            }
            return adapter;
        }

        /// <summary>
        /// One disk per folder mounted from a device in /proc/mounts, and always the root folder.
        /// </summary>
        private static IEnumerable<Dictionary<string, object>> LogicalDisks()
        {
            string[][] mounts = File.ReadAllLines("/proc/mounts").Select(line => line.Split(' ')).Where(fields => fields.Length > 2).ToArray();
            var disks = mounts.Where(fields => fields[0].StartsWith("/dev/", StringComparison.Ordinal) && Directory.Exists(fields[1])).ToList();
            if (!disks.Any(fields => fields[1] == "/"))
            {
                disks.Insert(0, mounts.Last(fields => fields[1] == "/"));
            }
            return disks.Select(fields => new Dictionary<string, object> { ["DeviceID"] = fields[1], ["FileSystem"] = fields[2] });
        }

        /// <summary>
        /// The value after the separator on the first line of the file that starts with the name,
        /// or null where the file or the line is missing.
        /// </summary>
        private static string Field(string file, string name, char separator = ':')
        {
            string line = File.Exists(file) ? File.ReadLines(file).FirstOrDefault(l => l.Split(separator)[0].Trim() == name) : null;
            return line?.Substring(line.IndexOf(separator) + 1).Trim();
        }

        /// <summary>
        /// The file's text, or null where it cannot be read (such as the speed of a link that is down).
        /// </summary>
        private static string Read(string file)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

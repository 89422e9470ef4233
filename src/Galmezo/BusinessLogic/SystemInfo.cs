/*
 * Declares plain records for the system report: operating system, processor, screens, network
 * adapters and drives. SystemInfoWMI builds the OS, CPU, Network and FileSystemInfo records, and
 * GetScreenInfo here builds the screen records from Windows Forms.
 */
using System.Linq;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// System information records for the bundle's system-information files.
    /// </summary>
    internal static class SystemInfo
    {
        internal struct OS
        {
            internal string Name;
            internal string Version;
            internal string Architecture;
        }

        internal struct CPU
        {
            internal string MainCPU;
            internal int NumberOfCores;
            /// <summary>
            /// Clock speed in MHz, as WMI reports CurrentClockSpeed.
            /// </summary>
            internal int Speed;
            /// <summary>
            /// The number of processor instances WMI returns, while NumberOfCores covers only the
            /// first processor.
            /// </summary>
            internal int NumberOfCPUs;
            internal int DataWidth;
        }

        internal struct Screen
        {
            internal string Name;
            internal bool IsPrimary;
            internal int HorizontalResolution;
            internal int VerticalResolution;
            internal int BitsPerPixel;
        }

        internal struct Network
        {
            internal string Type;
            internal string Name;
            internal string Description;
            /// <summary>
            /// Megabits per second, from the adapter's bits-per-second figure divided by 1,000,000.
            /// </summary>
            internal ulong Speed;
            internal string Status;
        }

        /// <summary>
        /// Shares its name with System.IO.FileSystemInfo; inside this class the nested struct is
        /// the one meant.
        /// </summary>
        internal struct FileSystemInfo
        {
            internal string DriveLetter;
            internal string FileSystem;
        }

        internal static Screen[] GetScreenInfo()
        {
            // Makes one record per screen in AllScreens order, with sizes taken from the bounds in
            // pixels; a 1920×1080 monitor gives 1920 and 1080. The Windows Forms type is fully
            // qualified because the nested Screen struct would otherwise be meant.
            return System.Windows.Forms.Screen.AllScreens.Select(s => new Screen
            {
                Name = s.DeviceName,
                IsPrimary = s.Primary,
                HorizontalResolution = s.Bounds.Width,
                VerticalResolution = s.Bounds.Height,
                BitsPerPixel = s.BitsPerPixel
            }).ToArray();
        }
    }
}

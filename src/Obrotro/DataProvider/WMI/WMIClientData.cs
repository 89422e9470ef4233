/*
 * Holds one client record's WMI property values and turns its numeric product id into a display
 * name. ProductName casts ProductId to the ProductNames enum and asks StringEnum for that member's
 * StringValue text. If that lookup throws, it returns the text for Unknown instead.
 */
using Obrotro.Utils.Helper;
using System;

namespace Obrotro.DataProvider.WMI
{
    /// <summary>
    /// Maps to WMI Class OBROTRO_CLIENT_ENUM 
    /// </summary>
    public class WMIClientData
    {
        /// <summary>
        /// The values are not contiguous, and ProductId is matched by number, not by position in
        /// the list; for example, 84 gives "Android".
        /// </summary>
        public enum ProductNames
        {
            [StringValue("Windows")]         Windows = 1,
            [StringValue("Obrotro console")]  ObrotroConsole = 3,
            [StringValue("Text terminals")]  TextTerminals = 4,
            [StringValue("MVGA terminals")]  MVGATerminals = 7,
            [StringValue("EPOC")]            EPOC = 10,
            [StringValue("OS/2")]            OS2 = 11,
            [StringValue("DOS32")]           DOS32 = 14,
            [StringValue("WinCE")]           WinCE = 7945,
            [StringValue("Linux/Unix")]      LinuxUnix = 81,
            [StringValue("macOS")]           Mac = 82,
            [StringValue("iOS")]             iOS = 83,
            [StringValue("Android")]         Android = 84,
            [StringValue("Blackberry")]      Blackberry = 85,
            [StringValue("Html5")]           internet = 257,
            [StringValue("Java")]            Java = 261,
            [StringValue("ThinOS")]          ThinOS = 32993,
            [StringValue("Unknown")]         Unknown = 0,
        }

        [WMIAttribute("SessionID")]   public uint SessionID;
        [WMIAttribute("SessionKey")]  public string SessionKey;
        [WMIAttribute("Name")]        public string ClientName;
        [WMIAttribute("BuildNumber")] public int BuildNumber;
        [WMIAttribute("ProductId")]   public int ProductId;
        [WMIAttribute("Version")]     public string ClientVersion;

        public string ProductName 
        {
            get 
            {
                // Casting an int to the enum succeeds for any value, including ids with no member
                // such as 2, so the catch only guards the StringEnum lookup; any exception there
                // gives the Unknown text.
                try
                {
                    return StringEnum.GetStringValue((ProductNames)this.ProductId);
                }
                catch
                {
                    return StringEnum.GetStringValue(ProductNames.Unknown);
                }
            }
        }
    }
}

/*
 * Names the two WMI namespaces the provider reads and the classes within each: sessions, clients
 * and two audio enumerations under hdx, and VDA parameters and version information under
 * vdaparameters.
 */
namespace Obrotro.DataProvider.WMI
{
    public class WMIConstants
    {
        public const string OBROTRO_WMI_NAMESPACE = "root\\obrotro\\hdx";
        public const string SESSIONS_CLASS_NAME = "Obrotro_Sessions";
        public const string CLIENT_CLASS_NAME = "Obrotro_Client_Enum";
        public const string AUDIO_CLASS_NAME_XD = "Obrotro_VirtualChannel_AudioXD_Enum";
        public const string AUDIO_CLASS_NAME_XA = "Obrotro_VirtualChannel_AudioXA_Enum";

        public const string OBROTRO_WMI_VDA_NAMESPACE = "root\\obrotro\\vdaparameters";
        public const string VDAPARAMETERS_CLASS_NAME = "ObrotroVDAParameters";
        public const string VERSION_INFORMATION_CLASS_NAME = "ObrotroVersionInformation";
    }
}

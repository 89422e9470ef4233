/*
 * Holds the session, device and policy audio fields that WMITSAudioData and WMIWSAudioData both
 * inherit. Each public field carries a WMIAttribute giving a WMI property name, so the attribute
 * text, not the field name, pairs a field with a property. The fields are plain public members
 * with no checks on their values.
 */
using System;

namespace Obrotro.DataProvider.WMI
{
    public class WMIAudioDataBase
    {
        /// <summary>
        /// SessionID and SessionKey use the same property names as in WMIClientData and
        /// WMISessionData, so the audio, client and session records share these keys.
        /// </summary>
        [WMIAttribute("SessionID")]                        public uint SessionID;
        [WMIAttribute("SessionKey")]                       public string SessionKey;
        [WMIAttribute("Component_ActualPriority")]         public string Component_ActualPriority;
        [WMIAttribute("Component_Device_AvgBytesPerSecond")]public ulong Component_Device_AvgBytesPerSecond;
        [WMIAttribute("Component_Device_AvgBytesPerSecond")]public ulong Component_Device_BitRate;
        [WMIAttribute("Component_Device_BitsPerSample")]    public int Component_Device_BitsPerSample;
        [WMIAttribute("Component_Device_BlockAlign")]       public int Component_Device_BlockAlign;
        [WMIAttribute("Component_Device_Channels")]         public int Component_Device_Channels;
        [WMIAttribute("Component_Device_Codec")]            public string Component_Device_Codec;
        [WMIAttribute("Component_Device_Name")]             public string Component_Device_Name;
        [WMIAttribute("Component_Device_Roles")]            public int Component_Device_Roles;
        [WMIAttribute("Component_Device_SamplesPerSecond")] public ulong Component_Device_SamplesPerSecond;
        [WMIAttribute("Component_Device_State")]            public int Component_Device_State;
        [WMIAttribute("Component_Device_Type")]             public int Component_Device_Type;
        [WMIAttribute("DeviceID")]                          public uint DeviceID;

        /// <summary>
        /// These three policy flags are Nullable&lt;bool&gt;, so each can hold no value as well as
        /// true or false; the other policy fields are plain int and string and read as 0 or null
        /// when unset.
        /// </summary>
        [WMIAttribute("Policy_AllowMicrophoneRedir")]       public Nullable<bool> Policy_AllowMicrophoneRedir;
        [WMIAttribute("Policy_AllowRedirection")]           public Nullable<bool> Policy_AllowRedirection;
        [WMIAttribute("Policy_EnablePlugNPlay")]            public Nullable<bool> Policy_EnablePlugNPlay;
        [WMIAttribute("Policy_LimitBw")]                    public int Policy_LimitBw;
        [WMIAttribute("Policy_LimitBwPercent")]             public int Policy_LimitBwPercent;
        [WMIAttribute("Policy_Priority")]                   public string Policy_Priority;
        [WMIAttribute("Policy_SoundQuality")]               public string Policy_SoundQuality;
    }
}

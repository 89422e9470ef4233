/*
 * Adds the capture flag, the RTP state and the RTP policy settings to the shared audio fields,
 * each tagged with its WMI property name.
 */
using System;

namespace Obrotro.DataProvider.WMI
{
    public class WMIWSAudioData : WMIAudioDataBase
    {
        [WMIAttribute("Component_CaptureEnabled")]          public Nullable<bool> Component_CaptureEnabled;
        [WMIAttribute("Component_RTP_bHandShakeSuccess")]   public Nullable<bool> Component_RTP_bHandShakeSuccess;
        [WMIAttribute("Component_RTP_Enabled")]             public Nullable<bool> Component_RTP_Enabled;
        [WMIAttribute("Component_RTP_InUse")]               public Nullable<bool> Component_RTP_InUse;
        [WMIAttribute("Component_RTP_RTPClientCaps")]       public Nullable<bool> Component_RTP_RTPClientCaps;
        /// <summary>
        /// The UDP port and handshake progress are plain uint, so they read 0 when never set,
        /// unlike the nullable flags around them.
        /// </summary>
        [WMIAttribute("Component_RTP_ServerPortUsedUDP")]   public uint Component_RTP_ServerPortUsedUDP;
        [WMIAttribute("Component_RTP_UDPHandshakeProgress")]public uint Component_RTP_UDPHandshakeProgress;

        [WMIAttribute("Policy_AllowRtpAudio")]              public Nullable<bool> Policy_AllowRtpAudio;
        [WMIAttribute("Policy_RtpAudioPortRange")]          public string Policy_RtpAudioPortRange;
    }
}

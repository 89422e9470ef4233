/*
 * Adds the device-open flag and four per-session registry settings to the shared audio fields,
 * each tagged with its WMI property name; the flags are nullable, so no value stays distinct from
 * false.
 */
using System;

namespace Obrotro.DataProvider.WMI
{
    public class WMITSAudioData : WMIAudioDataBase
    {
        [WMIAttribute("Component_Device_Opened")]           public Nullable<bool> Component_Device_Opened;

        [WMIAttribute("Registry_Session_AudioDisabled")]     public Nullable<bool> Registry_Session_AudioDisabled;
        [WMIAttribute("Registry_Session_AudioInputDisabled")]public Nullable<bool> Registry_Session_AudioInputDisabled;
        [WMIAttribute("Registry_Session_CodecsDisabled")]   public Nullable<bool> Registry_Session_CodecsDisabled;
        [WMIAttribute("Registry_Session_MaxSupportedFormat")]public string Registry_Session_MaxSupportedFormat;
    }
}

/*
 * Declares the data behind the diagnostic property view: a model whose ConfigItem and SessionItem
 * properties carry tab group, category, display name, description and relation attributes, plus
 * per-device entries and the pair type used for session dependencies. Configuration values sit in
 * ConfigItem properties. SessionItem properties name, through Dependency strings, the ConfigItem
 * properties that explain them, and PropertySessionItem resolves those names by reflection against
 * this class. ConfigItem.Category is written when a PropertyConfigItem wraps a property and is
 * read when dependencies are labelled, so a config item must be wrapped before any session item
 * that depends on it.
 */
using DiagnosticTool.UI.Annotation;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// A configuration value that carries the category it is displayed under; PropertyConfigItem
    /// fills Category, and PropertySessionItem joins it with a display name to label dependencies.
    /// </summary>
    public class ConfigItem : BaseItem
    {
        public ConfigItem() : base()
        {
            // Items start enabled, so only code that clears ItemEnabled turns one off.
            ItemEnabled = true;
        }

        /// <summary>
        /// Null until a PropertyConfigItem wraps the property; a dependency labelled before then
        /// reads " - Audio Redirection", because C# concatenates null as an empty string.
        /// </summary>
        public string Category { get; set; }
    }

    /// <summary>
    /// A session-state value with no Category; every Dependency attribute in this file sits on a
    /// SessionItem property.
    /// </summary>
    public class SessionItem : BaseItem
    {
        public SessionItem(): base()
        {
            ItemEnabled = true;
        }
    }

    /// <summary>
    /// Property order groups the entries. The two TabGroup attributes open the Configuration and
    /// Session Info tabs, and each Category attribute opens a group; the properties after it carry
    /// no Category of their own until the next one appears.
    /// </summary>
    public class PropertyItemControlModel
    {
        /// <summary>
        /// First entry of both the Configuration tab and the Audio Policy group; the two DisableBy
        /// attributes below point back at this property by name.
        /// </summary>
        [TabGroup("Configuration")]
        [Category("Audio Policy")]
        [DisplayName("Adaptive Audio")]
        [Description("Adaptive audio policy settings dynamically adjust to provide an optional user experience. This policy is available on VDA 2109 and later.")]
        public ConfigItem PolicyAdaptiveAudio { get; set; }

        [DisplayName("Audio Redirection")]
        [Description("Allows or prevents applications hosted on the server to play sounds and record audio input through a sound device installed on the client computer")]
        public ConfigItem PolicyAudioRedirection { get; set; }

        [DisplayName("Microphone Redirection")]
        [Description("Enables or disables client microphone redirection. When enabled, clients can use microphones to record audio input")]
        public ConfigItem PolicyMicrophoneRedirection { get; set; }

        /// <summary>
        /// DisableBy names a property of this class and a value; here it ties the item to
        /// PolicyAdaptiveAudio reading "Enabled", which matches the description. "Enabled" is also
        /// one of the strings GetItemColor paints green.
        /// </summary>
        [DisplayName("Audio Quality")]
        [Description("Specify the sound quality as low, medium, or high. This policy is ignored if Adaptive Audio is enabled")]
        [DisableBy("PolicyAdaptiveAudio", "Enabled")]
        public ConfigItem PolicySoundQuality { get; set; }

        [DisplayName("Audio Plug and Play")]
        [Description("Allows the use of multiple audio devices")]
        public ConfigItem PolicyAudioPlugNPlay { get; set; }

        /// <summary>
        /// Same condition as PolicySoundQuality, keyed by the same plain strings, so renaming
        /// PolicyAdaptiveAudio leaves both attributes naming a property that no longer exists.
        /// </summary>
        [DisplayName("Audio Bandwidth Limit")]
        [Description("Specifies the maximum allowed bandwidth in bits per second for playing or recording audio in a client session. This policy is ignored if Adaptive Audio policy is enabled")]
        [DisableBy("PolicyAdaptiveAudio", "Enabled")]
        public ConfigItem PolicyBandWidthLimit { get; set; }

        [DisplayName("Audio over UDP")]
        [Description("Allows Audio over UDP on the server. The server will open a UDP port to support Audio via RTP")]
        public ConfigItem PolicyAudioOverUDP { get; set; }

        [DisplayName("Audio via RTP")]
        [Description("Allows transmission of audio between host and client over Real-time transport Protocol(RTP) using the User Datagram Protocol(UDP)")]
        public ConfigItem PolicyRTPAudio { get; set; }


        /// <summary>
        /// Property names in this class are what Dependency and DisableBy strings must spell
        /// exactly, since the lookup is by reflection on the name.
        /// </summary>
        [Category("MultiMedia Policy")]
        [DisplayName("Microsoft Teams redirection")]
        [Description("Allows Obrotro Workspace app to fetch the audio and video stream directly from Microsoft Team server")]
        public ConfigItem MSTeamsRedirection { get; set; }

        [DisplayName("Browser content redirection")]
        [Description("Allows Obrotro Workspace app to instantiate a corresponding rendering engine on the client side, which fetches the HTTP and HTTPS content from the URL")]
        public ConfigItem WebBrowserRedirection { get; set; }

        [DisplayName("HTML5 video redirection")]
        [Description("HTML5 video redirection extends the multimedia redirection features of HDX MediaStream to include HTML5 audio and video. This policy is disabled by default")]
        public ConfigItem Html5VedioRedirection { get; set; }


        /// <summary>
        /// SessionCommandTransport names this property as its only dependency, so its value and
        /// category form the whole explanation shown for that session item.
        /// </summary>
        [Category("ICA Policy")]
        [DisplayName("HDX Adaptive Transport")]
        [Description("1. Preferred – Transporting data over UDP is used when possible, with fallback to TCP." +
            "\n2. Diagnostic mode - This value will always transport data over UDP, and fall back to TCP is disabled." +
            "We recommend this setting only for troubleshooting." +
            "\n3. Off - TCP is always used, and EDT is disabled.")]
        public ConfigItem HDXAdaptiveTransport { get; set; }


        /// <summary>
        /// The registry entries carry no Description. RegistryEdtUnreliable and
        /// RegistryAdaptiveAudioUdp appear in the SessionDataTransport list, and
        /// RegistryAdaptiveAudio appears in the DeviceCodec list.
        /// </summary>
        [Category("Server Registry")]
        [DisplayName("Adaptive Audio")]
        public ConfigItem RegistryAdaptiveAudio { get; set; }

        [DisplayName("Adaptive Audio Via UDP")]
        public ConfigItem RegistryAdaptiveAudioUdp { get; set; }

        [DisplayName("Adaptive Audio Transport Override")]
        public ConfigItem RegistryAdaptiveAudioTransport { get; set; }

        [DisplayName("Maximum Vorbis Quality")]
        public ConfigItem MaxVorbisQuality { get; set; }

        [DisplayName("Maximum Speex Quality")]
        public ConfigItem MaxSpeexQuality { get; set; }

        [DisplayName("EDT Unreliable")]
        public ConfigItem RegistryEdtUnreliable { get; set; }

        [DisplayName("RTP Keep Alive Time")]
        public ConfigItem RegistryRtpKeepAlive { get; set; }

        [DisplayName("Jitter Buffer")]
        public ConfigItem RegistryJitterBuffer { get; set; }


        /// <summary>
        /// Server-side capabilities. ServerCamVersion, ServerSupportedDataTrans and
        /// ServerSupportedCodecs reappear in dependency lists beside their Client counterparts
        /// below.
        /// </summary>
        [Category("VDA")]
        [DisplayName("Server Type")]
        [Description("Product type installed on server side")]
        public ConfigItem ServerType { get; set; }

        [DisplayName("Server OS Version")]
        [Description("Server system version number")]
        public ConfigItem ServerOsVersion { get; set; }

        [DisplayName("CAM Version")]
        [Description("Highest supported CAM protocol version")]
        public ConfigItem ServerCamVersion { get; set; }

        [DisplayName("Product Version")]
        [Description("Obrotro Virtual Apps and Desktops product version")]
        public ConfigItem ServerProductVersion { get; set; }

        [DisplayName("Audio Service Build Number")]
        [Description("Internal build version of audio redirection service")]
        public ConfigItem ServerBuildNumber { get; set; }

        [DisplayName("Supported Codec")]
        [Description("Supported audio stream encoding/decoding type on server side")]
        public ConfigItem ServerSupportedCodecs { get; set; }

        [DisplayName("Supported Command Transport")]
        [Description("Supported transport protocol for command data on server side")]
        public ConfigItem ServerSupportedCmdTrans { get; set; }

        [DisplayName("Supported Data Transport")]
        [Description("Supported transport protocol for audio stream data on server side")]
        public ConfigItem ServerSupportedDataTrans { get; set; }


        /// <summary>
        /// Client-side mirror of the VDA group. The shared display names "CAM Version" and "Product
        /// Version" are told apart in dependency labels only by the category prefix stamped on each
        /// ConfigItem.
        /// </summary>
        [Category("Obrotro Workspace App")]
        [DisplayName("Client Platform")]
        [Description("Client platform for workspace app")]
        public ConfigItem ClientType { get; set; }

        [DisplayName("Microphone Redirection")]
        [Description("Allow microphone redirection on client")]
        public ConfigItem ClientAudioInput { get; set; }

        [DisplayName("CAM Version")]
        [Description("Highest supported CAM protocol version")]
        public ConfigItem ClientCamVersion { get; set; }

        [DisplayName("Product Version")]
        [Description("Product version of client workspace app")]
        public ConfigItem ClientProductVersion { get; set; }

        [DisplayName("Supported Codecs")]
        [Description("Supported audio stream encoding/decoding type on client side")]
        public ConfigItem ClientSupportedCodecs { get; set; }

        [DisplayName("Supported Command Transport")]
        [Description("Supported transport protocol for command data on client side")]
        public ConfigItem ClientSupportedCmdTrans { get; set; }

        [DisplayName("Supported Data Transport")]
        [Description("Supported transport protocol for audio stream data on client side")]
        public ConfigItem ClientSupportedDataTrans { get; set; }

        [DisplayName("Echo Cancellation")]
        public ConfigItem ClientEchoCancellation { get; set; }


        /// <summary>
        /// Opens the Session Info tab. Unlike the entries after it, this one is a ConfigItem, the
        /// type PropertyConfigItem casts to; if its value is "Running" or "Stopped", GetItemColor
        /// gives Green or Red.
        /// </summary>
        [TabGroup("Session Info")]
        [Category("Basic Info")]
        [DisplayName("Obrotro Audio Redirection Service")]
        [Description("Running status of Obrotro Audio Redirection Service. Audio session will display error when service is stopped.")]
        public ConfigItem ServiceStatus { get; set; }

        /// <summary>
        /// Each name must be a ConfigItem property of this class. PropertySessionItem skips a name
        /// that matches no property, a null item, or a null ItemValue. Example:
        /// PolicyAudioRedirection wrapped under "Audio Policy" with ItemValue "Enabled" yields
        /// Configuration "Audio Policy - Audio Redirection" and Value "Enabled".
        /// </summary>
        [DisplayName("Audio Redirection")]
        [Description("Current status of client audio redirection in current session")]
        [Dependency("PolicyAudioRedirection")]
        public SessionItem SessionAudioRedirection { get; set; }

        /// <summary>
        /// Two names separated by '|'. PropertySessionItem adds one SessionItemDependency for each
        /// element of the attribute's Dependencies array that resolves, in array order, so this
        /// list can yield zero, one or two entries.
        /// </summary>
        [DisplayName("Microphone Redirection")]
        [Description("Current status of client microphone redirection in current session")]
        [Dependency("PolicyMicrophoneRedirection|ClientAudioInput")]
        public SessionItem SessionMicrophoneRedirection { get; set; }

        [DisplayName("Command Transport")]
        [Description("Transport protocol for control command. Command transport is determined by HDXAdaptiveTransport.")]
        [Dependency("HDXAdaptiveTransport")]
        public SessionItem SessionCommandTransport { get; set; }

        /// <summary>
        /// The longest list is split over two concatenated literals; the '|' at the start of the
        /// second literal keeps PolicyAudioOverUDP apart from the name before it once the literals
        /// are joined.
        /// </summary>
        [DisplayName("Data Transport")]
        [Description("Transport protocol for audio stream data used in current session. Limited support for VDA 2305 and previous version.\n" +
            "1. UDP - UDP transport is the 1st priority options. If Audio over UDP and Audio via RTP policies are set to enabled, UDP " +
            "transport will be set after successfully handshake via UDP.\n" +
            "2. EDT Unreliable - EDT Unreliable is enabled if it's supported on both client and VDA side and Command Transport is set to " +
            "EDT Reliable.\n" +
            "3. EDT Reliable - EDT Reliable is enabled if Command Transport is set to EDT Reliable.\n" +
            "4. TCP - TCP is enabled if Command Transport is set to TCP or session fallback to TCP.")]
        [Dependency("ServerSupportedDataTrans|ClientSupportedDataTrans|PolicyUnreliableTransport|PolicyAudioOverUDP" +
                    "|PolicyRTPAudio|RegistryEdtUnreliable|RegistryAdaptiveAudioUdp")]
        public SessionItem SessionDataTransport { get; set; }

        /// <summary>
        /// Draws on ServerCamVersion and ClientCamVersion, which share the display name "CAM
        /// Version"; their labels differ only through the category each was wrapped with.
        /// </summary>
        [DisplayName("CAM Version")]
        [Description("CAM protocol version negotiated between server and client (Multiple audio device is only supported by CAM V4 and beyond)")]
        [Dependency("PolicyAudioPlugNPlay|ServerCamVersion|ClientCamVersion")]
        public SessionItem SessionCamVersion { get; set; }

        /// <summary>
        /// The only array-typed entry, marked CategoryArray; each DeviceContext element exposes a
        /// computed Category string.
        /// </summary>
        [CategoryArray]
        public DeviceContext[] DevicesContext { get; set; }
    }
    /// <summary>
    /// One audio device's identity plus its ConfigItem and SessionItem values, annotated with the
    /// same attribute scheme the model uses.
    /// </summary>
    public class DeviceContext
    {
        /// <summary>
        /// Read-only and rebuilt on each read. For example, DeviceType "Playback" and DeviceName
        /// "Speakers" give "Playback - Speakers", and a null DeviceType gives " - Speakers".
        /// </summary>
        public string Category { 
            get {
                return DeviceType + " - " + DeviceName;
            } 
        }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }

        [DisplayName("Device ID")]
        [Description("Unique ID of audio device")]
        public ConfigItem DeviceId { get; set; }

        [DisplayName("Device State")]
        [Description("Status of audio device")]
        public ConfigItem DeviceState { get; set; }

        /// <summary>
        /// The names in the Dependency attribute below are properties of PropertyItemControlModel;
        /// DeviceContext itself declares none of them.
        /// </summary>
        [DisplayName("Audio Codec")]
        [Description("Audio codec used for audio redirection" +
            "\n1. Adaptive - Default codec for recording and playback. Adaptive will be used if it's supported by both CWA Client " +
            "and VDA, and the Adaptive Audio policy is enabled.\n" +
            "2. Vorbis - This codec will be used if Audio Quality is set to High and the Adaptive Audio policy is disabled.\n" +
            "3. Speex - This codec will be used if Audio Quality is set to Medium or Low, and the Adaptive Audio policy is disabled.")]
        [Dependency("ServerSupportedCodecs|ClientSupportedCodecs|PolicySoundQuality|PolicyAdaptiveAudio|RegistryAdaptiveAudio")]
        public SessionItem DeviceCodec { set; get; }
    }

    /// <summary>
    /// A pair built by PropertySessionItem: Configuration holds "Category - DisplayName" of a
    /// dependency and Value holds its ItemValue when the pair is built. Assigning a new ItemValue
    /// to the ConfigItem later does not change this string.
    /// </summary>
    public class SessionItemDependency
    {
        public string Configuration { get; set; }

        public string Value { get; set; }
    }
}

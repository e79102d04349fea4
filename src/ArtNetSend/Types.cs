// The layouts behind ArtNetSend's raw offsets (32-bit).
using System.Runtime.InteropServices;

/// <summary>
/// The empty structs with a fixed Size only reserve bytes, and code reaches their fields by byte
/// offset, as the tests do with ActorInfo at +448 and CArtNetPort at +524. Each Size must therefore
/// reach past the highest offset read.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 2232)]
internal struct CArtNetNode { }

[StructLayout(LayoutKind.Sequential, Size = 532)]
internal struct CArtNetPort { }

[StructLayout(LayoutKind.Sequential, Size = 936)]
internal struct PluginInfo { }

[StructLayout(LayoutKind.Sequential, Size = 452)]
internal struct ActorInfo { }

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct IsadoraParameters { }

/// <summary>
/// Host.Set sends type 2 with only text filled in, and switches to type 1 when the text parses as
/// an integer into number.
/// </summary>
internal unsafe struct ValueInfo {
    internal int type;
    internal int number;
    internal sbyte* text;
}

internal struct in_addr { internal uint s_addr; }

internal unsafe struct fd_set { internal fixed int fds_bits[32]; }

internal struct timeval { internal int tv_sec, tv_usec; }

internal struct artnet_node_entry_s { }

internal enum artnet_port_settings_t { ARTNET_ENABLE_INPUT = 0x40, ARTNET_ENABLE_OUTPUT = 0x80 }

internal enum artnet_port_data_code { ARTNET_PORT_DMX = 0 }

internal enum artnet_port_dir_t { ARTNET_INPUT_PORT = 1, ARTNET_OUTPUT_PORT = 2 }

internal enum artnet_ttm_value_t { ARTNET_TTM_DEFAULT = 0xFF }

internal enum artnet_handler_name_t { ARTNET_REPLY_HANDLER = 1 }

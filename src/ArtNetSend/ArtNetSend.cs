/*
 * Sends a 512-channel DMX buffer over Art-Net as a plugin actor, through the libartnet library and
 * libc, and reaches every shared structure through raw byte offsets into malloc'd blocks. Each
 * actor owns a zeroed 936-byte data block that holds its inputs, its DMX buffer and a pointer to a
 * port slot. Activating the actor asks GetPort for a slot on a shared 2232-byte node record, which
 * OpenNode binds to a library node; deactivating hands the slot back through ReleasePort and
 * ReleaseNode. Node records live in sNodes and are shared by actors that ask for the same node
 * type, IP address and sub-net, as long as one of the record's four port slots fits, with a
 * reference count in the first int of both node and slot. PropertyChanged stores input values and
 * calls TransmitArtNet, which sends at most once per interval and otherwise sets a pending flag
 * that HandleMessage retries after polling the node's socket.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.CallingConvention;

internal partial class ArtNetSend {
    /// <summary>
    /// malloc backs NewZeroed; the blocks it returns go back only through the free import below, in
    /// ReleaseNode and DisposeActorData.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "malloc", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* malloc(uint size);

    /// <summary>
    /// CloseNode calls this after the optional artnet_stop and then nulls its stored handle, so a
    /// second CloseNode does not destroy the handle again.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_destroy(void* node);

    /// <summary>
    /// Takes the local IP as a dotted C string, which OpenNode builds with inet_ntoa; verbose is
    /// always passed as 0.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* artnet_new(sbyte* ip, int verbose);

    /// <summary>
    /// Returns a C string in a buffer owned by libc; OpenNode and GetPropertyDisplayValue use the
    /// result at once, before a later call could overwrite it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "inet_ntoa", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* inet_ntoa(in_addr address);

    /// <summary>
    /// HandleReply compares its reply counter against this length.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_nl_get_length(void* nodeList);

    /// <summary>
    /// A zero result makes OpenNode set the started flag, and only that flag lets CloseNode call
    /// artnet_stop later.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_start(void* node);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_subnet_addr(void* node, byte subnet);

    /// <summary>
    /// OpenNode caches this descriptor at node +2220 for the select in ReadNode.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint artnet_get_sd(void* node);

    /// <summary>
    /// ReadNode calls this with a zeroed timeval, so it returns at once and only reports whether
    /// the node's socket has data.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "select", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int select(int nfds, fd_set* readfds, fd_set* writefds, fd_set* exceptfds, timeval* timeout);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_long_name(void* node, sbyte* name);

    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "free", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* block);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_port_type(void* node, int port, artnet_port_settings_t settings, artnet_port_data_code dataCode);

    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "strncpy", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* strncpy(sbyte* dest, sbyte* src, uint count);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_short_name(void* node, sbyte* name);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_stop(void* node);

    /// <summary>
    /// EnablePort calls this after artnet_set_port_type, with the direction chosen by the node
    /// type.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_port_addr(void* node, int port, artnet_port_dir_t dir, byte addr);

    /// <summary>
    /// OpenNode passes a null IP and the default talk-to-me value; the replies that come back reach
    /// ReplyHandler.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_send_poll(void* node, sbyte* ip, artnet_ttm_value_t ttm);

    /// <summary>
    /// ReadNode calls this with timeout 0, and only after select has reported data.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_read(void* node, int timeout);

    /// <summary>
    /// SendDMXToNode walks the list with first and next. Because nl_next takes the list and not an
    /// entry, the list itself must keep the cursor.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe artnet_node_entry_s* artnet_nl_first(void* nodeList);

    /// <summary>
    /// Returns the library's buffer for a port and writes its length through the pointer; HandleDmx
    /// copies from that buffer immediately.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe byte* artnet_read_dmx(void* node, int port, int* length);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe artnet_node_entry_s* artnet_nl_next(void* nodeList);

    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "memmove", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* dest, void* src, uint count);

    /// <summary>
    /// length is a short, which holds the 512 bytes sent here exactly. SendPortDMX passes a null
    /// target, and SendDMXToNode passes a node-list entry.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_send_dmx(void* node, int port, short length, byte* data, artnet_node_entry_s* target);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_disable_port(void* node, int port, artnet_port_dir_t dir);

    [DllImport("artnet", CallingConvention = Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* artnet_get_nl(void* node);

    /// <summary>
    /// The handler is one of the static function pointers made by Proc. data comes back to it as
    /// inRefCon, and OpenNode sets data to the CArtNetNode record, so callbacks can find their
    /// node.
    /// </summary>
    [DllImport("artnet", CallingConvention = Cdecl)]
    internal static extern unsafe int artnet_set_dmx_handler(void* node, void* handler, void* data);

    [DllImport("artnet", CallingConvention = Cdecl)]
    internal static extern unsafe int artnet_set_handler(void* node, artnet_handler_name_t which, void* handler, void* data);

    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "strstr", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* strstr(sbyte* haystack, sbyte* needle);

    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "strncat", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* strncat(sbyte* dest, sbyte* src, uint count);

    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "Sleep", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint milliseconds);

    /// <summary>
    /// Scans the four 532-byte port slots that start at node +88 for one owned by this node with
    /// Art-Net port inPort; slot 2, for example, starts at 88 + 2 * 532 = 1152. The owner test
    /// keeps a free, zeroed slot, whose port byte is also 0, from matching a request for port 0.
    /// </summary>
    internal static unsafe CArtNetPort* FindPort(CArtNetNode* node, byte inPort) {
        for (uint index = 0u; index < 4u; index++) {
            byte* port = (byte*)node + 88 + index * 532u;
            // Slot +4 holds the owner node and is null while the slot is free; slot +8 holds the
            // Art-Net port address.
            if (*(CArtNetNode**)(port + 4) == node && *(port + 8) == inPort) {
                return (CArtNetPort*)port;
            }
        }
        return null;
    }

    /// <summary>
    /// Claims the first slot with a null owner for inPort and enables it. Returns null when inPort
    /// already has a slot or when all four slots are taken, so a caller that wants an existing slot
    /// must use FindPort.
    /// </summary>
    internal static unsafe CArtNetPort* AddPort(CArtNetNode* node, byte inPort) {
        if (FindPort(node, inPort) == null) {
            for (uint index = 0u; index < 4u; index++) {
                byte* port = (byte*)node + 88 + index * 532u;
                if (*(CArtNetNode**)(port + 4) == null) {
                    InitPort((CArtNetPort*)port, node, inPort);
                    return (CArtNetPort*)port;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Checks each slot's owner pointer at node +92, +624, +1156 and +1688 (88 + 4 + k * 532). With
    /// owners in slots 0 and 2 the count goes 4, 3, 2, so the result is true.
    /// </summary>
    internal static unsafe bool HasFreePort(CArtNetNode* node) {
        int freePorts = 4;
        if (*(void**)((byte*)node + 92) != null) {
            freePorts = 3;
        }
        if (*(void**)((byte*)node + 624) != null) {
            freePorts = freePorts - 1;
        }
        if (*(void**)((byte*)node + 1156) != null) {
            freePorts = freePorts - 1;
        }
        if (*(void**)((byte*)node + 1688) != null) {
            freePorts = freePorts - 1;
        }
        return freePorts > 0;
    }

    /// <summary>
    /// The library calls this for received DMX. A null inRefCon is ignored and the result is 0.
    /// </summary>
    internal static unsafe int DmxHandler(void* inNode, int inPort, void* inRefCon) {
        if (inRefCon != null) {
            return HandleDmx((CArtNetNode*)inRefCon, inNode, inPort);
        }
        return 0;
    }

    /// <summary>
    /// Same pattern for poll replies, passed on to HandleReply with the node record taken from
    /// inRefCon.
    /// </summary>
    internal static unsafe int ReplyHandler(void* inNode, void* inPacket, void* inRefCon) {
        if (inRefCon != null) {
            return HandleReply((CArtNetNode*)inRefCon, inNode, inPacket);
        }
        return 0;
    }

    /// <summary>
    /// Counts replies at node +2228, which GetPropertyDisplayValue shows as nodes answered. The
    /// counter rises by one per reply only while it differs from the library's node-list length:
    /// with a list of 3 and a count of 3, a further reply leaves it at 3.
    /// </summary>
    internal static unsafe int HandleReply(CArtNetNode* node, void* inNode, void* inPacket) {
        void* nodeList = artnet_get_nl(inNode);
        int replyCount = *(int*)((byte*)node + 2228);
        if (replyCount == artnet_nl_get_length(nodeList)) {
            return 0;
        }
        *(int*)((byte*)node + 2228) = replyCount + 1;
        return 0;
    }

    /// <summary>
    /// Sends only to the first entry in the library's node list whose long name equals inLongName.
    /// With no library node, no list or no matching name, nothing is sent and the caller is not
    /// told.
    /// </summary>
    internal static unsafe void SendDMXToNode(CArtNetNode* node, sbyte* inLongName, byte inPortIndex0, byte* inDMXData, uint inDMXDataLen) {
        void* artNetNode = *(void**)((byte*)node + 2216);
        if (artNetNode == null) {
            return;
        }
        void* nodeList = artnet_get_nl(artNetNode);
        if (nodeList == null) {
            return;
        }
        artnet_node_entry_s* entry = artnet_nl_first(nodeList);
        while (entry != null) {
            // The entry's long name sits at +32 inside the library's node entry.
            sbyte* entryName = (sbyte*)((byte*)entry + 32);
            int index = 0;
            // Compares the two C strings byte by byte. The loop stops at the first difference or
            // at a shared terminator, and the test after it is true only when both strings ended
            // together. For Lamp against Lamp2 it stops at index 4 with 0 against '2', so there is
            // no match.
            while (entryName[index] == inLongName[index] && entryName[index] != 0) {
                index++;
            }
            if (entryName[index] == inLongName[index]) {
                // inPortIndex0 is the slot index, used as the library port number.
                artnet_send_dmx(artNetNode, inPortIndex0, (short)inDMXDataLen, inDMXData, entry);
                return;
            }
            entry = artnet_nl_next(nodeList);
        }
    }

    /// <summary>
    /// Stops the library node only if OpenNode marked it started at node +2224, and clears that
    /// mark when artnet_stop succeeds. The node is then destroyed either way, the handle set to
    /// null and the socket at +2220 set to -1, so a repeated call does nothing.
    /// </summary>
    internal static unsafe void CloseNode(CArtNetNode* node) {
        void* artNetNode = *(void**)((byte*)node + 2216);
        if (artNetNode != null) {
            if (*((byte*)node + 2224) != 0 && artnet_stop(artNetNode) == 0) {
                *((byte*)node + 2224) = 0;
            }
            artnet_destroy(artNetNode);
            *(void**)((byte*)node + 2216) = null;
            *(int*)((byte*)node + 2220) = -1;
        }
    }

    /// <summary>
    /// Configures library port inPortIndex from the node type at node +4: type 1 as a DMX output
    /// and type 2 as a DMX input; any other type changes nothing. If setting the port type fails,
    /// the address and status are left as they were.
    /// </summary>
    internal static unsafe void EnablePort(CArtNetNode* node, byte inPortIndex, byte inArtNetPort) {
        int nodeType = *(int*)((byte*)node + 4);
        if (nodeType == 1) {
            if (artnet_set_port_type(*(void**)((byte*)node + 2216), inPortIndex, artnet_port_settings_t.ARTNET_ENABLE_OUTPUT, artnet_port_data_code.ARTNET_PORT_DMX) != 0) {
                return;
            }
        } else if (nodeType == 2) {
            if (artnet_set_port_type(*(void**)((byte*)node + 2216), inPortIndex, artnet_port_settings_t.ARTNET_ENABLE_INPUT, artnet_port_data_code.ARTNET_PORT_DMX) != 0) {
                return;
            }
        }
        // Sets the port address, then patches the port's status byte at a fixed offset inside the
        // library's own node, with a stride of 1592 per output port and 24 per input port. The
        // 0x80 bit is set and 0x08 is cleared, so a status of 0x08 becomes 0x80.
        void* artNetNode = *(void**)((byte*)node + 2216);
        if (nodeType == 1) {
            artnet_set_port_addr(artNetNode, inPortIndex, artnet_port_dir_t.ARTNET_OUTPUT_PORT, inArtNetPort);
            byte* status = (byte*)artNetNode + inPortIndex * 1592 + 475;
            *status = (byte)((*status | PORT_STATUS_ACT_MASK) & ~PORT_STATUS_DISABLED_MASK);
        } else if (nodeType == 2) {
            artnet_set_port_addr(artNetNode, inPortIndex, artnet_port_dir_t.ARTNET_INPUT_PORT, inArtNetPort);
            byte* status = (byte*)artNetNode + inPortIndex * 24 + 375;
            *status = (byte)((*status | PORT_STATUS_ACT_MASK) & ~PORT_STATUS_DISABLED_MASK);
        }
    }

    /// <summary>
    /// Mirrors EnablePort: it disables the library port in the direction the node type picks and
    /// flips the same status byte back, so 0x80 becomes 0x08. Only types 1 and 2 do anything.
    /// </summary>
    internal static unsafe void DisablePort(CArtNetNode* node, byte inPortIndex) {
        void* artNetNode = *(void**)((byte*)node + 2216);
        int nodeType = *(int*)((byte*)node + 4);
        if (nodeType == 1) {
            artnet_disable_port(artNetNode, inPortIndex, artnet_port_dir_t.ARTNET_OUTPUT_PORT);
            byte* status = (byte*)artNetNode + inPortIndex * 1592 + 475;
            *status = (byte)((*status & ~PORT_STATUS_ACT_MASK) | PORT_STATUS_DISABLED_MASK);
        } else if (nodeType == 2) {
            artnet_disable_port(artNetNode, inPortIndex, artnet_port_dir_t.ARTNET_INPUT_PORT);
            byte* status = (byte*)artNetNode + inPortIndex * 24 + 375;
            *status = (byte)((*status & ~PORT_STATUS_ACT_MASK) | PORT_STATUS_DISABLED_MASK);
        }
    }

    /// <summary>
    /// Undoes one GetPort call. The slot's count drops, and at zero the library port is disabled
    /// and the owner cleared, so FindPort and HasFreePort see the slot as free. Whenever the slot
    /// has an owner, one node reference is also dropped, matching the node count that GetPort
    /// raised along with the slot count.
    /// </summary>
    internal static unsafe void ReleasePort(CArtNetPort* port) {
        CArtNetNode* owner = *(CArtNetNode**)((byte*)port + 4);
        if (owner != null) {
            // A port's +0 counts the actors holding it, as a node's does.
            *(int*)port = *(int*)port - 1;
            if (*(int*)port == 0) {
                DisablePort(owner, *((byte*)port + 9));
                *(CArtNetNode**)((byte*)port + 4) = null;
            }
            ReleaseNode(owner);
        }
    }

    /// <summary>
    /// Reports the owning node's details and returns false when the slot has no owner, leaving the
    /// outputs unwritten.
    /// </summary>
    internal static unsafe bool GetPortInfo(CArtNetPort* port, byte* outIPAddress4Bytes, ushort* outSubNet, byte* outPorts, byte* outPortEnable, sbyte* outName256Bytes) {
        CArtNetNode* owner = *(CArtNetNode**)((byte*)port + 4);
        if (owner != null) {
            return GetNodeInfo(owner, outIPAddress4Bytes, outSubNet, outPorts, outPortEnable, outName256Bytes);
        }
        return false;
    }

    /// <summary>
    /// Sends to one named node through the slot's owner, using the slot index at +9 as the library
    /// port.
    /// </summary>
    internal static unsafe void SendPortDMXToNode(CArtNetPort* port, sbyte* inLongName, byte* inDMXData, uint inDMXDataLen) {
        CArtNetNode* owner = *(CArtNetNode**)((byte*)port + 4);
        if (owner != null) {
            SendDMXToNode(owner, inLongName, *((byte*)port + 9), inDMXData, inDMXDataLen);
        }
    }

    /// <summary>
    /// Every actor gets the same static definition string; neither argument is read.
    /// </summary>
    internal static unsafe sbyte* GetParameterString(IsadoraParameters* ip, ActorInfo* inActorInfo) {
        return sPropertyDefinitionString;
    }

    /// <summary>
    /// The actor data at ActorInfo +304 holds the port at +916, the last send time at +932, the
    /// interval at +396 and the 512-byte DMX buffer at +400; the time compared against them is read
    /// from ip +16.
    /// </summary>
    internal static unsafe void TransmitArtNet(IsadoraParameters* ip, ActorInfo* inActorInfo) {
        PluginInfo* info = *(PluginInfo**)((byte*)inActorInfo + 304);
        CArtNetPort* port = *(CArtNetPort**)((byte*)info + 916);
        int now = *(int*)((byte*)ip + 16);
        // The unsigned difference gives the time since the last send and stays correct across int
        // wrap-around. With a last send of 90 and an interval of 25, a time of 100 gives 10 and
        // sets the pending flag at +928, while 115 gives 25 and sends. With no port the flag is
        // set as well.
        if (port != null && (uint)(now - *(int*)((byte*)info + 932)) >= (uint)(*(int*)((byte*)info + 396))) {
            sbyte* targetName = (sbyte*)((byte*)info + 264);
            // An empty target name at +264 sends through the slot with no target entry; otherwise
            // only the node with that long name receives the data. All 512 channels go out on
            // every send.
            if (*targetName == 0) {
                SendPortDMX(port, (byte*)info + 400, 512u);
            } else {
                SendPortDMXToNode(port, targetName, (byte*)info + 400, 512u);
            }
            *(int*)((byte*)info + 932) = now;
            *((byte*)info + 928) = 0;
        } else {
            *((byte*)info + 928) = 1;
        }
    }

    /// <summary>
    /// Maps one hex digit of either case to 0-15, so 'B' gives 11. Any other char, including the
    /// terminator, returns false and leaves outNybble unwritten, which ends the hex loop in
    /// PropertyChanged.
    /// </summary>
    internal static unsafe bool HexCharToNybble(sbyte c, byte* outNybble) {
        if (c >= '0' && c <= '9') {
            *outNybble = (byte)(c - '0');
            return true;
        }
        if (c >= 'a' && c <= 'f') {
            *outNybble = (byte)(c - 'a' + 10);
            return true;
        }
        if (c >= 'A' && c <= 'F') {
            *outNybble = (byte)(c - 'A' + 10);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills the actor descriptor: the name pointer at +24, fixed integers at +0 and +8, 256 at
    /// +12, and the Proc-made function pointers at fixed offsets. The ints in between are zeroed
    /// explicitly, because outActorParams is not cleared here.
    /// </summary>
    internal static unsafe void GetActorInfo(void* inParam, ActorInfo* outActorParams) {
        byte* info = (byte*)outActorParams;
        *(void**)(info + 24) = sActorName;
        *(int*)info = 1668246893;
        *(int*)(info + 8) = 1095652174;
        *(int*)(info + 12) = 256;
        *(void**)(info + 320) = (void*)sCreateActorProc;
        *(void**)(info + 324) = (void*)sDisposeActorProc;
        *(void**)(info + 328) = (void*)sActivateActorProc;
        *(void**)(info + 332) = (void*)sGetParameterStringProc;
        *(void**)(info + 336) = (void*)sGetHelpStringProc;
        *(void**)(info + 344) = (void*)sPropertyChangedProc;
        *(int*)(info + 348) = 0;
        *(int*)(info + 352) = 0;
        *(int*)(info + 356) = 0;
        *(int*)(info + 360) = 0;
        *(void**)(info + 368) = (void*)sGetPropertyDisplayValueProc;
        *(void**)(info + 372) = (void*)sPropertyTypeChangedProc;
        *(int*)(info + 376) = 0;
        *(void**)(info + 416) = (void*)sHandleMessageProc;
        *(void**)(info + 448) = (void*)sDisposeActorDataProc;
    }

    /// <summary>
    /// EnablePort sets this bit and DisablePort clears it.
    /// </summary>
    internal const int PORT_STATUS_ACT_MASK = 0x80;

    /// <summary>
    /// The reverse of the bit above: DisablePort sets this one and EnablePort clears it.
    /// </summary>
    internal const int PORT_STATUS_DISABLED_MASK = 0x08;

    // The open nodes (CArtNetNode*).
    internal static readonly List<IntPtr> sNodes = new List<IntPtr>();

    /// <summary>
    /// Allocated once with StringToHGlobalAnsi and never freed. It serves as the actor name, the
    /// library short name and the source of each node's long name.
    /// </summary>
    internal static unsafe readonly sbyte* sActorName = (sbyte*)Marshal.StringToHGlobalAnsi("ArtNet Send");

    // One line an input: direction, name, type, default.
    internal static unsafe readonly sbyte* sPropertyDefinitionString = (sbyte*)Marshal.StringToHGlobalAnsi(
        "input ip text 127.0.0.1\n" +
        "input subnet number 0\n" +
        "input port number 0\n" +
        "input target text\n" +
        "input interval number 25\n" +
        "input channel number 1\n" +
        "input data mutable 0\n");

    /// <summary>
    /// Index 0 describes the actor, and 1 to 7 follow the inputs in definition order, so
    /// GetHelpString can use the 1-based property index unchanged.
    /// </summary>
    internal static readonly string[] sHelpStrings = {
        "Sends DMX512 values over Art-Net.",
        "Local IP address.",
        "Art-Net sub-net.",
        "Art-Net port (universe).",
        "Long name of the node to send to; empty broadcasts.",
        "Least ms between two sends.",
        "First channel (1-512) that data sets.",
        "A number sets the channel; text, two hex digits a channel from there on."
    };

    /// <summary>
    /// Native callback signatures, all cdecl; each static IntPtr below wraps one method through
    /// Proc.
    /// </summary>
    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int ActorProc(IsadoraParameters* ip, ActorInfo* inActorInfo);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int ActivateActorProc(IsadoraParameters* ip, ActorInfo* inActorInfo, int inActivate);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate sbyte* GetParameterStringProc(IsadoraParameters* ip, ActorInfo* inActorInfo);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int GetHelpStringProc(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, sbyte* outHelpString, int inMaxLen);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int PropertyChangedProc(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, ValueInfo* inValue, int inInitialValue);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int GetPropertyDisplayValueProc(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, ValueInfo* inValue, sbyte* outDisplayValue, int inMaxLen);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int PropertyTypeChangedProc(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, ValueInfo* inValue);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate void HandleMessageProc(IsadoraParameters* ip, int inMessage, void* inData, void* inRefCon);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate void DisposeActorDataProc(IsadoraParameters* ip, void* inActorData);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int DmxHandlerProc(void* inNode, int inPort, void* inRefCon);

    [UnmanagedFunctionPointer(Cdecl)]
    internal unsafe delegate int ReplyHandlerProc(void* inNode, void* inPacket, void* inRefCon);

    // A function pointer for native code; the delegate is kept alive.
    internal static IntPtr Proc(Delegate proc) {
        // The handle is never freed, so the delegate and its function pointer stay valid for the
        // life of the process, whenever native code calls them.
        GCHandle.Alloc(proc);
        return Marshal.GetFunctionPointerForDelegate(proc);
    }

    /// <summary>
    /// Created once during static initialization; GetActorInfo and OpenNode hand these pointers to
    /// native code.
    /// </summary>
    internal static unsafe readonly IntPtr sCreateActorProc = Proc(new ActorProc(CreateActor));
    internal static unsafe readonly IntPtr sDisposeActorProc = Proc(new ActorProc(DisposeActor));
    internal static unsafe readonly IntPtr sActivateActorProc = Proc(new ActivateActorProc(ActivateActor));
    internal static unsafe readonly IntPtr sGetParameterStringProc = Proc(new GetParameterStringProc(GetParameterString));
    internal static unsafe readonly IntPtr sGetHelpStringProc = Proc(new GetHelpStringProc(GetHelpString));
    internal static unsafe readonly IntPtr sPropertyChangedProc = Proc(new PropertyChangedProc(PropertyChanged));
    internal static unsafe readonly IntPtr sGetPropertyDisplayValueProc = Proc(new GetPropertyDisplayValueProc(GetPropertyDisplayValue));
    internal static unsafe readonly IntPtr sPropertyTypeChangedProc = Proc(new PropertyTypeChangedProc(PropertyTypeChanged));
    internal static unsafe readonly IntPtr sHandleMessageProc = Proc(new HandleMessageProc(HandleMessage));
    internal static unsafe readonly IntPtr sDisposeActorDataProc = Proc(new DisposeActorDataProc(DisposeActorData));
    internal static unsafe readonly IntPtr sDmxHandlerProc = Proc(new DmxHandlerProc(DmxHandler));
    internal static unsafe readonly IntPtr sReplyHandlerProc = Proc(new ReplyHandlerProc(ReplyHandler));

    /// <summary>
    /// The zeros matter to callers. A fresh node has count 0, no started flag and free slots with
    /// null owners. Fresh actor data has no port, no pending send and a last send time of 0.
    /// </summary>
    internal static unsafe byte* NewZeroed(uint size) {
        byte* block = (byte*)malloc(size);
        for (uint index = 0u; index < size; index++) {
            block[index] = 0;
        }
        return block;
    }

    /// <summary>
    /// Records the owner and Art-Net port, then derives the slot index from the slot's distance to
    /// node +88: a slot at +88 + 1064 gives 1064 / 532 = 2. The slot's count stays 0; GetPort
    /// raises it.
    /// </summary>
    internal static unsafe void InitPort(CArtNetPort* port, CArtNetNode* node, byte inPort) {
        *(CArtNetNode**)((byte*)port + 4) = node;
        *((byte*)port + 8) = inPort;
        *((byte*)port + 9) = (byte)(((byte*)port - ((byte*)node + 88)) / 532);
        EnablePort(node, *((byte*)port + 9), inPort);
    }

    /// <summary>
    /// Finds or creates a slot for a node type, IP, sub-net and Art-Net port. The first node that
    /// matches the first three and has either a slot for inPort or a free slot is used, and both
    /// its count and the slot's count go up by one.
    /// </summary>
    internal static unsafe CArtNetPort* GetPort(in_addr inAddress, byte inSubNet, byte inPort, int inNodeType) {
        foreach (IntPtr entry in sNodes) {
            CArtNetNode* node = (CArtNetNode*)entry;
            if (*(int*)((byte*)node + 4) == inNodeType && *(uint*)((byte*)node + 8) == inAddress.s_addr && *((byte*)node + 12) == inSubNet) {
                CArtNetPort* port = FindPort(node, inPort);
                if (port == null && HasFreePort(node)) {
                    port = AddPort(node, inPort);
                }
                if (port != null) {
                    *(int*)node = *(int*)node + 1;
                    *(int*)port = *(int*)port + 1;
                    return port;
                }
            }
        }
        // When no node fits, a zeroed record is opened and added. A fifth distinct port on the
        // same address and sub-net therefore gets a second record with its own library node.
        byte* newNode = NewZeroed(2232u);
        *(int*)(newNode + 4) = inNodeType;
        *(in_addr*)(newNode + 8) = inAddress;
        *(newNode + 12) = inSubNet;
        OpenNode((CArtNetNode*)newNode);
        sNodes.Add((IntPtr)newNode);
        // The repeated search finds the new record with all four slots free, and raises its count
        // from 0 to 1.
        return GetPort(inAddress, inSubNet, inPort, inNodeType);
    }

    /// <summary>
    /// Creates the library node for the stored IP, names it, sets the sub-net and registers both
    /// handlers with this record as their data. The socket is cached whether or not artnet_start
    /// succeeded; the started flag at +2224 records success for CloseNode. The poll is sent last,
    /// after the reply handler is in place.
    /// </summary>
    internal static unsafe void OpenNode(CArtNetNode* node) {
        void* artNetNode = artnet_new(inet_ntoa(*(in_addr*)((byte*)node + 8)), 0);
        *(void**)((byte*)node + 2216) = artNetNode;
        // At most 63 bytes of the actor name go to node +16, and the zeroed record keeps the copy
        // terminated before the slots at +88.
        strncpy((sbyte*)node + 16, sActorName, 63u);
        artnet_set_short_name(artNetNode, sActorName);
        artnet_set_long_name(artNetNode, (sbyte*)node + 16);
        artnet_set_subnet_addr(artNetNode, *((byte*)node + 12));
        artnet_set_dmx_handler(artNetNode, (void*)sDmxHandlerProc, node);
        artnet_set_handler(artNetNode, artnet_handler_name_t.ARTNET_REPLY_HANDLER, (void*)sReplyHandlerProc, node);
        if (artnet_start(artNetNode) == 0) {
            *((byte*)node + 2224) = 1;
        }
        *(int*)((byte*)node + 2220) = (int)artnet_get_sd(artNetNode);
        artnet_send_poll(artNetNode, null, artnet_ttm_value_t.ARTNET_TTM_DEFAULT);
    }

    /// <summary>
    /// Drops one reference. At zero or below, the library node is closed, the record removed from
    /// sNodes and freed, so no slot pointer into it may still be held.
    /// </summary>
    internal static unsafe void ReleaseNode(CArtNetNode* node) {
        *(int*)node = *(int*)node - 1;
        if (*(int*)node > 0) {
            return;
        }
        CloseNode(node);
        sNodes.Remove((IntPtr)node);
        free(node);
    }

    /// <summary>
    /// Polls without waiting: select gets a zero timeout, and artnet_read runs only when the socket
    /// has data.
    /// </summary>
    internal static unsafe void ReadNode(CArtNetNode* node) {
        int socket = *(int*)((byte*)node + 2220);
        fd_set readSet = new fd_set();
        timeval timeout = new timeval();
        // The fd_set is indexed in 32-bit words: socket 37 sets bit 5 of word 1.
        readSet.fds_bits[socket / 32] |= 1 << (socket % 32);
        if (select(socket + 1, &readSet, null, null, &timeout) > 0) {
            artnet_read(*(void**)((byte*)node + 2216), 0);
        }
    }

    /// <summary>
    /// inPort is used as the slot index. The library's data for that port is copied into the slot
    /// buffer at +12 and its length kept at +524; nothing changes when the library returns no data.
    /// </summary>
    internal static unsafe int HandleDmx(CArtNetNode* node, void* inNode, int inPort) {
        byte* port = (byte*)node + 88 + inPort * 532;
        int length;
        byte* data = artnet_read_dmx(inNode, inPort, &length);
        if (data != null) {
            memmove(port + 12, data, (uint)length);
            *(int*)(port + 524) = length;
        }
        return 0;
    }

    /// <summary>
    /// Sends through the owner's library node on the slot's port with a null target entry; a slot
    /// with no owner sends nothing.
    /// </summary>
    internal static unsafe void SendPortDMX(CArtNetPort* port, byte* inDMXData, uint inDMXDataLen) {
        CArtNetNode* owner = *(CArtNetNode**)((byte*)port + 4);
        if (owner != null) {
            artnet_send_dmx(*(void**)((byte*)owner + 2216), *((byte*)port + 9), (short)inDMXDataLen, inDMXData, null);
        }
    }

    /// <summary>
    /// Copies the IP, the sub-net, each slot's Art-Net port and whether each slot has an owner,
    /// plus up to 256 bytes of the long name. It always returns true.
    /// </summary>
    internal static unsafe bool GetNodeInfo(CArtNetNode* node, byte* outIPAddress4Bytes, ushort* outSubNet, byte* outPorts, byte* outPortEnable, sbyte* outName256Bytes) {
        *(uint*)outIPAddress4Bytes = *(uint*)((byte*)node + 8);
        *outSubNet = *((byte*)node + 12);
        for (uint index = 0u; index < 4u; index++) {
            byte* port = (byte*)node + 88 + index * 532u;
            outPorts[index] = *(port + 8);
            outPortEnable[index] = (byte)(*(void**)(port + 4) != null ? 1 : 0);
        }
        strncpy(outName256Bytes, (sbyte*)node + 16, 256u);
        return true;
    }

    /// <summary>
    /// Copies at most inMaxLen - 1 chars, each cut to its low byte, and always writes a terminator,
    /// so "abcdef" with inMaxLen 4 gives "abc". inMaxLen must be at least 1.
    /// </summary>
    internal static unsafe void WriteText(string inText, sbyte* outText, int inMaxLen) {
        int index = 0;
        for (; index < inText.Length && index < inMaxLen - 1; index++) {
            outText[index] = (sbyte)inText[index];
        }
        outText[index] = 0;
    }

    /// <summary>
    /// Gives the actor a zeroed 936-byte data block at ActorInfo +304.
    /// </summary>
    internal static unsafe int CreateActor(IsadoraParameters* ip, ActorInfo* inActorInfo) {
        *(byte**)((byte*)inActorInfo + 304) = NewZeroed(936u);
        return 0;
    }

    /// <summary>
    /// Disposal is handled as deactivation, which releases any held port; DisposeActorData frees
    /// the block itself.
    /// </summary>
    internal static unsafe int DisposeActor(IsadoraParameters* ip, ActorInfo* inActorInfo) {
        return ActivateActor(ip, inActorInfo, 0);
    }

    internal static unsafe void DisposeActorData(IsadoraParameters* ip, void* inActorData) {
        free(inActorData);
    }

    /// <summary>
    /// Activation asks GetPort for a type-2 slot from the stored IP, sub-net and port, each int cut
    /// to a byte, so port 300 becomes 44. Deactivation releases the held port and clears the
    /// pointer, and does nothing when no port is held.
    /// </summary>
    internal static unsafe int ActivateActor(IsadoraParameters* ip, ActorInfo* inActorInfo, int inActivate) {
        byte* info = *(byte**)((byte*)inActorInfo + 304);
        CArtNetPort* port = *(CArtNetPort**)(info + 916);
        if (inActivate != 0) {
            *(CArtNetPort**)(info + 916) = GetPort(*(in_addr*)info, (byte)*(int*)(info + 4), (byte)*(int*)(info + 8), 2);
        } else if (port != null) {
            ReleasePort(port);
            *(CArtNetPort**)(info + 916) = null;
        }
        return 0;
    }

    /// <summary>
    /// The unsigned compare rejects negative indices and any past the eight help strings; nothing
    /// is written for those.
    /// </summary>
    internal static unsafe int GetHelpString(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, sbyte* outHelpString, int inMaxLen) {
        if ((uint)inPropertyIndex1 < (uint)sHelpStrings.Length) {
            WriteText(sHelpStrings[inPropertyIndex1], outHelpString, inMaxLen);
        }
        return 0;
    }

    /// <summary>
    /// Stores one input by its 1-based index: 1 is the IP at +0, 2 the sub-net at +4, 3 the port at
    /// +8, 4 the target name at +264, 5 the interval at +396, 6 the start channel at +12, and 7 the
    /// DMX data.
    /// </summary>
    internal static unsafe int PropertyChanged(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, ValueInfo* inValue, int inInitialValue) {
        byte* info = *(byte**)((byte*)inActorInfo + 304);
        int number = *(int*)((byte*)inValue + 4);
        sbyte* text = *(sbyte**)((byte*)inValue + 8);
        // The start channel is 1-based, so channel 1 gives buffer index 0. A value of 0, or
        // anything over 512, fails the unsigned range tests below.
        int channel = *(int*)(info + 12) - 1;
        byte high;
        byte low;
        System.Net.IPAddress address;
        // IP text that does not parse leaves the stored address unchanged. The parsed bytes land
        // in memory in address order, the layout GetPort reads as an in_addr.
        if (inPropertyIndex1 == 1 && System.Net.IPAddress.TryParse(new string(text), out address)) {
            *(int*)info = BitConverter.ToInt32(address.GetAddressBytes(), 0);
        } else if (inPropertyIndex1 == 2 || inPropertyIndex1 == 3) {
            *(int*)(info + 4 * (inPropertyIndex1 - 1)) = number;
        } else if (inPropertyIndex1 == 4) {
            strncpy((sbyte*)info + 264, text, 131u);
        } else if (inPropertyIndex1 == 5) {
            *(int*)(info + 396) = number;
        } else if (inPropertyIndex1 == 6) {
            *(int*)(info + 12) = number;
        } else if (inPropertyIndex1 == 7) {
            // A number value (type tag 1) sets only the start channel.
            if (*(int*)inValue == 1 && (uint)channel < 512u) {
                info[400 + channel] = (byte)number;
            }
            // A text value (type tag 2) is read as hex pairs from the start channel on, so "FF80"
            // at channel 1 sets index 0 to 255 and index 1 to 128. The loop stops at the first
            // non-hex char, the terminator or channel 512, and a lone trailing digit is ignored.
            while (*(int*)inValue == 2 && (uint)channel < 512u && HexCharToNybble(text[0], &high) && HexCharToNybble(text[1], &low)) {
                info[400 + channel] = (byte)(high << 4 | low);
                channel++;
                text += 2;
            }
            // Every data change tries to send; a send held back by the interval is left pending.
            TransmitArtNet(ip, inActorInfo);
        }
        // Changing the IP, sub-net or port while a port is held rebinds the actor by release then
        // get. This may close the old node if this actor was its last user.
        if (inPropertyIndex1 <= 3 && *(void**)(info + 916) != null) {
            ActivateActor(ip, inActorInfo, 0);
            ActivateActor(ip, inActorInfo, 1);
        }
        return 0;
    }

    internal static unsafe int PropertyTypeChanged(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, ValueInfo* inValue) {
        return PropertyChanged(ip, inActorInfo, inPropertyIndex1, inValue, 0);
    }

    /// <summary>
    /// Shows the port input as the bound address and the slot's Art-Net port, and the target input
    /// as the reply count. The result is 1 when a value was written and 0 otherwise.
    /// </summary>
    internal static unsafe int GetPropertyDisplayValue(IsadoraParameters* ip, ActorInfo* inActorInfo, int inPropertyIndex1, ValueInfo* inValue, sbyte* outDisplayValue, int inMaxLen) {
        CArtNetPort* port = *(CArtNetPort**)(*(byte**)((byte*)inActorInfo + 304) + 916);
        // IP address, then the 4 port addresses, then whether each port is used.
        byte* node = stackalloc byte[12];
        ushort subNet;
        sbyte* name = stackalloc sbyte[256];
        if (inPropertyIndex1 == 3 && port != null && GetPortInfo(port, node, &subNet, node + 4, node + 8, name)) {
            // node[4 + slot index] is this slot's Art-Net port among the four that GetPortInfo
            // filled in.
            WriteText(new string(inet_ntoa(*(in_addr*)node)) + " sub-net " + subNet + " port " + node[4 + *((byte*)port + 9)], outDisplayValue, inMaxLen);
            return 1;
        }
        if (inPropertyIndex1 == 4 && port != null) {
            // Reads the reply counter that HandleReply keeps at +2228 of the owning node.
            WriteText(*(int*)((byte*)*(CArtNetNode**)((byte*)port + 4) + 2228) + " nodes answered", outDisplayValue, inMaxLen);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// inRefCon is taken as the actor's ActorInfo. Each message polls the node's socket, which can
    /// deliver DMX and replies, and retries a send that TransmitArtNet left pending; that send
    /// still goes out only once the interval has passed.
    /// </summary>
    internal static unsafe void HandleMessage(IsadoraParameters* ip, int inMessage, void* inData, void* inRefCon) {
        byte* info = *(byte**)((byte*)inRefCon + 304);
        CArtNetPort* port = *(CArtNetPort**)(info + 916);
        if (port != null) {
            ReadNode(*(CArtNetNode**)((byte*)port + 4));
            if (*(info + 928) != 0) {
                TransmitArtNet(ip, (ActorInfo*)inRefCon);
            }
        }
    }
}

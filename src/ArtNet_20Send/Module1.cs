internal partial class Module1 {
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_destroy(void* p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* artnet_new(sbyte* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* inet_ntoa(in_addr p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_nl_get_length(void* p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_start(void* p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_subnet_addr(void* p0, byte p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint artnet_get_sd(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int select(int p0, fd_set* p1, fd_set* p2, fd_set* p3, timeval* p4);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_long_name(void* p0, sbyte* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_port_type(void* p0, int p1, artnet_port_settings_t p2, artnet_port_data_code p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* strncpy(sbyte* p0, sbyte* p1, uint p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_short_name(void* p0, sbyte* p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_stop(void* p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_set_port_addr(void* p0, int p1, artnet_port_dir_t p2, byte p3);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_send_poll(void* p0, sbyte* p1, artnet_ttm_value_t p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_read(void* p0, int p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe artnet_node_entry_s* artnet_nl_first(void* p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe byte* artnet_read_dmx(void* p0, int p1, int* p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe artnet_node_entry_s* artnet_nl_next(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_send_dmx(void* p0, int p1, short p2, byte* p3, artnet_node_entry_s* p4);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int artnet_disable_port(void* p0, int p1, artnet_port_dir_t p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* artnet_get_nl(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* strstr(sbyte* p0, sbyte* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* strncat(sbyte* p0, sbyte* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    internal static unsafe CArtNetPort* FindPort(CArtNetNode* node, byte inPort) {
        for (uint index = 0u; index < 4u; index++) {
            byte* port = (byte*)node + 88 + index * 532u;
            if (*(CArtNetNode**)(port + 4) == node && *(port + 8) == inPort) {
                return (CArtNetPort*)port;
            }
        }
        return null;
    }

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

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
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

    internal static unsafe int DmxHandler(void* inNode, int inPort, void* inRefCon) {
        if (inRefCon != null) {
            return HandleDmx((CArtNetNode*)inRefCon, inNode, inPort);
        }
        return 0;
    }

    internal static unsafe int ReplyHandler(void* inNode, void* inPacket, void* inRefCon) {
        if (inRefCon != null) {
            return HandleReply((CArtNetNode*)inRefCon, inNode, inPacket);
        }
        return 0;
    }

    internal static unsafe int HandleReply(CArtNetNode* node, void* inNode, void* inPacket) {
        void* nodeList = artnet_get_nl(inNode);
        int replyCount = *(int*)((byte*)node + 2228);
        if (replyCount == artnet_nl_get_length(nodeList)) {
            return 0;
        }
        if (replyCount == 0) {
            *(int*)((byte*)node + 2228) = 1;
        } else {
            *(int*)((byte*)node + 2228) = replyCount + 1;
        }
        return 0;
    }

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
            sbyte* entryName = (sbyte*)((byte*)entry + 32);
            int index = 0;
            while (entryName[index] == inLongName[index] && entryName[index] != 0) {
                index++;
            }
            if (entryName[index] == inLongName[index]) {
                artnet_send_dmx(artNetNode, inPortIndex0, (short)inDMXDataLen, inDMXData, entry);
                return;
            }
            entry = artnet_nl_next(nodeList);
        }
    }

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
        void* artNetNode = *(void**)((byte*)node + 2216);
        nodeType = *(int*)((byte*)node + 4);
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

    internal static unsafe void ReleasePort(CArtNetPort* port) {
        CArtNetNode* owner = *(CArtNetNode**)((byte*)port + 4);
        if (owner != null) {
            ReleaseNode(owner);
        }
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool GetPortInfo(CArtNetPort* port, byte* outIPAddress4Bytes, ushort* outSubNet, byte* outPorts, byte* outPortEnable, sbyte* outName256Bytes) {
        CArtNetNode* owner = *(CArtNetNode**)((byte*)port + 4);
        if (owner != null) {
            return GetNodeInfo(owner, outIPAddress4Bytes, outSubNet, outPorts, outPortEnable, outName256Bytes);
        }
        return false;
    }

    internal static unsafe void SendPortDMXToNode(CArtNetPort* port, sbyte* inLongName, byte* inDMXData, uint inDMXDataLen) {
        CArtNetNode* owner = *(CArtNetNode**)((byte*)port + 4);
        if (owner != null) {
            SendDMXToNode(owner, inLongName, *((byte*)port + 9), inDMXData, inDMXDataLen);
        }
    }

    internal static unsafe sbyte* GetParameterString(IsadoraParameters* ip, ActorInfo* inActorInfo) {
        return sPropertyDefinitionString;
    }

    internal static unsafe void TransmitArtNet(IsadoraParameters* ip, ActorInfo* inActorInfo) {
        PluginInfo* info = *(PluginInfo**)((byte*)inActorInfo + 304);
        CArtNetPort* port = *(CArtNetPort**)((byte*)info + 916);
        int now = *(int*)((byte*)ip + 16);
        if (port != null && (uint)(now - *(int*)((byte*)info + 932)) >= (uint)(*(int*)((byte*)info + 396))) {
            sbyte* targetName = (sbyte*)((byte*)info + 264);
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

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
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

    internal static unsafe void GetActorInfo(void* inParam, ActorInfo* outActorParams) {
        byte* info = (byte*)outActorParams;
        *(void**)(info + 24) = (void*)sActorName;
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
}

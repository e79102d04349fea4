// The actor's tests, through the host stand-in (example/) and a peer node "Peer" on 127.0.0.2:6454
// that also hears broadcasts to 127.255.255.255:6454.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

internal static unsafe class Tests {
    static readonly Socket sPeer = Open("127.0.0.2");
    static readonly Socket sBroadcast = Open("127.255.255.255");
    static int sPassed;
    static int sFailed;

    /// <summary>
    /// The exit code is 1 when any test threw, so a script can check the result.
    /// </summary>
    static int Main() {
        Run(Registration);
        Run(Sending);
        Run(Target);
        Run(Sharing);
        Run(Receiving);
        Console.WriteLine(sPassed + " passed, " + sFailed + " failed");
        return sFailed == 0 ? 0 : 1;
    }

    static void Run(Action test) {
        // Opcode -1 never matches and a wait of 0 returns as soon as the queue is empty, so these
        // calls discard packets left over from the previous test.
        Next(sPeer, -1, 0);
        Next(sBroadcast, -1, 0);
        try {
            test();
            sPassed++;
        } catch (Exception e) {
            sFailed++;
            Console.WriteLine(test.Method.Name + " failed: " + e.Message);
        }
    }

    static void Expect(bool condition, string what) {
        if (!condition) {
            throw new Exception(what);
        }
    }

    static Socket Open(string address) {
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        // ReuseAddress allows several sockets on port 6454 to bind at the same time.
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        socket.Bind(new IPEndPoint(IPAddress.Parse(address), 6454));
        return socket;
    }

    // The next packet with this opcode that the socket hears, or zeros after waitMs (loopback delivers at once).
    static byte[] Next(Socket socket, int opcode, int waitMs = 1000) {
        byte[] packet = new byte[600];
        // Poll takes microseconds. A packet with another opcode is dropped and the loop keeps
        // waiting. Real packets start with 'A', so callers test byte 0 to tell a packet from the
        // zeros returned on timeout.
        while (socket.Poll(waitMs * 1000, SelectMode.SelectRead)) {
            socket.Receive(packet);
            if ((packet[8] | packet[9] << 8) == opcode) {
                return packet;
            }
        }
        return new byte[600];
    }

    static byte[] Packet(int opcode, int length) {
        byte[] packet = new byte[length];
        // The seven letters leave byte 7 zero, which forms the header's terminator, and the opcode
        // goes little-endian into bytes 8 and 9.
        Encoding.ASCII.GetBytes("Art-Net").CopyTo(packet, 0);
        packet[8] = (byte)opcode;
        packet[9] = (byte)(opcode >> 8);
        return packet;
    }

    // From the peer to the actors' node on 127.0.0.1, which reads it next.
    static void Send(byte[] packet) {
        sPeer.SendTo(packet, new IPEndPoint(IPAddress.Loopback, 6454));
        // The pause lets the packet arrive before the test makes the actor read it.
        System.Threading.Thread.Sleep(50);
    }

    static void Registration() {
        ActorInfo* actor = Host.Create();
        Expect(new string(*(sbyte**)((byte*)actor + 24)) == "ArtNet Send", "name");
        Expect(*(int*)actor == 0x636F6D6D && *(int*)((byte*)actor + 8) == 0x414E534E, "class 'comm' and id 'ANSN'");
        // These are the callback slots that Host calls, plus +336.
        foreach (int offset in new[] { 320, 324, 328, 332, 336, 344, 368, 372, 416, 448 }) {
            Expect(*(void**)((byte*)actor + offset) != null, "callback at +" + offset);
        }
        Expect(string.Join(" ", Host.Inputs(actor).Select(input => input[1])) == "ip subnet port target interval channel data", "inputs");
        Host.Dispose(actor);
    }

    static void Sending() {
        ActorInfo* actor = Host.Create();
        Host.Set(actor, "subnet", "1");
        Host.Set(actor, "port", "2");
        Host.Set(actor, "interval", "100");
        Host.Set(actor, "data", "FF8001");
        Host.Activate(actor, 1);
        Host.Message(actor, 1000);
        byte[] dmx = Next(sBroadcast, 0x5000);
        // Byte 14 packs sub-net 1 and port 2 as 0x12. The DMX values start at byte 18, one per
        // pair of hex digits.
        Expect(dmx[14] == 0x12 && dmx[18] == 0xFF && dmx[19] == 0x80 && dmx[20] == 0x01, "broadcast ArtDmx");
        Host.Set(actor, "data", "AB");
        Host.Message(actor, 1090);
        // Only 90 ms have passed since the send at 1000, which is under the 100 ms interval.
        Expect(Next(sBroadcast, 0x5000, 0)[0] == 0, "held inside the interval");
        Host.Message(actor, 1100);
        Expect(Next(sBroadcast, 0x5000)[18] == 0xAB, "sent after the interval");
        Host.Message(actor, 1200);
        Host.Set(actor, "data", "CDx1");
        dmx = Next(sBroadcast, 0x5000);
        // The x ends the hex, so only the first value becomes 0xCD and the second keeps 0x80 from
        // FF8001.
        Expect(dmx[18] == 0xCD && dmx[19] == 0x80, "not hex ends the values");
        Host.Message(actor, 1300);
        Host.Set(actor, "channel", "5");
        ValueInfo number = new ValueInfo { type = 1, number = 7 };
        // Index 7 is data, because Set passes index + 1. With channel 5, the number lands on the
        // fifth value, at byte 18 + 4.
        Host.Proc<ArtNetSend.PropertyTypeChangedProc>(actor, 372)(Host.ip, actor, 7, &number);
        Expect(Next(sBroadcast, 0x5000)[22] == 7, "a number sets the channel");
        Host.Set(actor, "port", "5");
        Host.Message(actor, 1400);
        Host.Set(actor, "data", "01");
        // Sub-net 1 and the new port 5 give 0x15.
        Expect(Next(sBroadcast, 0x5000)[14] == 0x15, "a new port re-activates");
        Host.Dispose(actor);
    }

    static void Target() {
        ActorInfo* actor = Host.Create();
        Host.Set(actor, "target", "Peer");
        Host.Activate(actor, 1);
        byte[] reply = Packet(0x2100, 239);
        // This is an ArtPollReply from the peer, with its address at byte 10 and the name that
        // target matches at byte 44.
        new byte[] { 127, 0, 0, 2 }.CopyTo(reply, 10);
        Encoding.ASCII.GetBytes("Peer").CopyTo(reply, 44);
        Send(reply);
        Host.Message(actor, 1000);
        // Display index 4 is the target input.
        Expect(Host.Display(actor, 4) == "1 nodes answered", "nodes answered");
        Expect(Next(sPeer, 0x5000)[0] != 0, "unicast to the target");
        Host.Set(actor, "target", "Nobody");
        Host.Message(actor, 2000);
        Host.Set(actor, "data", "02");
        // With no matching node, nothing goes out as unicast and nothing falls back to broadcast.
        Expect(Next(sPeer, 0x5000, 0)[0] == 0 && Next(sBroadcast, 0x5000, 0)[0] == 0, "unknown target");
        Host.Dispose(actor);
    }

    static void Sharing() {
        ActorInfo* first = Host.Create();
        ActorInfo* second = Host.Create();
        Host.Set(first, "subnet", "1");
        Host.Set(second, "subnet", "1");
        Host.Set(first, "port", "2");
        Host.Set(second, "port", "3");
        Host.Activate(first, 1);
        Host.Activate(second, 1);
        // Moving the first actor through ports 4, 5 and 6 must release each previous port on the
        // shared node.
        foreach (string port in new[] { "4", "5", "6" }) {
            Host.Set(first, "port", port);
        }
        Expect(ArtNetSend.sNodes.Count == 1, "one node for both");
        Send(Packet(0x2000, 14));
        Host.Message(first, 1000);
        byte[] reply = Next(sBroadcast, 0x2100);
        // Both status bytes need 0x80, and the port bytes must read 6 and 3, so ports 2, 4 and 5
        // hold no slot.
        Expect((reply[178] & reply[179] & 0x80) != 0 && reply[186] == 6 && reply[187] == 3, "both ports active, the old one freed");
        Host.Set(second, "port", "6");
        Host.Activate(first, 0);
        Expect(ArtNetSend.sNodes.Count == 1, "the node stays open");
        Expect(Host.Display(second, 3) == "127.0.0.1 sub-net 1 port 6", "port display value");
        Host.Activate(second, 0);
        Expect(ArtNetSend.sNodes.Count == 0, "the last closes it");
        Host.Dispose(first);
        Host.Dispose(second);
    }

    // No actor receives: a port of a receiving node (type 1) keeps what the peer sends to its universe.
    static void Receiving() {
        CArtNetPort* port = ArtNetSend.GetPort(new in_addr { s_addr = 0x0100007F }, 1, 4, 1);
        byte[] dmx = Packet(0x5000, 22);
        dmx[14] = 0x14;
        // Byte 14 addresses sub-net 1, port 4. The big-endian length in bytes 16 and 17 is 4.
        dmx[17] = 4;
        new byte[] { 1, 2, 3, 4 }.CopyTo(dmx, 18);
        Send(dmx);
        // The port keeps its node pointer at +4, and ReadNode takes in the packet just sent.
        ArtNetSend.ReadNode(*(CArtNetNode**)((byte*)port + 4));
        // The length 4 is stored at +524, and the four values start at +12.
        Expect(*(int*)((byte*)port + 524) == 4 && *((byte*)port + 12) == 1 && *((byte*)port + 15) == 4, "DMX kept");
        ArtNetSend.ReleasePort(port);
    }
}

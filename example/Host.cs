// Stands in for the Isadora host, the program that loads the ArtNet Send plug-in: it does the host's
// part and no more, reaching the actor only through the callbacks that GetActorInfo writes.
using System;
using System.Linq;
using System.Runtime.InteropServices;

internal static unsafe class Host {
    // Handed to every callback; the host time in ms is at +16.
    internal static readonly IsadoraParameters* ip = (IsadoraParameters*)Marshal.AllocHGlobal(sizeof(IsadoraParameters));

    /// <summary>
    /// Reads the callback pointer that GetActorInfo stored at this byte offset of the actor record.
    /// The offsets used below must match the slots it fills.
    /// </summary>
    internal static T Proc<T>(ActorInfo* actor, int offset) {
        return Marshal.GetDelegateForFunctionPointer<T>(*(IntPtr*)((byte*)actor + offset));
    }

    internal static string[][] Inputs(ActorInfo* actor) {
        string text = new string(Proc<ArtNetSend.GetParameterStringProc>(actor, 332)(ip, actor));
        return text.Trim().Split('\n').Select(line => line.Split(' ')).ToArray();
    }

    // An actor with every input at its default.
    internal static ActorInfo* Create() {
        // AllocHGlobal does not zero memory, so GetActorInfo has to fill the record before any
        // slot is read.
        ActorInfo* actor = (ActorInfo*)Marshal.AllocHGlobal(sizeof(ActorInfo));
        ArtNetSend.GetActorInfo(null, actor);
        Proc<ArtNetSend.ActorProc>(actor, 320)(ip, actor);
        foreach (string[] input in Inputs(actor)) {
            // A line with no default, such as the target, gets the empty string. The last argument
            // marks these as initial values.
            Set(actor, input[1], input.Length > 3 ? input[3] : "", 1);
        }
        return actor;
    }

    // Sets an input to a value, typed as the parameter string says.
    internal static void Set(ActorInfo* actor, string name, string text, int initial = 0) {
        string[][] inputs = Inputs(actor);
        // Property indices are 1-based, so the first line of the parameter string is input 1. A
        // name not in the list makes FindIndex return -1, and the indexing below throws.
        int index = Array.FindIndex(inputs, input => input[1] == name);
        ValueInfo value = new ValueInfo { type = 2, text = (sbyte*)Marshal.StringToHGlobalAnsi(text) };
        // A value goes as a number only if the input is not declared text and the whole value
        // parses as an int. For example, "ff00" given to data stays text.
        if (inputs[index][2] != "text" && int.TryParse(text, out value.number)) {
            value.type = 1;
        }
        Proc<ArtNetSend.PropertyChangedProc>(actor, 344)(ip, actor, index + 1, &value, initial);
        Marshal.FreeHGlobal((IntPtr)value.text);
    }

    internal static void Activate(ActorInfo* actor, int activate) {
        Proc<ArtNetSend.ActivateActorProc>(actor, 328)(ip, actor, activate);
    }

    // The host's periodic message, at a host time in ms.
    internal static void Message(ActorInfo* actor, int time) {
        *(int*)((byte*)ip + 16) = time;
        Proc<ArtNetSend.HandleMessageProc>(actor, 416)(ip, 0, null, actor);
    }

    internal static string Display(ActorInfo* actor, int index1) {
        sbyte* text = stackalloc sbyte[256];
        return Proc<ArtNetSend.GetPropertyDisplayValueProc>(actor, 368)(ip, actor, index1, null, text, 256) != 0 ? new string(text) : "";
    }

    internal static void Dispose(ActorInfo* actor) {
        // The dispose callback runs first because it still reads the actor data that
        // DisposeActorData then frees.
        Proc<ArtNetSend.ActorProc>(actor, 324)(ip, actor);
        Proc<ArtNetSend.DisposeActorDataProc>(actor, 448)(ip, *(void**)((byte*)actor + 304));
        Marshal.FreeHGlobal((IntPtr)actor);
    }

    private static void Main(string[] args) {
        ActorInfo* actor = Create();
        foreach (string arg in args) {
            // The value is everything after the first '='. An argument with no '=' uses itself as
            // both name and value.
            Set(actor, arg.Split('=')[0], arg.Substring(arg.IndexOf('=') + 1));
        }
        Activate(actor, 1);
        for (int time = 50; time <= 2000; time += 50) {
            System.Threading.Thread.Sleep(50);
            Message(actor, time);
        }
        Console.WriteLine("port: " + Display(actor, 3));
        Console.WriteLine("target: " + Display(actor, 4));
        Activate(actor, 0);
        Dispose(actor);
    }
}

/*
 * A fixed-layout connection message that turns into a raw byte array and back by copying the
 * struct through a temporary unmanaged buffer. Sender and receiver therefore need this exact field
 * layout.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public struct ConnectionMessage {

    public ConnectionMessageType msgType;
    public UInt64 id;
    public UInt32 ip;
    public UInt32 port;

    public ConnectionMessage(ConnectionMessageType type, UInt64 id, UInt32 ip, UInt32 port, string name) {
        this.msgType = type;
        this.id = id;
        this.ip = ip;
        this.port = port;
    }

    public static byte[] ToBytes(ConnectionMessage msg) {
        // The size comes from the marshalled layout of the four fields and is also the exact
        // length of the returned array.
        int size = Marshal.SizeOf(msg);
        byte[] arr = new byte[size];

        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(msg, ptr, true);
        Marshal.Copy(ptr, arr, 0, size);
        Marshal.FreeHGlobal(ptr);
        return arr;
    }

    public static ConnectionMessage FromBytes(byte[] arr) {
        ConnectionMessage msg = new ConnectionMessage();
        int size = Marshal.SizeOf(msg);
        IntPtr ptr = Marshal.AllocHGlobal(size);

        // arr must hold at least the struct's marshalled size; only that many bytes are read and
        // any extra bytes are ignored.
        Marshal.Copy(arr, 0, ptr, size);

        msg = (ConnectionMessage)Marshal.PtrToStructure(ptr, msg.GetType());
        Marshal.FreeHGlobal(ptr);
        return msg;
    }


    public override string ToString() {
        return string.Format("{0} - {1}", msgType, id);
    }
}

// Stand-in for Unity's UNet NetworkWriter/NetworkReader/MessageBase (engine host, not rebuilt): little-endian binary, reflection default.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter bw;
        public NetworkWriter() { bw = new BinaryWriter(ms); }
        public int Position => (int)ms.Position;
        public byte[] ToArray() => ms.ToArray();
        public byte[] AsArray() => ms.GetBuffer();
        internal int Length => (int)ms.Length;

        // Frame header: [ushort payload length][short msgType], the length filled in by FinishMessage.
        public void StartMessage(short msgType) { ms.SetLength(0); bw.Write((ushort)0); bw.Write(msgType); }
        public void FinishMessage()
        {
            long end = ms.Position;
            ms.Position = 0; bw.Write((ushort)(end - 4)); ms.Position = end;
        }

        public void Write(string value)
        {
            var b = Encoding.UTF8.GetBytes(value ?? "");
            if (b.Length > ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter.Write(string) too long: " + b.Length);
            bw.Write((ushort)b.Length); bw.Write(b);
        }
        public void Write(int value) => bw.Write(value);
        public void Write(uint value) => bw.Write(value);
        public void Write(short value) => bw.Write(value);
        public void Write(ushort value) => bw.Write(value);
        public void Write(long value) => bw.Write(value);
        public void Write(ulong value) => bw.Write(value);
        public void Write(byte value) => bw.Write(value);
        public void Write(sbyte value) => bw.Write(value);
        public void Write(bool value) => bw.Write(value);
        public void Write(float value) => bw.Write(value);
        public void Write(double value) => bw.Write(value);
        public void Write(char value) => bw.Write((ushort)value);
        public void Write(Vector2 v) { bw.Write(v.x); bw.Write(v.y); }
        public void Write(Vector3 v) { bw.Write(v.x); bw.Write(v.y); bw.Write(v.z); }
        public void Write(Vector4 v) { bw.Write(v.x); bw.Write(v.y); bw.Write(v.z); bw.Write(v.w); }
        public void Write(Quaternion v) { bw.Write(v.x); bw.Write(v.y); bw.Write(v.z); bw.Write(v.w); }
        public void Write(Color v) { bw.Write(v.r); bw.Write(v.g); bw.Write(v.b); bw.Write(v.a); }
        public void Write(NetworkInstanceId v) => WritePackedUInt32(v.Value);
        public void Write(MessageBase msg) => msg.Serialize(this);
        public void Write(byte[] buffer, int count) => bw.Write(buffer, 0, count);
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            WritePackedUInt32((uint)(buffer == null ? 0 : count));
            if (buffer != null && count > 0) bw.Write(buffer, 0, count);
        }
        public void WritePackedUInt32(uint value)
        {
            do { byte b = (byte)(value & 0x7F); value >>= 7; bw.Write(value != 0 ? (byte)(b | 0x80) : b); } while (value != 0);
        }
    }

    public class NetworkReader
    {
        readonly byte[] buf;
        readonly BinaryReader br;
        public NetworkReader() : this(new byte[0]) { }
        public NetworkReader(byte[] buffer) : this(buffer, buffer.Length) { }
        public NetworkReader(NetworkWriter writer) : this(writer.AsArray(), writer.Length) { }
        NetworkReader(byte[] buffer, int length) { buf = buffer; br = new BinaryReader(new MemoryStream(buffer, 0, length, false)); }
        public int Position => (int)br.BaseStream.Position;
        public int Length => (int)br.BaseStream.Length;

        public string ReadString() => Encoding.UTF8.GetString(ReadBytes(br.ReadUInt16()));
        public int ReadInt32() => br.ReadInt32();
        public uint ReadUInt32() => br.ReadUInt32();
        public short ReadInt16() => br.ReadInt16();
        public ushort ReadUInt16() => br.ReadUInt16();
        public long ReadInt64() => br.ReadInt64();
        public ulong ReadUInt64() => br.ReadUInt64();
        public byte ReadByte() => br.ReadByte();
        public sbyte ReadSByte() => br.ReadSByte();
        public bool ReadBoolean() => br.ReadBoolean();
        public float ReadSingle() => br.ReadSingle();
        public double ReadDouble() => br.ReadDouble();
        public char ReadChar() => (char)br.ReadUInt16();
        public Vector2 ReadVector2() => new Vector2(br.ReadSingle(), br.ReadSingle());
        public Vector3 ReadVector3() => new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        public Vector4 ReadVector4() => new Vector4(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        public Color ReadColor() => new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public byte[] ReadBytes(int count)
        {
            var b = br.ReadBytes(count);
            if (b.Length != count) throw new EndOfStreamException("NetworkReader: read past the end (" + count + " bytes wanted)");
            return b;
        }
        public byte[] ReadBytesAndSize() => ReadBytes((int)ReadPackedUInt32());
        public uint ReadPackedUInt32()
        {
            uint v = 0;
            for (int shift = 0; shift < 35; shift += 7) { byte b = br.ReadByte(); v |= (uint)(b & 0x7F) << shift; if ((b & 0x80) == 0) return v; }
            throw new IOException("NetworkReader: bad packed uint");
        }
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { var m = new TMsg(); m.Deserialize(this); return m; }
        public override string ToString() => "NetworkReader pos=" + Position + " len=" + Length;
    }

    public abstract class MessageBase
    {
        // Default: the public instance fields in declaration order (what the build step generates for messages without their own).
        public virtual void Serialize(NetworkWriter writer) { foreach (var f in Fields(GetType())) Put(writer, f.FieldType, f.GetValue(this)); }
        public virtual void Deserialize(NetworkReader reader) { foreach (var f in Fields(GetType())) f.SetValue(this, Get(reader, f.FieldType)); }

        static FieldInfo[] Fields(Type t) => t.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsInitOnly).OrderBy(f => f.MetadataToken).ToArray();

        internal static void Put(NetworkWriter w, Type t, object v)
        {
            if (t.IsArray)
            {
                var a = (Array)v;
                w.WritePackedUInt32((uint)(a?.Length ?? 0));
                if (a != null) foreach (var e in a) Put(w, t.GetElementType(), e);
                return;
            }
            if (t.IsEnum) { w.Write(Convert.ToInt32(v)); return; }
            switch (v)
            {
                case null when t == typeof(string): w.Write(""); break;
                case string s: w.Write(s); break;
                case int i: w.Write(i); break;
                case uint u: w.WritePackedUInt32(u); break;
                case short s16: w.Write(s16); break;
                case ushort u16: w.Write(u16); break;
                case long l: w.Write(l); break;
                case ulong ul: w.Write(ul); break;
                case byte b: w.Write(b); break;
                case sbyte sb: w.Write(sb); break;
                case bool bo: w.Write(bo); break;
                case float f: w.Write(f); break;
                case double d: w.Write(d); break;
                case char c: w.Write(c); break;
                case Vector2 v2: w.Write(v2); break;
                case Vector3 v3: w.Write(v3); break;
                case Vector4 v4: w.Write(v4); break;
                case Quaternion q: w.Write(q); break;
                case Color col: w.Write(col); break;
                case NetworkInstanceId id: w.Write(id); break;
                case ValueType: foreach (var f in Fields(t)) Put(w, f.FieldType, f.GetValue(v)); break; // a struct: its public fields
                default: throw new NotSupportedException("MessageBase: cannot serialize a field of type " + t);
            }
        }

        internal static object Get(NetworkReader r, Type t)
        {
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), (int)r.ReadPackedUInt32());
                for (int i = 0; i < a.Length; i++) a.SetValue(Get(r, t.GetElementType()), i);
                return a;
            }
            if (t.IsEnum) return Enum.ToObject(t, r.ReadInt32());
            if (t == typeof(string)) return r.ReadString();
            if (t == typeof(int)) return r.ReadInt32();
            if (t == typeof(uint)) return r.ReadPackedUInt32();
            if (t == typeof(short)) return r.ReadInt16();
            if (t == typeof(ushort)) return r.ReadUInt16();
            if (t == typeof(long)) return r.ReadInt64();
            if (t == typeof(ulong)) return r.ReadUInt64();
            if (t == typeof(byte)) return r.ReadByte();
            if (t == typeof(sbyte)) return r.ReadSByte();
            if (t == typeof(bool)) return r.ReadBoolean();
            if (t == typeof(float)) return r.ReadSingle();
            if (t == typeof(double)) return r.ReadDouble();
            if (t == typeof(char)) return r.ReadChar();
            if (t == typeof(Vector2)) return r.ReadVector2();
            if (t == typeof(Vector3)) return r.ReadVector3();
            if (t == typeof(Vector4)) return r.ReadVector4();
            if (t == typeof(Quaternion)) return r.ReadQuaternion();
            if (t == typeof(Color)) return r.ReadColor();
            if (t == typeof(NetworkInstanceId)) return r.ReadNetworkId();
            if (t.IsValueType)
            {
                object o = Activator.CreateInstance(t);
                foreach (var f in Fields(t)) f.SetValue(o, Get(r, f.FieldType));
                return o;
            }
            throw new NotSupportedException("MessageBase: cannot deserialize a field of type " + t);
        }
    }
}

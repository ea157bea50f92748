// Stand-in for Photon's Protocol serializer: the values the scripts send as RPC parameters and properties.
using System;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;

internal static class Protocol
{
    // tags: 0 null, 1 int, 2 float, 3 bool, 4 string, 5 object[]
    public static void Write(BinaryWriter w, object value)
    {
        if (value == null)
        {
            w.Write((byte)0);
        }
        else if (value is int)
        {
            w.Write((byte)1);
            w.Write((int)value);
        }
        else if (value is float)
        {
            w.Write((byte)2);
            w.Write((float)value);
        }
        else if (value is bool)
        {
            w.Write((byte)3);
            w.Write((bool)value);
        }
        else if (value is string)
        {
            w.Write((byte)4);
            w.Write((string)value);
        }
        else if (value is object[])
        {
            object[] a = (object[])value;
            w.Write((byte)5);
            w.Write(a.Length);
            foreach (object o in a)
            {
                Write(w, o);
            }
        }
        else
        {
            // Only null, int, float, bool, string and object[] get through. Photon's serializer
            // also takes byte, short, long, double, typed arrays, Hashtables and registered custom
            // types, all of which throw here.
            throw new ArgumentException("cannot serialize(): " + value.GetType());
        }
    }

    public static object Read(BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 0: return null;
            case 1: return r.ReadInt32();
            case 2: return r.ReadSingle();
            case 3: return r.ReadBoolean();
            case 4: return r.ReadString();
            default:
                object[] a = new object[r.ReadInt32()];
                for (int i = 0; i < a.Length; i++)
                {
                    a[i] = Read(r);
                }
                return a;
        }
    }

    public static Dictionary<string, byte[]> ToWire(Hashtable props)
    {
        Dictionary<string, byte[]> d = new Dictionary<string, byte[]>();
        foreach (KeyValuePair<object, object> kv in props)
        {
            MemoryStream m = new MemoryStream();
            Write(new BinaryWriter(m), kv.Value);
            // Each key is stored as its ToString form, so a byte or int key comes back from
            // FromWire as a string; Photon keeps a property key's own type.
            d[kv.Key.ToString()] = m.ToArray();
        }
        return d;
    }

    public static Hashtable FromWire(Dictionary<string, byte[]> props)
    {
        Hashtable h = new Hashtable();
        foreach (KeyValuePair<string, byte[]> kv in props)
        {
            h[kv.Key] = Read(new BinaryReader(new MemoryStream(kv.Value)));
        }
        return h;
    }

    // Photon's merge: later values win, a null value removes the key.
    public static void Merge(Hashtable target, Hashtable props)
    {
        foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(props))
        {
            if (kv.Value == null)
            {
                target.Remove(kv.Key);
            }
            else
            {
                target[kv.Key] = kv.Value;
            }
        }
    }
}

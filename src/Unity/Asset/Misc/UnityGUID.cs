/*
 * Stores a 128-bit id as four unsigned 32-bit words, built from a Guid, a 16-byte array or four
 * words.
 */
using System;

namespace AIFrameworkNET.Unity.Asset.Misc;

internal readonly struct UnityGUID
{
    public UnityGUID(Guid guid) : this(guid.ToByteArray())
    {
    }

    public UnityGUID(byte[] guidData)
    {
        // Bytes 0–3, 4–7, 8–11 and 12–15 become Data0 to Data3 in the machine's byte order. An
        // array shorter than 16 bytes throws, and any extra bytes are ignored.
        Data0 = BitConverter.ToUInt32(guidData, 0);
        Data1 = BitConverter.ToUInt32(guidData, 4);
        Data2 = BitConverter.ToUInt32(guidData, 8);
        Data3 = BitConverter.ToUInt32(guidData, 12);
    }

    public UnityGUID(uint data0, uint data1, uint data2, uint data3)
    {
        Data0 = data0;
        Data1 = data1;
        Data2 = data2;
        Data3 = data3;
    }

    public uint Data0 { get; }
    public uint Data1 { get; }
    public uint Data2 { get; }
    public uint Data3 { get; }
}

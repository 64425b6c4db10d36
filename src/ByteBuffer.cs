/*
 * Writes or reads a binary frame through one MemoryStream. The parameterless constructor makes a
 * writable buffer, and the byte[] constructor makes a readable buffer over that array. Reader is
 * null in a writing buffer and writer is null in a reading one, so each instance works in one
 * direction only. ToBytes flushes and copies the written bytes out, and Close releases the stream.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// Growable byte buffer for socket frames. Numbers are little-endian (machine order, like the
/// BitConverter length prefix); a string is an int byte count followed by its UTF-8 bytes.
/// </summary>
public class ByteBuffer
{
    private MemoryStream stream;
    private BinaryWriter writer;
    private BinaryReader reader;

    public ByteBuffer()
    {
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

    public ByteBuffer(byte[] data)
    {
        stream = new MemoryStream(data);
        reader = new BinaryReader(stream);
    }

    public void Close()
    {
        if (writer != null) writer.Close();
        if (reader != null) reader.Close();
        stream.Close();
        writer = null;
        reader = null;
    }

    public void WriteByte(byte v) { writer.Write(v); }
    public void WriteBool(bool v) { writer.Write(v); }
    public void WriteShort(short v) { writer.Write(v); }
    public void WriteInt(int v) { writer.Write(v); }
    public void WriteLong(long v) { writer.Write(v); }
    public void WriteFloat(float v) { writer.Write(v); }
    public void WriteDouble(double v) { writer.Write(v); }

    public void WriteBytes(byte[] v)
    {
        if (v == null)
        {
            // A null array is written as a zero length with no bytes, so it reads back as an empty
            // array, and a null string reads back as an empty string.
            writer.Write(0);
            return;
        }
        writer.Write(v.Length);
        writer.Write(v);
    }

    public void WriteString(string v)
    {
        WriteBytes(v == null ? null : Encoding.UTF8.GetBytes(v));
    }

    public byte ReadByte() { return reader.ReadByte(); }
    public bool ReadBool() { return reader.ReadBoolean(); }
    public short ReadShort() { return reader.ReadInt16(); }
    public int ReadInt() { return reader.ReadInt32(); }
    public long ReadLong() { return reader.ReadInt64(); }
    public float ReadFloat() { return reader.ReadSingle(); }
    public double ReadDouble() { return reader.ReadDouble(); }

    public byte[] ReadBytes()
    {
        int length = reader.ReadInt32();
        // Rejects a negative length or one longer than the bytes left. For example, a prefix of
        // 100 with 40 bytes remaining throws before any bytes are read.
        if (length < 0 || length > stream.Length - stream.Position)
        {
            throw new InvalidDataException("Bad length " + length);
        }
        return reader.ReadBytes(length);
    }

    public string ReadString()
    {
        return Encoding.UTF8.GetString(ReadBytes());
    }

    public byte[] ToBytes()
    {
        if (writer != null) writer.Flush();
        return stream.ToArray();
    }
}

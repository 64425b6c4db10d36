/*
 * Reassembles length-prefixed packets from socket chunks. Each chunk is appended to a 10 KB
 * buffer. Whenever the first four bytes give a length that is fully buffered, that packet is
 * copied out, the remaining bytes move to the front, and the callback is invoked with the packet.
 */
using System;

public class ProcessCommand : GameSocket.IProcessCommand
{
    private const int packetMaxLength = 1024 * 10;
    private const int packetHeaderLength = 12;

    public delegate void SocketDataCallback(byte[] data);
    private SocketDataCallback m_callback;

    private int writeIndex;
    private byte[] buffer;

    public ProcessCommand(SocketDataCallback callback)
    {
        buffer = new byte[packetMaxLength];
        m_callback = callback;
    }

    public void IncomingData(byte[] data, int actualSize)
    {
        // A chunk that would fill the buffer to 10240 bytes or more throws instead of growing the
        // buffer.
        if (writeIndex + actualSize >= packetMaxLength)
        {
            throw new Exception("Buffer Overflow!");
        }

        Array.Copy(data, 0, buffer, writeIndex, actualSize);
        writeIndex += actualSize;

        if (writeIndex < 1)
        {
            return;
        }

        int packetLength = BitConverter.ToInt32(buffer, 0);
        while (writeIndex >= 4)
        {
            // Lengths include the 12-byte header, so anything shorter, or too large for the
            // buffer, throws.
            if (packetLength < packetHeaderLength || packetLength >= packetMaxLength)
            {
                throw new Exception("Invalid Packet Length!");
            }
            // For example, with 26 bytes held and a first packet of 20, that packet is delivered
            // and 6 bytes remain. If their length field reads 30, the loop stops to wait for more
            // data.
            if (writeIndex < packetLength)
            {
                break;
            }

            byte[] data2 = new byte[packetLength];
            Array.Copy(buffer, 0, data2, 0, packetLength);
            buffer = Remove(buffer, ref writeIndex, packetLength);

            if (m_callback != null)
            {
                m_callback(data2);
            }
            packetLength = BitConverter.ToInt32(buffer, 0);
        }
    }

    private byte[] Remove(byte[] data, ref int writeIndex, int len)
    {
        // Builds a new zeroed buffer holding the bytes after the removed packet, and lowers
        // writeIndex by len.
        byte[] result = new byte[packetMaxLength];
        Array.Copy(data, len, result, 0, writeIndex - len);
        writeIndex -= len;

        return result;
    }
}

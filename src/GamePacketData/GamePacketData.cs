/*
 * Converts protocol objects to and from the wire format: a header of three ints (total length,
 * message ID, index) followed by the body that PackageConverter serialises. PacketBuilder writes a
 * placeholder length, serialises the packet, then patches in the real length. PacketParser reads
 * the header, resolves the body type from the message ID and passes the result, or null on
 * failure, to HMessageManager.Dispatch.
 */
using UnityEngine;
using System;
using Protocols;

namespace GamePacketData
{
    public class PacketBuilder
    {
        private byte[] _data;
        private ByteBuffer _buffer;

        public byte[] Build(HProtocol packet)
        {
            if (packet == null)
            {
                HDebug.LogError("Error: HProtocol can not be null!");
                return null;
            }
            _buffer = new ByteBuffer();
            // Placeholder for the total length, which is only known after serialising; it is
            // overwritten below.
            _buffer.WriteInt(0);
            _buffer.WriteInt(packet.msgID);
            _buffer.WriteInt(packet.index);
            PackageConverter.ObjectToPackage(packet, _buffer);

            _data = _buffer.ToBytes();
            _buffer.Close();

            // The length counts the header too: a 20-byte body after a 12-byte header gives 32.
            // BitConverter uses the machine's byte order.
            byte[] length = BitConverter.GetBytes(_data.Length);
            Array.Copy(length, 0, _data, 0, 4);
            return _data;
        }
    }

    public class PacketParser
    {
        private ByteBuffer _buffer;
        private HProtocol _packet;
        private Type _type;
        
        private int _msgID;
        private int _index;

        public void Parse(byte[] data)
        {
            _packet = null;
            _buffer = new ByteBuffer(data);
            _buffer.ReadInt();//数据包长度
            _msgID = _buffer.ReadInt();
            _index = _buffer.ReadInt();

            // An unknown message ID leaves _packet null, and so does a failed body read. Either
            // way null goes to Dispatch, which ignores it.
            _type = PackageUtil.GetDownType(_msgID);
            if (_type != null)
            {
                try
                {
                    _packet = (HProtocol)PackageConverter.PackageToObject(_buffer, _type);
                    _packet.msgID = _msgID;
                    _packet.index = _index;
                }
                catch
                {
                    HDebug.LogError("Protocol Parse Error - msgID = " + _msgID);
                }
            }
            _buffer.Close();

            HMessageManager.Instance.Dispatch(_packet);
        }
    }
}

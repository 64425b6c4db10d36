/*
 * Checks the socket protocol in both directions. A LoginUp built by PacketBuilder must equal a
 * frame written by hand with Frame. Server frames made with Frame are joined into one stream and
 * fed to ProcessCommand in uneven chunks, and only messages with a command registered on
 * HMessageManager are dispatched, in stream order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Protocols;
using Xunit;

public class SocketProtocolTests
{
    // A frame as the server writes it: total length, msgID, index, then the body, little-endian.
    private static byte[] Frame(int msgID, int index, Action<BinaryWriter> body)
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        // This zero holds the length slot and is overwritten once the size is known. The length
        // counts the 4-byte header itself, so the login frame below is 20 bytes.
        w.Write(0);
        w.Write(msgID);
        w.Write(index);
        body(w);
        w.Flush();
        byte[] bytes = stream.ToArray();
        BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 0);
        return bytes;
    }

    /// <summary>
    /// The prefix is the UTF-8 byte count, not the char count, so "车手" writes 6, then six bytes.
    /// </summary>
    private static void Str(BinaryWriter w, string s)
    {
        byte[] b = Encoding.UTF8.GetBytes(s);
        w.Write(b.Length);
        w.Write(b);
    }

    [Fact]
    public void LoginUpIsFramedWithLengthHeaderAndFieldsInDeclarationOrder()
    {
        var up = new LoginUp { index = 3, userID = 9000000001L, name = "车手", avatar = null, carID = "c1" };
        byte[] expected = Frame(PackageType.LOGIN, 3, w =>
        {
            w.Write(9000000001L);
            Str(w, "车手");
            // A null avatar is expected as a zero length with no bytes, the same as an empty
            // string.
            w.Write(0);
            Str(w, "c1");
        });
        Assert.Equal(expected, new GamePacketData.PacketBuilder().Build(up));
    }

    [Fact]
    public void ServerFramesSplitAcrossReadsAreParsedAndDispatchedInOrder()
    {
        byte[] login = Frame(PackageType.LOGIN, 1, w => { w.Write(-1); w.Write(50); });
        byte[] unknown = Frame(12345, 2, w => w.Write(7));
        byte[] room = Frame(PackageType.UPDATEROOM, 4, w =>
        {
            w.Write(2);
            foreach (var (id, name) in new[] { (11L, "甲"), (12L, "B") })
            {
                // Each member is written as id (long), name, carID, carLevel (int), avatar, and
                // isTeamer (int).
                w.Write(id); Str(w, name); Str(w, "car" + id); w.Write(3); Str(w, ""); w.Write(id == 12L ? 1 : 0);
            }
        });
        var stream = new List<byte>();
        stream.AddRange(login); stream.AddRange(unknown); stream.AddRange(room);
        byte[] all = stream.ToArray();

        var got = new List<HProtocol>();
        HMessageManager.MessageCommand record = m => got.Add(m);
        HMessageManager manager = HMessageManager.Instance;
        manager.RegisterCommand(PackageType.LOGIN, record);
        manager.RegisterCommand(PackageType.UPDATEROOM, record);
        try
        {
            var process = new ProcessCommand(manager.PacketParser.Parse);
            // The chunks are [0,2), which splits the first length header, then up to
            // login.Length+5, which reaches into the second frame's header, then all but the last
            // byte, then a single byte.
            int[] cuts = { 0, 2, login.Length + 5, all.Length - 1, all.Length };
            for (int i = 1; i < cuts.Length; i++)
            {
                // The buffer is larger than the chunk, so only the count passed may be read.
                byte[] chunk = new byte[all.Length];
                Array.Copy(all, cuts[i - 1], chunk, 0, cuts[i] - cuts[i - 1]);
                process.IncomingData(chunk, cuts[i] - cuts[i - 1]);
            }
        }
        finally
        {
            // Removing the handlers keeps the shared singleton from recording messages for later
            // tests.
            manager.RemoveCommand(PackageType.LOGIN, record);
            manager.RemoveCommand(PackageType.UPDATEROOM, record);
        }

        // msgID 12345 has no registered command, so only LOGIN and UPDATEROOM arrive.
        Assert.Equal(2, got.Count);
        var down = Assert.IsType<LoginDown>(got[0]);
        Assert.Equal((1, -1, 50), (down.index, down.errCode, down.frameDelta));
        var update = Assert.IsType<UpdateRoomDown>(got[1]);
        Assert.Equal(4, update.index);
        Assert.Equal(new[] { "甲", "B" }, Array.ConvertAll(update.members, m => m.name));
        Assert.Equal(("car12", 3, "", 1), (update.members[1].carID, update.members[1].carLevel, update.members[1].avatar, update.members[1].isTeamer));

        // Given a header announcing an 8-byte frame but no parser, exactly System.Exception must
        // be thrown.
        Assert.Throws<Exception>(() => new ProcessCommand(null).IncomingData(BitConverter.GetBytes(8), 4));
    }
}

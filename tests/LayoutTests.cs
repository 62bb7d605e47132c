/*
 * Checks how frames are cut from a stream and how two frame builders lay out their bytes.
 * PacketStream makes reads stop at packet edges, so frames that share a read or span several reads
 * are both exercised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommLibrary;
using digiMix18;
using Xunit;

public class LayoutTests
{
    // Hands out its packets as a socket does: one read never runs from one packet into the next.
    private class PacketStream : MemoryStream
    {
        private readonly int[] sizes;
        private int current;

        public PacketStream(params byte[][] packets) : base(packets.SelectMany(p => p).ToArray())
        {
            sizes = packets.Select(p => p.Length).ToArray();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (current == sizes.Length)
                return 0;
            // Each read is capped at what is left of the current packet, and that remainder
            // shrinks until the next packet starts.
            int n = base.Read(buffer, offset, Math.Min(count, sizes[current]));
            if ((sizes[current] -= n) == 0)
                current++;
            return n;
        }
    }

    [Fact]
    public void readerSplitsJoinedFramesAndJoinsSplitOnes()
    {
        byte[] a = JobTests.memoryReply(1);
        byte[] b = new ByteX(13, FinalConst.CMD_GETADDRS_RECALL).GetDataWithoutSourceAndCheckData();
        byte[] c = JobTests.memoryReply(2);
        List<byte[]> frames = new List<byte[]>();
        // Frames a and b arrive in one read, while c is split over three reads.
        IPProces.readFrames(new PacketStream(a.Concat(b).ToArray(), c[..3], c[3..100], c[100..]), frames.Add);
        Assert.Equal(new[] { a, b, c }, frames);
    }

    [Fact]
    public void lcommandSplitsIdsAndIndexByDecimalHundred()
    {
        LCommand command = new LCommand(1039, 0xF3) { ID_Machine = 123, Device_ID = 205 };
        byte[] frame = command.getPackage_withDataArray(new byte[] { 9, 8 }, 321);
        // Each id and the index are split at decimal hundred: 123 gives 1, 23; 205 gives 2, 5; and
        // 321 gives 3, 21.
        Assert.Equal(new byte[] { 1, 0x20, 3, 0x0F, 1, 23, 2, 5, 0xF3, 3, 21, 9, 8 }, frame[..13]);
        Assert.Equal(new byte[] { 0, 0, 0, 0x40 }, frame[1035..]);
    }

    [Fact]
    public void bytexLengthIsBigEndianAndCheckCancelsTheFrame()
    {
        byte[] frame = new ByteX(1039, FinalConst.CMD_MemoryExportAck, 2, 3).GetDataWithSourceAndCheckData(new byte[] { 0x55, 0xAA, 7 });
        Assert.Equal(new byte[] { 1, 0x20, 3, 0x04, 0x0F, 0, 2, 2, 3, 0, 0x6A, 0x55, 0xAA, 7 }, frame[..14]);
        Assert.Equal(0x40, frame[1038]);
        // Because the check byte cancels the frame, the XOR of every byte comes to zero.
        Assert.Equal(0, frame.Aggregate(0, (x, v) => x ^ v));
    }
}

/*
 * Each test connects the shared TCP client to a fresh loopback listener. It then reads from the
 * accepted socket exactly the bytes a job should send. A five-second read timeout makes a missing
 * frame fail the test instead of hanging it. Tests run one at a time because they share the static
 * coreData, ioProc and accestype. Device replies are built with ByteX and passed straight to
 * storeFrame, so no reply travels over the socket.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CommLibrary;
using digiMix18;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job runs through CMDSender and XCoreData as the program joins them, with a listener on
/// 127.0.0.1 standing for the device.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
    /// </summary>
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly NetworkStream device;

    public JobTests()
    {
        XCoreData.shareData();
        // accestype is static, so each test sets TCP mode rather than inheriting another test's
        // value.
        CMDSender.accestype = 0;
        listener.Start();
        // connect returns once connected and starts the client's reader thread; AcceptSocket then
        // takes the pending connection.
        IoSocketProces.ioProc.connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        // The stream owns the socket, so closing it in Dispose ends the connection, and the
        // client's reader sees the stream end.
        device = new NetworkStream(listener.AcceptSocket(), true);
        device.ReadTimeout = 5000;
    }

    public void Dispose()
    {
        device.Close();
        listener.Stop();
    }

    private byte[] read(int n)
    {
        byte[] buf = new byte[n];
        // Fails with an exception if the job sends fewer bytes before the timeout or the
        // connection closes.
        device.ReadExactly(buf);
        return buf;
    }

    // The finish message goes through user32, which only Windows has.
    private static void runToFinishMessage(Action job)
    {
        Exception ex = Record.Exception(job);
        // Any other exception fails the test with its text.
        Assert.True(ex == null || ex is DllNotFoundException, ex?.ToString());
    }

    private static string tempFile(string name, int length)
    {
        string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        // Each byte is i × 7 truncated to a byte, so a segment placed at the wrong offset shows up
        // in the comparison.
        File.WriteAllBytes(file, Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray());
        return file;
    }

    internal static byte[] memoryReply(int index)
    {
        // Two big-endian index bytes, then 3004 bytes patterned by position and index.
        byte[] payload = new byte[2 + 3004];
        payload[0] = (byte)(index >> 8);
        payload[1] = (byte)index;
        for (int i = 2; i < payload.Length; i++)
            payload[i] = (byte)(i + index);
        return new ByteX(FinalConst.Meory_Per_Packeg_len, FinalConst.CMD_MemoryExportAck).GetDataWithSourceAndCheckData(payload);
    }

    [Fact]
    public void readRequestsAskForDspCodeAndMemory()
    {
        XCoreData.coreData.cxhDSP_readData();
        // Header 01 20 03, length 12, app 0 1, device 0 1, command 0xF4, two data bytes, end 0x40.
        // The export request is 10 bytes with command 0x66.
        Assert.Equal(new byte[] { 1, 0x20, 3, 12, 0, 1, 0, 1, 0xF4, 3, 0x16, 0x40 }, read(12));
        CMDSender.readExportAllMemory_toFile();
        Assert.Equal(new byte[] { 1, 0x20, 3, 10, 0, 1, 0, 1, 0x66, 0x40 }, read(10));
    }

    [Fact]
    public void mcuUpdateResetsThenSendsTheNamedTargetSegmentBySegment()
    {
        string file = tempFile(FinalConst.FIRMWARE_Files[1] + ".bin", 1500);
        byte[] image = File.ReadAllBytes(file);
        runToFinishMessage(() => XCoreData.coreData.updateMCUFirmware(new[] { file }));
        // The 12-byte reset command 0xEE comes first, then 0xF8 to enter program, then 0xF0 naming
        // target 1 with a two-byte count of 2 for the 1500-byte file.
        Assert.Equal(new byte[] { 1, 0x20, 3, 12, 0, 1, 0, 1, 0xEE, 0, 0, 0x40 }, read(12));
        Assert.Equal(0xF8, read(11)[8]);
        Assert.Equal(new byte[] { 0xF0, 1, 0, 2 }, read(15)[8..12]);
        byte[] seg0 = read(1040);
        byte[] seg1 = read(1040);
        // Segment frames carry 0xF1, the target and the big-endian segment index, then 1024 image
        // bytes from byte 12.
        Assert.Equal(new byte[] { 0xF1, 1, 0, 0 }, seg0[8..12]);
        Assert.Equal(image[..1024], seg0[12..1036]);
        Assert.Equal(new byte[] { 0xF1, 1, 0, 1 }, seg1[8..12]);
        // The second segment carries the last 476 image bytes followed by 548 zeros.
        Assert.Equal(image[1024..].Concat(new byte[548]), seg1[12..1036]);
        // One raw 0x04 byte, outside any frame, ends the target.
        Assert.Equal(new byte[] { 4 }, read(1));
    }

    [Fact]
    public void dspUpdateAnnouncesSegmentsThenSendsEach()
    {
        string file = tempFile("dsp.bin", 1500);
        byte[] image = File.ReadAllBytes(file);
        runToFinishMessage(() => XCoreData.coreData.updateDSPFirmware(file));
        // 0xF2 announces a count of 2, split by decimal 100 into bytes 0 and 2.
        Assert.Equal(new byte[] { 1, 0x20, 3, 12, 0, 1, 0, 1, 0xF2, 0, 2, 0x40 }, read(12));
        byte[] seg0 = read(1039);
        byte[] seg1 = read(1039);
        // 0xF3 frames carry the index as two bytes and the data from byte 11. Each frame is 1039
        // bytes and ends with 0x40 at byte 1038.
        Assert.Equal(new byte[] { 0xF3, 0, 0 }, seg0[8..11]);
        Assert.Equal(image[..1024], seg0[11..1035]);
        Assert.Equal(new byte[] { 0xF3, 0, 1 }, seg1[8..11]);
        Assert.Equal(image[1024..].Concat(new byte[548]), seg1[11..1035]);
        Assert.Equal(0x40, seg1[1038]);
    }

    [Fact]
    public void repliesAreStoredAtTheirIndex()
    {
        byte[] code = Enumerable.Range(0, 256).Select(i => (byte)(255 - i)).ToArray();
        byte[] dsp = new ByteX(271, FinalConst.CMD_Read_DSPCode).GetDataWithSourceAndCheckData(new byte[] { 1, 0x41 }.Concat(code).ToArray());
        int index;
        Assert.Equal(FinalConst.CMD_Read_DSPCode, XCoreData.coreData.storeFrame(dsp, out index));
        Assert.Equal(321, index);
        // The slice from 321 × 256 to the end of the array is compared with the 256 code bytes.
        Assert.Equal(code, XCoreData.coreData.m_dspRead[(321 * 256)..]);

        byte[] memory = memoryReply(32);
        Assert.Equal(FinalConst.CMD_MemoryExportAck, XCoreData.coreData.storeFrame(memory, out index));
        // The whole reply frame, header included, is stored at 32 × 3019.
        Assert.Equal(memory, XCoreData.coreData.m_meoryRead[(32 * 3019)..]);
    }

    [Fact]
    public void importSendsTheStoredPacketUnderAnImportHeader()
    {
        byte[] memory = memoryReply(5);
        XCoreData.coreData.storeFrame(memory, out _);
        CMDSender.sendCMD_ImportMemory(5);
        byte[] frame = read(3019);
        // The stored packet goes out with a fresh header: length low byte 0xCB (3019 mod 256 =
        // 203), app and device 1, and command 0x69.
        Assert.Equal(new byte[] { 1, 0x20, 3, 0xCB, 0, 1, 0, 1, 0x69 }, frame[..9]);
        // From byte 9 on, the frame matches the stored reply, so only the header is stamped over.
        Assert.Equal(memory[9..], frame[9..]);
    }
}

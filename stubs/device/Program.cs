// Stand-in for the mixer device, not the device itself: it listens on 127.0.0.1, takes
// the program's frames one connection at a time, keeps a DSP image, a memory and the firmware
// targets, and answers the DSP read and memory export from them with frames built by ByteX.
using System.Net;
using System.Net.Sockets;
using CommLibrary;
using digiMix18;

const int MemoryPerPacket = 3004;
// Frame sizes by the command at byte 8; byte 3 only holds the low byte of the length.
var sizes = new Dictionary<int, int>
{
    [FinalConst.CMD_MCU_IAP_Enter_IN_App] = 12, [FinalConst.CMD_DSP_EnterUpdateBegin] = 12,
    [FinalConst.CMD_Read_DSPCode] = 12, [FinalConst.CMD_MemoryExport] = FinalConst.MIN_LEN_PACK,
    [FinalConst.CMD_ENTER_PROGRAM_MCU1] = 11, [FinalConst.CMD_READY_PREPARE_MCU1] = 15, [FinalConst.CMD_READY_PREPARE_MCU2] = 15,
    [FinalConst.CMD_UPDATE_PROGRAMING_MCU1] = 1040, [FinalConst.CMD_UPDATE_PROGRAMING_DSP_MCU2] = 1040,
    [FinalConst.CMD_DSP_DO_PROGRAM] = FinalConst.Firmware_DSP_TransLen, [FinalConst.CMD_MemoryImport] = FinalConst.Meory_Per_Packeg_len,
};
byte[] dsp = new byte[FinalConst.MAX_DSP_Package * FinalConst.MAX_DSP_Read_OneSeg];
byte[] memory = new byte[FinalConst.Memory_Max_Package * MemoryPerPacket];
var targets = new Dictionary<int, byte[]>();
int target = 0;

int port = args.Length > 0 ? int.Parse(args[0]) : IoSocketProces.DEVICE_PORT;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"mixer device stand-in (not the real device) listening on 127.0.0.1:{port}");
while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    NetworkStream stream = client.GetStream();
    Console.WriteLine("program connected");
    try
    {
        while (true)
            take(stream);
    }
    catch (IOException ex)
    {
        Console.WriteLine("program disconnected: " + ex.Message);
    }
}

void take(NetworkStream stream)
{
    byte[] head = new byte[9];
    stream.ReadExactly(head, 0, 1);
    if (head[0] == 0x04)
    {
        byte[] image = targets[target];
        Console.WriteLine($"0x04: target {target} done, {image.Length} bytes, XOR 0x{image.Aggregate(0, (x, b) => x ^ b):X2}");
        return;
    }
    stream.ReadExactly(head, 1, 8);
    int cmd = head[8];
    if (!sizes.ContainsKey(cmd))
        throw new IOException($"unknown command 0x{cmd:X2}");
    byte[] frame = new byte[sizes[cmd]];
    head.CopyTo(frame, 0);
    stream.ReadExactly(frame, 9, frame.Length - 9);
    Console.Write($"0x{cmd:X2} ({frame.Length} bytes) app {frame[4] * 100 + frame[5]} device {frame[6] * 100 + frame[7]}: ");
    switch (cmd)
    {
        case FinalConst.CMD_MCU_IAP_Enter_IN_App:
            Console.WriteLine("reset into program mode");
            break;
        case FinalConst.CMD_ENTER_PROGRAM_MCU1:
            Console.WriteLine("enter program");
            break;
        case FinalConst.CMD_DSP_EnterUpdateBegin:
            Console.WriteLine($"DSP update of {frame[9] * 100 + frame[10]} segments");
            break;
        case FinalConst.CMD_READY_PREPARE_MCU1:
        case FinalConst.CMD_READY_PREPARE_MCU2:
            target = frame[9];
            targets[target] = new byte[(frame[10] * 0x100 + frame[11]) * FinalConst.Firmware_Max_len];
            Console.WriteLine($"target {target} ready for {frame[10] * 0x100 + frame[11]} segments");
            break;
        case FinalConst.CMD_UPDATE_PROGRAMING_MCU1:
        case FinalConst.CMD_UPDATE_PROGRAMING_DSP_MCU2:
            int seg = frame[10] * 0x100 + frame[11];
            Array.Copy(frame, 12, targets[frame[9]], seg * FinalConst.Firmware_Max_len, FinalConst.Firmware_Max_len);
            Console.WriteLine($"target {frame[9]} segment {seg}");
            break;
        case FinalConst.CMD_DSP_DO_PROGRAM:
            int index = frame[9] * 100 + frame[10];
            int start = index * FinalConst.Firmware_Max_len;
            Array.Copy(frame, 11, dsp, start, Math.Min(FinalConst.Firmware_Max_len, dsp.Length - start));
            Console.WriteLine($"DSP segment {index} written");
            break;
        case FinalConst.CMD_Read_DSPCode:
            for (int i = 0; i < FinalConst.MAX_DSP_Package; i++)
                reply(stream, frame, 271, FinalConst.CMD_Read_DSPCode, i, dsp, FinalConst.MAX_DSP_Read_OneSeg);
            Console.WriteLine($"DSP code sent in {FinalConst.MAX_DSP_Package} replies");
            break;
        case FinalConst.CMD_MemoryExport:
            for (int i = 0; i < FinalConst.Memory_Max_Package; i++)
                reply(stream, frame, FinalConst.Meory_Per_Packeg_len, FinalConst.CMD_MemoryExportAck, i, memory, MemoryPerPacket);
            Console.WriteLine($"memory sent in {FinalConst.Memory_Max_Package} replies");
            break;
        case FinalConst.CMD_MemoryImport:
            int packet = frame[11] * 0x100 + frame[12];
            Array.Copy(frame, 13, memory, packet * MemoryPerPacket, MemoryPerPacket);
            Console.WriteLine($"memory packet {packet} written");
            break;
    }
}

// One reply: the index big-endian, then part i of source, in ByteX's layout.
void reply(NetworkStream stream, byte[] request, int len, int cmd, int i, byte[] source, int part)
{
    byte[] payload = new byte[2 + part];
    payload[0] = (byte)(i >> 8);
    payload[1] = (byte)i;
    Array.Copy(source, i * part, payload, 2, part);
    byte[] frame = new ByteX(len, cmd, request[6], request[7]).GetDataWithSourceAndCheckData(payload);
    stream.Write(frame, 0, frame.Length);
}

/*
 * shareData creates the single coreData and routes frames from both the TCP and serial clients to
 * receiveFrame, so it must run before any job. Update and import jobs read files, send commands
 * through CMDSender and finish by messaging the firmware form's window class. Read-back replies
 * arrive on a reader thread instead. storeFrame stores each at its index, and receiveFrame
 * messages the form classes as segments arrive and when the last index arrives. Images are cut
 * into 1024-byte segments, which segments counts.
 */
using System;
using System.IO;
using CommLibrary;

namespace digiMix18
{
    /// <summary>
    /// The data shared by the windows and the device clients: the firmware images to send, the
    /// DSP code and memory read back, and the sequences of the update, read and import jobs.
    /// </summary>
    public class XCoreData
    {
        public static XCoreData coreData;
        /// <summary>
        /// Sent with each command; the tests' frames carry the value 1 as bytes 0, 1 in positions 4
        /// to 7.
        /// </summary>
        public ushort APP_ID = 1;
        public ushort Device_ID = 1;
        /// <summary>
        /// Room for MAX_DSP_Package segments of MAX_DSP_Read_OneSeg bytes each; segment i starts at
        /// i times that size.
        /// </summary>
        public byte[] m_dspRead = new byte[FinalConst.MAX_DSP_Package * FinalConst.MAX_DSP_Read_OneSeg];
        /// <summary>
        /// Holds one whole reply frame per packet. importMemory replaces this array with a file's
        /// contents.
        /// </summary>
        public byte[] m_meoryRead = new byte[FinalConst.Memory_Max_Package * FinalConst.Meory_Per_Packeg_len];
        /// <summary>
        /// Segment count per target. It is 0 when the last updateMCUFirmware found no file for that
        /// target; firmware_data holds the matching image.
        /// </summary>
        public int[] firmware_segment = new int[FinalConst.MaxFileWareNum];
        private byte[][] firmware_data = new byte[FinalConst.MaxFileWareNum][];

        public static void shareData()
        {
            // Later calls keep the first instance, so the clients' handlers are attached only
            // once.
            if (coreData != null)
                return;
            coreData = new XCoreData();
            IoSocketProces.ioProc.frameHandler = coreData.receiveFrame;
            ComCilent.comCilent.frameHandler = coreData.receiveFrame;
        }

        /// <summary>
        /// Segment seg of target's image, 1024 bytes; the last segment is zero-padded.
        /// </summary>
        public byte[] getArayData(int target, int seg)
        {
            byte[] buf = new byte[FinalConst.Firmware_Max_len];
            byte[] image = firmware_data[target];
            int start = seg * FinalConst.Firmware_Max_len;
            // For a 1500-byte image, segment 0 copies bytes 0 to 1023. Segment 1 copies 476 bytes
            // from offset 1024 and leaves 548 zeros in the buffer.
            Array.Copy(image, start, buf, 0, Math.Min(buf.Length, image.Length - start));
            return buf;
        }

        public void cxhDSP_readData()
        {
            // Only sends the read request (command 0xF4 in the tests); the segments come back
            // later through receiveFrame.
            CMDSender.sendCMD_DSP_FirmwareRead();
        }

        /// <summary>
        /// Loads each file named FIRMWARE_Files[t] + ".bin" as target t's image, then resets the
        /// device into program mode and sends every loaded target, ending each with 0x04.
        /// </summary>
        public void updateMCUFirmware(string[] files)
        {
            for (int t = 0; t < FinalConst.MaxFileWareNum; t++)
            {
                // Every count is reset first, so a target with no matching file in this call is
                // skipped below, even if an earlier call loaded it.
                firmware_segment[t] = 0;
                foreach (string file in files)
                {
                    // Names are compared without their extension and case-sensitively. If two
                    // files match one target, the later file wins.
                    if (Path.GetFileNameWithoutExtension(file) == FinalConst.FIRMWARE_Files[t])
                    {
                        firmware_data[t] = File.ReadAllBytes(file);
                        firmware_segment[t] = segments(firmware_data[t].Length);
                    }
                }
            }
            // The reset and enter-program commands go out before any target, even when no file
            // matched.
            CMDSender.sendCMD_MCU_GotoRest(APP_ID, Device_ID);
            CMDSender.sendCMD_Begin_enterProgram();
            for (int t = 0; t < FinalConst.MaxFileWareNum; t++)
            {
                if (firmware_segment[t] == 0)
                    continue;
                // Announces target t and its segment count before its data; in the tests this is
                // the 0xF0 frame with target 1 and count 2.
                CMDSender.sendCMD_isReady(t);
                // The loop runs one step past the last index, to s equal to the count. In the
                // tests that step appears as a single 0x04 byte after the segments.
                for (int s = 0; s <= firmware_segment[t]; s++)
                    CMDSender.sendData_beginProgram(s, t);
            }
            CMDSender.sendMsgWithoutData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_MCU_FirmwareUpdate, FinalConst.MSG_MCU_FinishUpdate, 0);
        }

        public void updateDSPFirmware(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            // An empty file gives 0 segments, so only the announcement is sent.
            int totalSeg = segments(data.Length);
            CMDSender.sendCMD_DSP_GotoRest(APP_ID, Device_ID, totalSeg);
            for (int i = 0; i < totalSeg; i++)
            {
                // Each segment is cut to its real length. A 1500-byte file gives segments of 1024
                // and 476 bytes.
                int len = Math.Min(FinalConst.Firmware_Max_len, data.Length - i * FinalConst.Firmware_Max_len);
                byte[] seg = new byte[len];
                Array.Copy(data, i * FinalConst.Firmware_Max_len, seg, 0, len);
                CMDSender.sendCMD_DSP_FirmwareUpdate(i, seg, APP_ID, Device_ID);
            }
            CMDSender.sendMsgWithoutData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_DSP_FirmwareUpdate, FinalConst.MSG_DSP_FinishUpdate, 0);
        }

        public void importMemory(string file)
        {
            // The file replaces the array outright. The tests show sendCMD_ImportMemory(i) sending
            // packet i of this array under an import header.
            m_meoryRead = File.ReadAllBytes(file);
            for (int i = 0; i < FinalConst.Memory_Max_Package; i++)
                CMDSender.sendCMD_ImportMemory(i);
            CMDSender.sendMsgWithoutData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_Memory_ReadWrite, FinalConst.MSG_Memory_Import, 0);
        }

        private static int segments(int length)
        {
            // Ceiling division: 1500 bytes give (1500 + 1023) / 1024 = 2, 2048 give 2, and 0 gives
            // 0.
            return (length + FinalConst.Firmware_Max_len - 1) / FinalConst.Firmware_Max_len;
        }

        /// <summary>
        /// Stores a device reply: DSP segment i at i x 256 in m_dspRead, memory packet i whole at
        /// i x 3019 in m_meoryRead. Returns the reply's command and sets index to its segment or
        /// packet index.
        /// </summary>
        public int storeFrame(byte[] frame, out int index)
        {
            // In replies, the command is big-endian at bytes 9 and 10 and the index at bytes 11
            // and 12; outgoing frames have the command at byte 8. Index bytes 1, 0x41 give 1 × 256
            // + 65 = 321.
            int cmd = frame[9] * 0x100 + frame[10];
            index = frame[11] * 0x100 + frame[12];
            if (cmd == FinalConst.CMD_Read_DSPCode)
                Array.Copy(frame, FinalConst.DSP_Header_index_begin, m_dspRead, index * FinalConst.MAX_DSP_Read_OneSeg, FinalConst.MAX_DSP_Read_OneSeg);
            else if (cmd == FinalConst.CMD_MemoryExportAck)
                Array.Copy(frame, 0, m_meoryRead, index * FinalConst.Meory_Per_Packeg_len, FinalConst.Meory_Per_Packeg_len);
            // Frames with any other command are not stored, but their command is still returned.
            return cmd;
        }

        /// <summary>
        /// Runs on a client's reader thread, so it reaches the forms only through window messages.
        /// Each DSP segment reports its index. The end of a read is judged only by the index of the
        /// arriving reply, not by a count of replies received.
        /// </summary>
        private void receiveFrame(byte[] frame)
        {
            int index;
            int cmd = storeFrame(frame, out index);
            if (cmd == FinalConst.CMD_Read_DSPCode)
            {
                CMDSender.sendMsgWithoutData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_Reading, index);
                if (index == FinalConst.MAX_DSP_Package - 1)
                    CMDSender.sendMsgWithoutData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_ReadFinish, index);
            }
            else if (cmd == FinalConst.CMD_MemoryExportAck && index == FinalConst.Memory_Max_Package - 1)
            {
                CMDSender.sendMsgWithoutData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_Memory_ReadWrite, FinalConst.MSG_Memory_Export, index);
            }
        }
    }
}

/*
 * Assembles device command frames for firmware programming, DSP code reading and memory
 * import/export, and pushes each through Sendbyte to either the serial or the network client.
 * Hand-built frames put appID and deviceID in bytes 4–7 as hundreds and remainder, while the other
 * commands leave framing to LCommand. The static appID is shared state: the programming methods
 * overwrite it, and sendCMD_DSP_FirmwareRead and readExportAllMemory_toFile send whatever value it
 * last held. The two sendMsg methods instead notify a window found by its class name, passing
 * command codes and optional bytes in a COPYDATASTRUCT.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
namespace digiMix18
{
    class CMDSender
    {
        private const int SYNC_END = 0x40;
        /// <summary>
        /// A value of 1 routes Sendbyte to the serial client; any other value routes it to the
        /// network client.
        /// </summary>
        public static int accestype = 0; 
        public static int appID =1; 
        public static int deviceID = 1;

        /// <summary>
        /// App ID used for frames aimed at any target index above 0.
        /// </summary>
        public static int mcu1otherAppId = 1;
        public static void Sendbyte(byte[] data) {
            
            // Every send, including single-byte ones, first waits 100 ms, which spaces out
            // successive frames.
            System.Threading.Thread.Sleep(100);
            if(accestype == 1)
            {
                System.Diagnostics.Debug.WriteLine("ComCilent");
                CommLibrary.ComCilent.comCilent.sendByte(data);
            }else{
                System.Diagnostics.Debug.WriteLine("NetCilent");
                CommLibrary.IoSocketProces.ioProc.sendByte(data);
            }
        }
        /// <summary>
        /// tindex picks the target: 0 sends the MCU1 image with CMD_UPDATE_PROGRAMING_MCU1, while
        /// 1–4 use mcu1otherAppId and CMD_UPDATE_PROGRAMING_DSP_MCU2.
        /// </summary>
        public static  void sendData_beginProgram(int sindex,int tindex)
        {           
            if(tindex>0)
                appID = mcu1otherAppId;
            else
                appID = 1;
            // Once sindex reaches the target's segment count, the single byte 0x04 is sent instead
            // of a data frame; for example, with 40 segments, sindex 0–39 send data and 40 sends
            // 0x04.
            if (sindex >=XCoreData.coreData.firmware_segment[tindex])   //the max seg  number
            {
                int cc = 0x04;
                CommLibrary.IPProces.printAryByte("sendData_beginProgram1 command cmd byte:-- ", new byte[] { (byte)(cc) });
                CMDSender.Sendbyte(new byte[] { (byte)(cc) });
            }else{
                int len = 1040;

                byte[] mydata = new byte[len];
                mydata[0] = 0x01;    //H0
                mydata[1] = 0x20;   //H1
                mydata[2] = 0x03;    //H2
                mydata[3] = (byte)len; //length
                // The IDs are split in decimal, not into bytes: appID 257 gives 2 and 57.
                mydata[4] = (byte)(appID / 100);    //H
                mydata[5] = (byte)(appID % 100);         //L
                mydata[6] = (byte)(deviceID / 100);
                mydata[7] = (byte)(deviceID % 100);
                byte cmd = (byte)(tindex==0?FinalConst.CMD_UPDATE_PROGRAMING_MCU1:FinalConst.CMD_UPDATE_PROGRAMING_DSP_MCU2);
                mydata[8] = cmd; //cmd
                mydata[9] = (byte)tindex;      //uart
                // The segment index is big-endian: sindex 300 gives 0x01, 0x2C.
                mydata[10] = (byte)(sindex / 0x0100);
                mydata[11] = (byte)(sindex % 0x0100);
                switch (tindex)
                {
                    case 0:
                        // Copies Firmware_Max_len (1024) bytes into offsets 12–1035, so
                        // getArayData must return at least that many; target 4 leaves the payload
                        // zeroed.
                        Array.Copy(XCoreData.coreData.getArayData(0,sindex), 0, mydata, 12, FinalConst.Firmware_Max_len);
                        break;
                    case 1:
                        Array.Copy(XCoreData.coreData.getArayData(1,sindex), 0, mydata, 12, FinalConst.Firmware_Max_len);
                        break;
                    case 2:
                        Array.Copy(XCoreData.coreData.getArayData(2,sindex), 0, mydata, 12, FinalConst.Firmware_Max_len);
                        break;
                    case 3:
                        Array.Copy(XCoreData.coreData.getArayData(3,sindex), 0, mydata, 12, FinalConst.Firmware_Max_len);
                        break;
                    case 4:
                        break;
                }
                // Bytes 1036–1039 close the frame right after the 1024-byte payload.
                mydata[1036] = 0x00;   //check
                mydata[1037] = 0x00;   //check
                mydata[1038] = 0x00;   //check
                mydata[1039] = SYNC_END;   //end
                CommLibrary.IPProces.printAryByte("sendData_beginProgram command cmd byte:-- ", mydata);
                CMDSender.Sendbyte(mydata);
            }
            
        }

        public static  void sendCMD_isReady(int  index)
        {
            byte[] mydata = new byte[15];
            // Index 0 uses appID 1 and every other index uses mcu1otherAppId, mirroring the choice
            // in sendData_beginProgram.
            if (index == 0)
                appID = 1;
            else
                appID = mcu1otherAppId;
            mydata[0] = 0x01;    //H0
            mydata[1] = 0x20;   //H1
            mydata[2] = 0x03;    //H2
            mydata[3] = 15; //length
            mydata[4] = (byte)(appID / 100);    //H
            mydata[5] = (byte)(appID % 100);         //L
            mydata[6] = (byte)(deviceID / 100);
            mydata[7] = (byte)(deviceID % 100);
            if (index == 0)
                mydata[8] = FinalConst.CMD_READY_PREPARE_MCU1; //cmd
            else
                mydata[8] = FinalConst.CMD_READY_PREPARE_MCU2;     //cmd
            mydata[9] = (byte)index;      //uart
            // Announces the target's segment count big-endian, the same number
            // sendData_beginProgram compares sindex against.
            mydata[10] = (byte)(XCoreData.coreData.firmware_segment[index] >> 8); //seg_index           
            mydata[11] = (byte)(XCoreData.coreData.firmware_segment[index] & 0xFF); //seg_index          
            mydata[12] = 0x01;   //check
            // An index above 4 leaves byte 13 at zero.
            if (index < 4)
                mydata[13] = 0x01;   //check
            else if(index == 4)
                mydata[13] = 0x15;   //check
            mydata[14] = SYNC_END;   //end
            CMDSender.Sendbyte(mydata);
            CommLibrary.IPProces.printAryByte("sendCMD_isReady command cmd byte:-- ", mydata);
        }
        public static  void sendCMD_Begin_enterProgram()
        {
            byte[] mydata = new byte[11];
            // Resets the shared appID to 1, which later field-based commands will then send.
            appID = 1;
            mydata[0] = 0x01;    //H0
            mydata[1] = 0x20;   //H1
            mydata[2] = 0x03;    //H2
            mydata[3] = 11; //length
            mydata[4] = (byte)(appID / 100);    //H
            mydata[5] = (byte)(appID % 100);         //L
            mydata[6] = (byte)(deviceID / 100);
            mydata[7] = (byte)(deviceID % 100);
            mydata[8] = FinalConst.CMD_ENTER_PROGRAM_MCU1;     //cmd
            mydata[9] = 0x00;      //uart         
            mydata[10] = SYNC_END;   //end
            CommLibrary.IPProces.printAryByte("sendCMD_Begin_enterProgram command cmd byte:-- ", mydata);
            CMDSender.Sendbyte(mydata);
        }
        //Send Command  0xEE
        public static  void sendCMD_MCU_GotoRest(ushort appID, ushort deviceID)      
        {           
            // The appID and deviceID parameters shadow the static fields, so this frame uses the
            // caller's IDs and the fields stay as they are.
            int len = 12;
            LCommand lcommand = new LCommand(len ,FinalConst.CMD_MCU_IAP_Enter_IN_App);
            lcommand.ID_Machine = appID;
            lcommand.Device_ID = deviceID;           
            byte[] mydata = lcommand.getPackage_withoutDataArray();
            CommLibrary.IPProces.printAryByte("command cmd byte:-- ", mydata);
            CMDSender.Sendbyte(mydata);
        }

        public static  void sendCMD_DSP_GotoRest(int appID, int deviceID,int totalSeg)
        {
            int len = 12;
            LCommand lcommand = new LCommand(len, FinalConst.CMD_DSP_EnterUpdateBegin);
            lcommand.ID_Machine = appID;
            lcommand.Device_ID = deviceID;
            byte[] buffer = new byte[2];
            // The total segment count is split in decimal: 322 gives 3 and 22.
            buffer[0] = (byte)(totalSeg / 100);
            buffer[1] = (byte)(totalSeg % 100);
            byte[] mydata = lcommand.getPackage_withDataArray(buffer);
            CommLibrary.IPProces.printAryByte("send cmd dsp goto reset command cmd byte:-- ", mydata);
            CMDSender.Sendbyte(mydata);
        }
        //Send Command END
        
        public static   void sendCMD_DSP_FirmwareUpdate(int index, byte[] fileData,int appID , int deviceID)
        {
            // Frame length Firmware_DSP_TransLen (1039); this method does no slicing itself, and
            // index goes with fileData to getPackage_withDataArray.
            int len = FinalConst.Firmware_DSP_TransLen;

            LCommand lcommand = new LCommand(len, FinalConst.CMD_DSP_DO_PROGRAM);
            lcommand.ID_Machine = appID;
            lcommand.Device_ID = deviceID;
            byte[] mydata = lcommand.getPackage_withDataArray(fileData, index);
            CommLibrary.IPProces.printAryByte("cmd DSP send byte send  dsp firmwareUpdate-- ", mydata);
            CMDSender.Sendbyte(mydata);
        }

        public static   void sendCMD_DSP_FirmwareRead()
        {

            int len = 12;
            LCommand lcommand = new LCommand(len, FinalConst.CMD_Read_DSPCode);
            // Uses the static appID and deviceID as last set by the programming methods.
            lcommand.ID_Machine = appID;
            lcommand.Device_ID = deviceID;
            byte[] buffer = new byte[2];
            buffer[0] = 0x03;
            buffer[1] = 0x16;
            byte[] mydata = lcommand.getPackage_withDataArray(buffer);
            CommLibrary.IPProces.printAryByte("command cmd byte:-- ", mydata);
            CMDSender.Sendbyte(mydata);
        }
        
        public static void readExportAllMemory_toFile()
        {
            // MIN_LEN_PACK makes this a 10-byte frame with no payload, addressed with the static
            // IDs.
            int len = FinalConst.MIN_LEN_PACK;
            LCommand lcommand = new LCommand(len, FinalConst.CMD_MemoryExport);
            lcommand.ID_Machine = appID;
            lcommand.Device_ID =deviceID;
            byte[] mydata = lcommand.getPackage_withoutDataArray();
            CommLibrary.IPProces.printAryByte("memory export to file command cmd byte:-- ", mydata);
            CMDSender.Sendbyte(mydata);            
        }

        public static void sendCMD_ImportAllMemory(byte[] rData,int appID,int deviceID)
        {
            // 0x00bcb is 3019, the same number as Meory_Per_Packeg_len, the slice size
            // sendCMD_ImportMemory passes in.
            int len = 0x00bcb;
            LCommand lcommand = new LCommand(len, FinalConst.CMD_MemoryImport);   
            lcommand.ID_Machine = appID;
            lcommand.Device_ID = deviceID;
            byte[] mydata = lcommand.getPackage_withDataMemory(rData);
            CMDSender.Sendbyte(mydata);
        }

        public static  void sendCMD_ImportMemory(int index)
        {

            byte[] senddata = new byte[FinalConst.Meory_Per_Packeg_len];
            // Takes the index-th 3019-byte slice of m_meoryRead; for example, index 2 covers
            // offsets 6038–9056. The array must hold (index+1)*3019 bytes or Array.Copy throws.
            Array.Copy(XCoreData.coreData.m_meoryRead, index * FinalConst.Meory_Per_Packeg_len, senddata, 0, FinalConst.Meory_Per_Packeg_len);
            // Uses the IDs held in coreData rather than the static fields.
            CMDSender.sendCMD_ImportAllMemory(senddata, XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);
        }


        public static void sendMsgWithData(string strClass, int MSG, byte[] tdata, int hCMD, int lCMD)
        {
            // A null payload sends nothing; only the debug trace records it.
            if (tdata == null)
            {
                Debug.WriteLine("data is null array ,so return");
                return ;
            }
            IntPtr ptr = CommLibrary.MessageHelper.FindWindow(strClass, null);
            if (ptr == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return ;
            }
            CommLibrary.COPYDATASTRUCT cds = new CommLibrary.COPYDATASTRUCT();
            cds.dLength = tdata.Length;
            // preWph and preWpl carry the two command codes; DSPReadForm's handler switches on
            // preWph and reads preWpl as a progress index.
            cds.preWph = hCMD;	//mcu1
            cds.preWpl = lCMD;         //dsp
            // The bytes are copied into unmanaged memory so the pointer can cross to the receiving
            // window; the receiver must copy them before SendMessage returns, since the block is
            // freed right after.
            IntPtr buf = Marshal.AllocHGlobal(tdata.Length);
            cds.hData = buf;
            Marshal.Copy(tdata, 0, cds.hData, tdata.Length);
            CommLibrary.MessageHelper.SendMessage(ptr, MSG, IntPtr.Zero, ref cds);
            Marshal.FreeHGlobal(buf);
        }


        public static void sendMsgWithoutData(string strClass, int MSG, int hCMD, int lCMD)
        {
            // Same lookup as sendMsgWithData; a missing window ends the call silently.
            IntPtr ptr = CommLibrary.MessageHelper.FindWindow(strClass, null);
            if (ptr == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return ;
            }
            CommLibrary.COPYDATASTRUCT cds = new CommLibrary.COPYDATASTRUCT();
            cds.preWph = hCMD;	//mcu1
            cds.preWpl = lCMD;         //dsp
            // No payload: hData is null and dLength stays 0.
            cds.hData = IntPtr.Zero;
            CommLibrary.MessageHelper.SendMessage(ptr, MSG, IntPtr.Zero, ref cds);
        }
    }
}

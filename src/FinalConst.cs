/*
 * Holds the numeric and string constants shared across the program. These cover window message ids
 * and the event codes carried inside them, firmware type indices and file names, and segment and
 * frame sizes. They also cover frame header and end bytes, device command bytes, and INI section
 * and key names. The class has no methods; other classes only read these values.
 */
using System;
using System.Linq;

namespace digiMix18
{
    public class FinalConst
    {
        /**********CMD Value Bedgin****************************/
        public const int USER_MSG_MCU_FirmwareUpdate = 0x0402;
        /// <summary>
        /// These values are passed as the window message id; DSPReadForm acts only on
        /// USER_MSG_DSP_FirmwareRead.
        /// </summary>
        public const int USER_MSG_DSP_FirmwareRead = 0x0403;
        public const int USER_MSG_DSP_FirmwareUpdate = 0x404;
        public const int USER_MSG_Memory_ReadWrite = 0x0405;

        //MCU_Programing
        public const int MSG_MCU_setProgresMax     = 0x0300;
        /// <summary>
        /// Event codes travel in COPYDATASTRUCT.preWph under one of the message ids above.
        /// </summary>
        public const int MSG_Note_ProgresUpdate  = 0x0301;
        public const int MSG_MCU_FinishUpdate      = 0x0302;
        //DSP_Programing
        public const int MSG_DSP_setProgresMax    = 0x0303;
        public const int MSG_DSP_ProgresUpdate  = 0x0304;
        public const int MSG_DSP_FinishUpdate     = 0x0305;

        //MCU_II(i.e 1763 Inner Update 
        public const int MSG_MCU1763_FinishUpdate = 0x0310;
        
        //DSP_Read(RPM Update
        public const int MSG_DSP_Reading = 0x0306;
        /// <summary>
        /// DSPReadForm updates its bar on MSG_DSP_Reading and offers to save on MSG_DSP_ReadFinish.
        /// </summary>
        public const int MSG_DSP_ReadFinish= 0x0307;
        //Memory_Read/write
        public const int MSG_Memory_Export = 0x0308;
        public const int MSG_Memory_Import  = 0x0309;
        /**********CMD Value  End****************************/

        /*********** FileIO Begin****************/
        //Fileware Type
        public const int FVM_MCUI = 0;
        public const int FVM_FDSP = 1;
        public const int FVM_FMCUII = 2;
        public const int FVM_FRPM = 3;
        public const int FVM_FRIO = 4;
        public const int FVM_FRVA = 5;
        public const int FVM_FRVC = 6;
	    
        /// <summary>
        /// Seven names, one per index 0–6, the same count as the FVM_ values; six of them end in a
        /// space that is part of the text.
        /// </summary>
        public static String[]  STRFirmares ={	"MCU1 ",
										"MCUII ",
										"DSPI ",
										"DSPII ",
										"RIO200 ",
										"RVA200 ",
										"RVC1000"
									};
        /// <summary>
        /// Four file-name entries, matching MaxFileWareNum.
        /// </summary>
        public static String[] FIRMWARE_Files ={"MB0126001505","KB0122001505","DA0120001505","DB0120001505"};
        public const int MaxFileWareNum = 4;
        public const int Memory_Max_Package = 33;
        /// <summary>
        /// Size of each memory slice that sendCMD_ImportMemory copies and sends.
        /// </summary>
        public const int Meory_Per_Packeg_len = 3019;
        /// <summary>
        /// 1024 bytes of firmware per programming frame, filling offsets 12–1035 of the 1040-byte
        /// frame.
        /// </summary>
        public const int Firmware_Max_len = 0x00400;
        public const int Firmware_MCU_TransLen = 0x0000040f;
        /// <summary>
        /// 0x40f is 1039, the LCommand frame length for each DSP programming packet.
        /// </summary>
        public const int Firmware_DSP_TransLen = 0x0000040f;
        public const String FirmwareUpdateClass = "FirmwareUpdateWindow";
        public const String DspReadFormClass = "DSPReadWindow";
        public const String FILE_MEMORY_Filter = "Memory File|*.Memy";

        /*********** FileIO End***************/

        /*********** Command Utral Begin*******/

        public const int MIN_LEN_PACK = 0x0A;
        /// <summary>
        /// 0x0A gives the 10-byte frame used for the memory export request.
        /// </summary>
        public const int FILE_Len_Max = 3000;
        public const int ID_MACHINE = 0x02;
        public const int ID_LOCAL = 0x1000;
        /// <summary>
        /// Same values as the frame header 01 20 03 and end byte 0x40 that ByteX and CMDSender
        /// write without these constants.
        /// </summary>
        public const int UTRAL_H0 = 0x01;
        public const int UTRAL_H1 = 0x20;
        public const int UTRAL_H2 = 0x03;
        public const int UTRAL_End = 0x40;
        public const int CMD_CHECK_DEVICE = 0xAA;

        /// <summary>
        /// Command bytes are sent in byte 8 of hand-built frames or given to LCommand.
        /// </summary>
        public const int CMD_MCU_IAP_Enter_IN_App = 0xEE;    //Reset into Program Mode
        public const int CMD_MCU_READY_PROGRAM = 0xEF;      //mcuI is ready to programming
        public const int CMD_MCU_FINISH_PROGRAM = 0xF1;     //finish mcuI programing


        /* MCU1763 */
        public const int CMD_SEARCH_DEVICE_MCU1 = 0xF9;      //search device command ,check the mcu1763 can communicate with p
        public const int CMD_READY_PREPARE_MCU2 = 0xF0;      //set dsp is refesh state 
        /// <summary>
        /// Shares 0xF1 with CMD_MCU_FINISH_PROGRAM, so the byte alone does not tell the two apart.
        /// </summary>
        public const int CMD_UPDATE_PROGRAMING_DSP_MCU2 = 0xF1;      //cmd update priview ,such as send dsp data 0xF3
        public const int CMD_ENTER_PROGRAM_MCU1 = 0xF8;
        public const int CMD_READY_PREPARE_MCU1 = 0xFA;      //set refresh state
        public const int CMD_UPDATE_PROGRAMING_MCU1 = 0xFB;      //cmd update priview ,such as send dsp data 0xF3

        /*for read dsp code 0xF4*/
        public const int CMD_READ_DSP = 0xF2; //from 1763  
        /// <summary>
        /// Shares 0xF2 with CMD_READ_DSP.
        /// </summary>
        public const int CMD_DSP_EnterUpdateBegin = 0xF2;      //Goto Reset    0xF2
        public const int CMD_DSP_DO_PROGRAM = 0xF3;
        public const int CMD_DSP_Finish_PROGRAM = 0xF5;
        public const int SCAN_ALL_APID = 0xFFFF;
        public const int CMD_Read_DSPCode = 0xF4;

        /// <summary>
        /// Used by DSPReadForm as the full progress value.
        /// </summary>
        public const int MAX_DSP_Package = 0x142;  //322

        public const int CMD_READY_STOP = 0xE0;
        public const int CMD_GETADDRS_RECALL = 0x21;
        public const int CMD_MemoryExport = 0x66;
        public const int CMD_MemoryExportAck = 0x6A;
        public const int CMD_MemoryImport = 0x69;

        //dsp read app
        public const int MAX_DSP_Read_OneSeg = 0x100;    //256
        public const int DSP_Header_index_begin = 0x0D; 
        public const int LEN_DeviceName = 16;   
      
        /// <summary>
        /// Section and key under which the device IP is stored.
        /// </summary>
        public const String INI_IP_Section = "IP-Config";
        public const String INI_KEY_IP = "DeviceIP";

        public const String INI_Firmware_Section = "ver";
        public const String INI_KEY_MCUV = "MCU_VER";
        /// <summary>
        /// Keys are matched by their string text; for example, INI_KEY_MCUIIV reads DSP1_VER.
        /// </summary>
        public const String INI_KEY_DSPV = "KEY_VER";
        public const String INI_KEY_MCUIIV = "DSP1_VER";
        public const String INI_KEY_RPM = "DSP2_VER";
        public const String INI_KEY_RVC = "RVC_Ver";
        public const String INI_KEY_RIO = "RIO_Ver";
        public const String INI_KEY_RVA = "RVA_Ver";
        /// <summary>
        /// Section name followed by its four key names.
        /// </summary>
        public const String INI_Fireware_Name = "Fireware-name";
        public const String INI_Name_MCU = "MCU";
        public const String INI_Name_KEY = "KEY";
        public const String INI_Name_DSP1 = "DSP1";
        public const String INI_Name_DSP2 = "DSP2";


    }
}

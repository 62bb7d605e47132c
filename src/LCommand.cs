using System;

namespace digiMix18
{
    /// <summary>
    /// Builds a frame to the device: 01 20 03, the low byte of the length, app and device ids
    /// split by decimal 100, the command at byte 8, data from byte 9, end byte 0x40.
    /// </summary>
    class LCommand
    {
        public int ID_Machine;
        public int Device_ID;
        private byte[] data;
        private int cmd;

        public LCommand(int len, int cmd)
        {
            data = new byte[len];
            this.cmd = cmd;
        }

        private byte[] stamp()
        {
            data[0] = FinalConst.UTRAL_H0;
            data[1] = FinalConst.UTRAL_H1;
            data[2] = FinalConst.UTRAL_H2;
            data[3] = (byte)data.Length;
            data[4] = (byte)(ID_Machine / 100);
            data[5] = (byte)(ID_Machine % 100);
            data[6] = (byte)(Device_ID / 100);
            data[7] = (byte)(Device_ID % 100);
            data[8] = (byte)cmd;
            data[data.Length - 1] = FinalConst.UTRAL_End;
            return data;
        }

        public byte[] getPackage_withoutDataArray()
        {
            return stamp();
        }

        public byte[] getPackage_withDataArray(byte[] buffer)
        {
            Array.Copy(buffer, 0, data, 9, buffer.Length);
            return stamp();
        }

        /// <summary>
        /// Segment index split by decimal 100 at bytes 9, 10; at most 1024 bytes of fileData from
        /// byte 11.
        /// </summary>
        public byte[] getPackage_withDataArray(byte[] fileData, int index)
        {
            data[9] = (byte)(index / 100);
            data[10] = (byte)(index % 100);
            Array.Copy(fileData, 0, data, 11, fileData.Length);
            return stamp();
        }

        /// <summary>
        /// rData is one whole packet as the device exported it; its header and end are stamped over.
        /// </summary>
        public byte[] getPackage_withDataMemory(byte[] rData)
        {
            Array.Copy(rData, data, data.Length);
            return stamp();
        }
    }
}

/*
 * Builds a fixed-length command frame: header 01 20 03, the length big-endian in bytes 3–4, ID
 * bytes 7–8, a big-endian command in bytes 9–10 and 0x40 last. The Get methods store the XOR of
 * every other byte at lenth-2 and return the data array itself.
 */
using System;

namespace digiMix18
{
    public class ByteX
    {
        public byte[] data;
        public int lenth;
        public ByteX(int Len ,int CMD , int HighLocal_ID = 0 , int LowLocal_ID = 0)
        {
            this.lenth = Len;
            data = new byte[Len];
            data[0] = 0x01;
            data[1] = 0x20;
            data[2] = 0x03;
            // Len 300 gives 0x01 and 0x2C.
            data[3] = (byte)(Len / 0x100);    //Length H
            data[4] = (byte)(Len % 0x100);    //Length L
            data[5] = 0x00;
            data[6] = 0x02;
            data[7] = (byte)(HighLocal_ID);         //H
            data[8] = (byte)(LowLocal_ID);
            data[9] = (byte)(CMD / 0x100);
            data[10] = (byte)(CMD % 0x100);
            data[Len-1] = 0x40;            //END
        }
        
        public byte[] GetDataWithSourceAndCheckData(byte[] package)
        {
            // The payload goes at offset 11; at most lenth-13 bytes leave the checksum and end
            // byte untouched.
            System.Array.Copy(package, 0, data, 11, package.Length);
            int i = lenth - 2;
            data[i] = data[0];
            for (int j = 1; j < i; j++)
            {
                data[i] ^= data[j];
            }                   
            data[i] ^= data[lenth-1];
            return data;
        }

        public byte[] GetDataWithoutSourceAndCheckData()
        {
            int i = lenth - 2;
            data[i] = data[0];
            for (int j = 1; j < i; j++)
            {
                data[i] ^= data[j];
            }
            data[i] ^= data[lenth - 1];
            return data;
        }
        public void sendData() { 
                  
        }
    }
}

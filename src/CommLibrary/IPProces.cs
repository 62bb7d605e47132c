using System;
using System.Diagnostics;
using System.IO;

namespace CommLibrary
{
    public class IPProces
    {
        public static void printAryByte(string title, byte[] data)
        {
            Debug.WriteLine(title + BitConverter.ToString(data).Replace("-", " "));
        }

        /// <summary>
        /// Reads one device frame: bytes 0..4, then the rest by the big-endian length in bytes 3, 4.
        /// Returns null once the stream has ended.
        /// </summary>
        public static byte[] readFrame(Stream stream)
        {
            byte[] head = new byte[5];
            if (!readAll(stream, head, 0, 5))
                return null;
            int len = head[3] * 0x100 + head[4];
            byte[] frame = new byte[len];
            Array.Copy(head, frame, 5);
            return readAll(stream, frame, 5, frame.Length - 5) ? frame : null;
        }

        private static bool readAll(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0)
                    return false;
                offset += n;
                count -= n;
            }
            return true;
        }

        /// <summary>
        /// Hands every frame read from stream to handler until the stream ends or fails.
        /// </summary>
        public static void readFrames(Stream stream, Action<byte[]> handler)
        {
            try
            {
                byte[] frame;
                while ((frame = readFrame(stream)) != null)
                {
                    printAryByte("receive frame byte:-- ", frame);
                    handler(frame);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("frame reader stopped: " + ex.Message);
            }
        }
    }
}

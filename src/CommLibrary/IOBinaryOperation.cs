/*
 * Writes a byte array to a file, creating or overwriting it.
 */
using System.IO;

namespace CommLibrary
{
    public class IOBinaryOperation
    {
        public static void writeBinaryToFile(string name, byte[] data)
        {
            File.WriteAllBytes(name, data);
        }
    }
}

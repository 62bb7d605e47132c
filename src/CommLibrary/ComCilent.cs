/*
 * Keeps one port at a time in the shared comCilent. open closes any earlier port, opens the new
 * one and starts the reader only when opening succeeds. sendByte writes only while that port
 * reports open. XCoreData.shareData sets frameHandler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace CommLibrary
{
    /// <summary>
    /// Serial client to the device at 115200 8N1; frames it reads go to frameHandler on a
    /// background thread.
    /// </summary>
    public class ComCilent
    {
        public static ComCilent comCilent = new ComCilent();
        public Action<byte[]> frameHandler;
        private SerialPort port;

        public void open(string portName)
        {
            if (port != null)
                port.Close();
            port = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
            try
            {
                port.Open();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("open " + portName + " failed: " + ex.Message);
                // After a failed open, the new, unopened port stays in the field, so isReady
                // returns false and sendByte writes nothing.
                return;
            }
            Stream stream = port.BaseStream;
            // The lambda looks frameHandler up as each frame arrives, so a handler set after open
            // still gets frames; while it is null, frames are dropped.
            Thread reader = new Thread(() => IPProces.readFrames(stream, f => frameHandler?.Invoke(f)));
            reader.IsBackground = true;
            reader.Start();
        }

        public bool isReady()
        {
            return port != null && port.IsOpen;
        }

        public void sendByte(byte[] data)
        {
            if (!isReady())
            {
                Debug.WriteLine("serial port not open, nothing sent");
                return;
            }
            port.Write(data, 0, data.Length);
        }
    }
}

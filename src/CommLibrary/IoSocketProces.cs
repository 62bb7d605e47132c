/*
 * Keeps one TCP connection at a time in the shared ioProc. connect closes any earlier client,
 * connects and starts the frame reader on the socket stream only when connecting succeeds.
 * sendByte writes while the client reports connected. The form connects to DEVICE_PORT.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

namespace CommLibrary
{
    /// <summary>
    /// TCP client to the device; frames it reads go to frameHandler on a background thread.
    /// </summary>
    public class IoSocketProces
    {
        public const int DEVICE_PORT = 5000;
        public static IoSocketProces ioProc = new IoSocketProces();
        public Action<byte[]> frameHandler;
        private TcpClient client;

        public void connect(string ip, int port)
        {
            if (client != null)
                client.Close();
            client = new TcpClient();
            try
            {
                client.Connect(ip, port);
            }
            catch (SocketException ex)
            {
                Debug.WriteLine("connect " + ip + ":" + port + " failed: " + ex.Message);
                // After a failed connect, the new, unconnected client stays in the field, so
                // isReady returns false and sendByte writes nothing.
                return;
            }
            NetworkStream stream = client.GetStream();
            // frameHandler is looked up for each frame, so XCoreData.shareData can set it before
            // or after connect.
            Thread reader = new Thread(() => IPProces.readFrames(stream, f => frameHandler?.Invoke(f)));
            reader.IsBackground = true;
            reader.Start();
        }

        public bool isReady()
        {
            // TcpClient.Connected reflects the last socket operation, so a peer that has closed
            // can still show true until a read or write fails.
            return client != null && client.Connected;
        }

        public void sendByte(byte[] data)
        {
            if (!isReady())
            {
                Debug.WriteLine("socket not connected, nothing sent");
                return;
            }
            client.GetStream().Write(data, 0, data.Length);
        }
    }
}

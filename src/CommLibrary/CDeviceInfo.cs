namespace CommLibrary
{
    /// <summary>
    /// The connected device: its address (IP or serial port), app id and device id.
    /// </summary>
    public class CDeviceInfo
    {
        private string address;
        private int appID;
        private int deviceID;

        public CDeviceInfo(string address, int appID, int deviceID)
        {
            this.address = address;
            this.appID = appID;
            this.deviceID = deviceID;
        }

        public string getDevInfo()
        {
            return string.Format("Device {0}  App ID {1}  Device ID {2}", address, appID, deviceID);
        }
    }
}

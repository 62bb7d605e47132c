/*
 * Drives the device from one window. Buttons choose serial or TCP access, pick files and run each
 * job on a worker task through runJob. When a job ends, runJob refreshes the connection LED and
 * shows any error. The constructor readies the shared XCoreData, reads the device IP from
 * config.ini in the program folder and creates a hidden receiver of class FirmwareUpdateClass.
 * Jobs and the reply handler send their completion messages to that class, and
 * WindowMsg_recevierWndProc turns them into status text. For a memory export, it also writes the
 * read-back memory to the chosen file.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using CommLibrary;
namespace digiMix18
{
    /// <summary>
    /// FirmwareUpdateForm.xaml 的交互逻辑
    /// </summary>
    public partial class FirmwareUpdateForm : Window
    {
        private AboutWindow aboutWin;
        /// <summary>
        /// The export path chosen by the user. It is read only later, when the export-finished
        /// message arrives, so it must be set before the export job starts.
        /// </summary>
        private string memoryFile;
        /// <summary>
        /// Held in a field so the receiver, and with it the window procedure delegate, stays alive
        /// as long as the form.
        /// </summary>
        private MessageReceiver m_MsgRecver;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public FirmwareUpdateForm()
        {
            InitializeComponent();
            // Must run before any connection or job: it creates coreData and attaches its frame
            // handler to both clients. Later calls do nothing.
            XCoreData.shareData();
            // Completion messages are sent to this class name, so this form is where they are
            // received.
            m_MsgRecver = new MessageReceiver(FinalConst.FirmwareUpdateClass, "Firmware Update Form");
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_recevierWndProc);
            // A capacity of 64 bounds the value read. A missing file or key leaves the empty
            // default.
            StringBuilder ip = new StringBuilder(64);
            GetPrivateProfileString(FinalConst.INI_IP_Section, FinalConst.INI_KEY_IP, "", ip, ip.Capacity, AppDomain.CurrentDomain.BaseDirectory + "config.ini");
            ipTb.Text = ip.ToString();
        }

        void WindowMsg_recevierWndProc(object sender, MessageEventArgs e)
        {
            // Messages outside the range from USER_MSG_MCU_FirmwareUpdate to
            // USER_MSG_Memory_ReadWrite are ignored. USER_MSG_DSP_FirmwareUpdate, sent here after
            // a DSP update, is handled only if its value lies in that range.
            if (e.Message < FinalConst.USER_MSG_MCU_FirmwareUpdate || e.Message > FinalConst.USER_MSG_Memory_ReadWrite)
                return;
            // Any message in the range is read as a COPYDATASTRUCT at lParam, and preWph selects
            // the case.
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
            switch (cds.preWph)
            {
                case FinalConst.MSG_MCU_FinishUpdate:
                    statusLb.Text = "Firmware update finished";
                    break;
                case FinalConst.MSG_DSP_FinishUpdate:
                    statusLb.Text = "DSP update finished";
                    break;
                case FinalConst.MSG_Memory_Export:
                    // Writes the whole m_meoryRead array, one stored reply frame per packet index,
                    // to the path saved when the export began.
                    IOBinaryOperation.writeBinaryToFile(memoryFile, XCoreData.coreData.m_meoryRead);
                    statusLb.Text = "Memory exported to " + memoryFile;
                    break;
                case FinalConst.MSG_Memory_Import:
                    statusLb.Text = "Memory imported";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs a job off the UI thread, then shows the connection state and any failure.
        /// </summary>
        private void runJob(Action job)
        {
            statusLb.Text = "Working...";
            // The continuation runs on the synchronization context captured here, so runJob must
            // be called on the UI thread. It refreshes the LED after every job, including failed
            // ones.
            Task.Run(job).ContinueWith(t =>
            {
                updateLed();
                if (t.IsFaulted)
                    statusLb.Text = t.Exception.InnerException.Message;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static string[] pickFiles(FileDialog dlg, string filter)
        {
            // Dialogs open in the program folder. Null means the user cancelled; otherwise
            // FileNames holds the chosen paths.
            dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            dlg.Filter = filter;
            return dlg.ShowDialog() == true ? dlg.FileNames : null;
        }

        private void updateLed()
        {
            // An accestype of 1 means serial and any other value means TCP; the LED follows only
            // the client of the current mode.
            bool ready = CMDSender.accestype == 1 ? ComCilent.comCilent.isReady() : IoSocketProces.ioProc.isReady();
            XCover.setLedStatus(ready ? XCover.LED_Status.led_green : XCover.LED_Status.led_default, conLed);
        }

        private void connectBtn_Click(object sender, RoutedEventArgs e)
        {
            // The mode is switched before connecting, so updateLed reports the TCP client even if
            // the connect fails.
            CMDSender.accestype = 0;
            // The text is copied on the UI thread because the worker task may not read WPF
            // controls.
            string ip = ipTb.Text;
            runJob(() => IoSocketProces.ioProc.connect(ip, IoSocketProces.DEVICE_PORT));
        }

        private void comBtn_Click(object sender, RoutedEventArgs e)
        {
            CMDSender.accestype = 1;
            string port = comTb.Text;
            runJob(() => ComCilent.comCilent.open(port));
        }

        private void updateFirmwareBtn_Click(object sender, RoutedEventArgs e)
        {
            // Several files may be picked; updateMCUFirmware matches each file by name against the
            // known targets.
            string[] files = pickFiles(new OpenFileDialog { Multiselect = true }, "Bin File|*.bin");
            if (files != null)
                runJob(() => XCoreData.coreData.updateMCUFirmware(files));
        }

        private void updateDSPBtn_Click(object sender, RoutedEventArgs e)
        {
            string[] files = pickFiles(new OpenFileDialog(), "Bin File|*.bin");
            if (files != null)
                runJob(() => XCoreData.coreData.updateDSPFirmware(files[0]));
        }

        private void readDSPBtn_Click(object sender, RoutedEventArgs e)
        {
            DSPReadForm form = new DSPReadForm();
            form.Owner = this;
            // The address shown follows the current access mode.
            string address = CMDSender.accestype == 1 ? comTb.Text : ipTb.Text;
            form.updateDeviceInfo(new CDeviceInfo(address, XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID));
            form.updateLed(IoSocketProces.ioProc.isReady());
            form.ShowDialog();
        }

        private void exportMemoryBtn_Click(object sender, RoutedEventArgs e)
        {
            string[] files = pickFiles(new SaveFileDialog(), FinalConst.FILE_MEMORY_Filter);
            if (files != null)
            {
                memoryFile = files[0];
                // This job does not write the file. Replies arrive through receiveFrame, and the
                // file is written when the message for the last packet reaches this form.
                runJob(CMDSender.readExportAllMemory_toFile);
            }
        }

        private void importMemoryBtn_Click(object sender, RoutedEventArgs e)
        {
            string[] files = pickFiles(new OpenFileDialog(), FinalConst.FILE_MEMORY_Filter);
            // importMemory replaces m_meoryRead with the file's bytes and sends it packet by
            // packet.
            if (files != null)
                runJob(() => XCoreData.coreData.importMemory(files[0]));
        }

        private void aboutBtn_Click(object sender, RoutedEventArgs e)
        {
            // One About window is created on first use and shown again on later clicks.
            if (aboutWin == null)
                aboutWin = new AboutWindow();
            aboutWin.Show();
            aboutWin.Activate();
        }
    }
}

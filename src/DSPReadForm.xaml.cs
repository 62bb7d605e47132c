/*
 * Drives a DSP code read from the device. The button starts cxhDSP_readData, and progress and
 * completion arrive as window messages on a receiver registered under the class name
 * DSPReadWindow. The finished data in coreData.m_dspRead can then be saved to a .bin file. The
 * receiver is static and shared, so each form subscribes in its constructor and unsubscribes when
 * closing; the read button stays disabled from the start of a read until popupDialogForChoose
 * runs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using CommLibrary;
namespace digiMix18
{
    /// <summary>
    /// DSPReadForm.xaml 的交互逻辑
    /// </summary>
    public partial class DSPReadForm : Window
    {
        
        /// <summary>
        /// Reused for every save from this form; InitialDirectory is set to the program folder
        /// before each showing.
        /// </summary>
        private SaveFileDialog saveDlg = new SaveFileDialog();
        public DSPReadForm()
        {

            InitializeComponent();
            XCoreData.shareData();
            // The receiver is static: each form adds its handler here and removes it when it closes.
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_recevierWndProc);
        }
        
        void WindowMsg_recevierWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == FinalConst.USER_MSG_DSP_FirmwareRead)
            {
                // lParam points at the COPYDATASTRUCT sent by the other side; preWph picks the
                // event and preWpl carries the package index.
                COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                switch (cds.preWph)
                {
                    case FinalConst.MSG_DSP_Reading:
                        int i = cds.preWpl;
                        pbar.Value = i;
                        updatePrecent(i);                       
                        break;
                    case FinalConst.MSG_DSP_ReadFinish:
                        {
                            // MAX_DSP_Package (322) fills the bar regardless of the last index
                            // reported.
                            pbar.Value = FinalConst.MAX_DSP_Package;
                            rdspLb.Text = "100%";
                            this.popupDialogForChoose();                                                       

                        }
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Whatever is chosen, the read button is enabled again for a new read.
        /// </summary>
        public void popupDialogForChoose()
        {
            if (MessageBox.Show("Do you want to save to file ?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                System.Diagnostics.Debug.WriteLine("you choose yes item to save");
                saveDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
                saveDlg.Filter = "Bin File|*.bin";
                saveDlg.OverwritePrompt = true;

                if (saveDlg.ShowDialog() == true)
                {
                    string fname = saveDlg.FileName;
                    IOBinaryOperation.writeBinaryToFile(fname, XCoreData.coreData.m_dspRead);
                }
            }
            readDSPBtn.IsEnabled = true;
        }
        public void updateDeviceInfo(CDeviceInfo dev)
        {
            devinfoLb.Text = dev.getDevInfo();
        }
        public void updatePrecent(int index)
        {
            // The percentage counts index as zero-based and truncates: with Maximum 322, index 160
            // gives 161/322 = 50%, and index 321 gives 100%.
            int a = (int)this.pbar.Maximum;
            double pre = (double)(index+1) / a;
            int pret = (int)(pre * 100.0);
            rdspLb.Text = String.Format("{0}%", pret);            
        }
        private void readDSPBtn_Click(object sender, RoutedEventArgs e)
        {
            Button tBtn = (Button)sender;
            // The read starts only when the network client reports ready; otherwise the button
            // stays usable.
            if (IoSocketProces.ioProc.isReady())
            {
                XCoreData.coreData.cxhDSP_readData();
                tBtn.IsEnabled = false;
            }else
            {
                MessageBox.Show("No net work connected ,please recheck ");
                tBtn.IsEnabled = true;
            }
        }
        public void updateLed(Boolean sts)
        {
            if (sts)
            {
                XCover.setLedStatus(XCover.LED_Status.led_green, conLed);
            }else
            {
                XCover.setLedStatus(XCover.LED_Status.led_default, conLed);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void manualExportBtn_Click(object sender, RoutedEventArgs e)
        {
            this.popupDialogForChoose();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A new delegate for the same method and instance compares equal, so this removes the
            // handler added in the constructor.
            m_MsgRecver.WndProc -= new EventHandler<MessageEventArgs>(WindowMsg_recevierWndProc);
            // Setting DialogResult needs the window to have been opened with ShowDialog.
            this.DialogResult = true;
        }
        /// <summary>
        /// Created once by the static initializer before any form exists; its class name matches
        /// FinalConst.DspReadFormClass for FindWindow lookups.
        /// </summary>
        private static MessageReceiver m_MsgRecver = new MessageReceiver("DSPReadWindow", "ReadDsp from Device Form");
    }
    
}

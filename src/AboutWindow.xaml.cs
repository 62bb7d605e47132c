using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace digiMix18
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Assembly asm = Assembly.GetExecutingAssembly();
            softname.Content = asm.GetCustomAttribute<AssemblyProductAttribute>().Product;
            version.Content = "Version " + asm.GetName().Version;
            copyright.Content = asm.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            // Cancelling the close keeps this instance alive so a later Show can reuse it.
            e.Cancel = true;
        }
    }

}

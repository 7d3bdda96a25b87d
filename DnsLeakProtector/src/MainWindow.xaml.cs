using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace DnsLeakProtector
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public class MainWindow : Window, System.Windows.Markup.IComponentConnector
    {
        bool isProtecting;
        internal Button ProtectButton;
        public  MainWindow()
        {
            InitializeComponent();
            Protector.Initialize();
        }
        private void ProtectButton_Click(object sender, RoutedEventArgs e)
        {
            if (isProtecting)
                Protector.StopDNSLeakProtection();
            else
                Protector.StartDNSLeakProtection();
            isProtecting = !isProtecting;
            ProtectButton.Content = isProtecting ? "Stop DNS leak protection" : "Start DNS leak protection";
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.Title = "DNS Leak Protector";
            this.Width = 320;
            this.Height = 120;
            this.Content = new Button { Content = "Start DNS leak protection", Margin = new Thickness(16) };
            ((System.Windows.Markup.IComponentConnector)this).Connect(1, this.Content);
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.ProtectButton = (Button)target;
                this.ProtectButton.Click += new RoutedEventHandler(this.ProtectButton_Click);
            }
        }
    }
}

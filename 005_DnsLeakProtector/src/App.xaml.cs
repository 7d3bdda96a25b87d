using Tally;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DnsLeakProtector {
    /// <summary>
    /// Interaction logic for App.xaml  
    /// </summary>
    public class App : Application 
    {
        public App()
        {
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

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
            HockeyAppHelper.Configure(AppDomain.CurrentDomain, typeof(App).Assembly.GetName().Version.ToString(), "DnsLeakProtector", "DnsLeakProtector", Environment.UserName);
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new MainWindow().Show();
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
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

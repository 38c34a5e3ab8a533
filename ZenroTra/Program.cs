using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using System;
using System.Windows.Threading;
using ZenroTra.View;

namespace ZenroTra
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            ConfigureLog();
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.Idle += delegate { RunDispatcherQueue(); };
            System.Windows.Forms.Application.Run(new LicenseActivationForm());
        }

        /// <summary>
        /// Sends what the program logs to ZenroTra.log beside it.
        /// </summary>
        internal static void ConfigureLog()
        {
            FileAppender objAppender = new FileAppender { File = "ZenroTra.log", Layout = new PatternLayout("%date %-5level %logger - %message%newline") };
            objAppender.ActivateOptions();
            BasicConfigurator.Configure(objAppender);
        }

        /// <summary>
        /// Runs the work queued on the WPF dispatcher, such as the form's alerts: under Mono nothing else runs it.
        /// </summary>
        internal static void RunDispatcherQueue()
        {
            DispatcherFrame objFrame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => objFrame.Continue = false));
            Dispatcher.PushFrame(objFrame);
        }
    }
}

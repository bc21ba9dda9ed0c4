using MotionStudio.OscilloScope;
using MotionStudio.OscilloScope.Common;
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;

namespace OscilloScopeHostExample
{
    /// <summary>
    /// Does the host program's part and no more: a window whose handle is the scope's parent.
    /// With no argument it opens the live scope on the simulated drive; with an .lscsf file the
    /// offline view; with an .opz archive it extracts the scope file first.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var application = new Application();
            var window = new Window { Title = "OscilloScope host", Width = 1400, Height = 820 };
            window.SourceInitialized += (s, e) => Open(new WindowInteropHelper(window).Handle, args);
            application.Run(window);
        }

        private static void Open(IntPtr parent, string[] args)
        {
            if (args.Length == 0)
            {
                var frame = OscilloScopeManager.OpenOnlineFrame(parent, 0, 0, 1380, 780, new SimulatedDrive.SimulatedDrive());
                var host = (IOscilloScopeHost)((AdornerDecorator)HwndSource.FromHwnd(frame).RootVisual).Child;
                host.DriverInfo = SimulatedDrive.SimulatedDrive.CreateDriverInfo();
                return;
            }

            var path = args[0];
            if (string.Equals(Path.GetExtension(path), ".opz", StringComparison.OrdinalIgnoreCase))
            {
                string parameterPath = null;
                OscilloScopeManager.ExtractScopeFile(args[0], ref path, ref parameterPath);
            }

            OscilloScopeManager.OpenOfflineFrame(parent, path, "Data Source={0}", string.Empty, IntPtr.Zero);
        }
    }
}

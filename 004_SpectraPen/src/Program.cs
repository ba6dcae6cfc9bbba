using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using log4net.Config;
using SpectraPen.Form;

namespace SpectraPen
{
    static class Program
    {
        /// <summary>
        /// Set by --fake-device: the main window talks to the emulated device (FakeIO) instead of
        /// the serial port.
        /// </summary>
        internal static bool FakeDevice;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // log4net is set up before any form is created. The relative path resolves against the
            // current working directory.
            XmlConfigurator.Configure(new FileInfo("Spectrapen.config"));
            FakeDevice = args.Contains("--fake-device");
            if (FakeDevice)
                DeviceLib.FakeHardware.CheckIfFileExist(Path.GetDirectoryName(Application.ExecutablePath));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

}

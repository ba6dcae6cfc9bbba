using System;
using System.Windows.Forms;
using System.IO;
using log4net.Config;
using SpectraPen.Form;

namespace SpectraPen
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // log4net is set up before any form is created. The relative path resolves against the
            // current working directory.
            XmlConfigurator.Configure(new FileInfo("Spectrapen.config"));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

}

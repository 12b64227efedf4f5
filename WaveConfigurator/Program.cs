using System;
using System.Windows.Forms;
using WaveConfigurator.Forms;

namespace WaveConfigurator
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms and its common dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}

using System;
using System.Windows.Forms;

namespace MCI
{
    static class Program
    {
        /// <summary>
        /// Makes the application object, which opens the inventory database, then runs the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new cApp();
            Application.Run(new frmMain());
        }
    }
}

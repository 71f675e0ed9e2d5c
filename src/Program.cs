/*
 * Starts the WinForms program: sets visual styles and text rendering, runs
 * ApplicationData.initApp, then opens FrmLogin.
 */
using System;

using System.Windows.Forms;

namespace RWK151Tool
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ApplicationData.initApp();

            Application.Run(new FrmLogin());
        }
    }
}

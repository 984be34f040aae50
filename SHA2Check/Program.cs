/*
 * Starts the Windows Forms application with visual styles and GDI+ text rendering off, then runs
 * MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace SHA2Check
{
    static class Program
    {
        /// <summary>
        /// Hlavní vstupní bod aplikace.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}

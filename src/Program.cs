/*
 * Starts the Windows Forms application with visual styles and GDI+ text rendering, then runs Form1
 * until it closes.
 */
using System;
using System.Windows.Forms;

namespace Win16NewExecutableFormatViewer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}

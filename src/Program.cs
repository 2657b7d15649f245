using System;

namespace MsrdToNex5App
{
    /// <summary>
    /// Starts the converter's main window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.Run(new MainForm());
        }
    }
}

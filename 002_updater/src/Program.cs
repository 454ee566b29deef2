/*
 * Starts the updater's Windows Forms window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace updater
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}

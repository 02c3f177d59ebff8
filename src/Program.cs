/*
 * Runs a frmUpdate window on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace AmarPOSUpdater
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmUpdate());
        }
    }
}

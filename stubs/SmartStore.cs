// Stand-in for SmartStore.exe, the Amar Pro point-of-sale program that the updater backs up, replaces
// and starts: a window titled SmartStore and nothing more.
using System;
using System.Windows.Forms;

namespace SmartStore
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "SmartStore";
            Application.Run(form);
        }
    }
}

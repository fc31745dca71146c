using System;
using System.Windows.Forms;

namespace IOPUpdater
{
    static class Program
    {
        // The main entry point of IOP Updater
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before the first window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new IOPUpdater());
        }
    }
}

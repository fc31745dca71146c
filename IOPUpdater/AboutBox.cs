/*
 * Shows an about dialog built on WizardQuery, with the program name, the running
 * Application.ProductVersion and its purpose.
 */
namespace IOPUpdater
{
    using System.Windows.Forms;

    // About box: program name and version
    public class AboutBox : WizardQuery
    {
        public AboutBox()
            : base("IOP Updater\r\nVersion " + Application.ProductVersion + "\r\nUpdates the SINAMICS IOP operator panel")
        {
            Text = "About IOP Updater";
        }
    }
}

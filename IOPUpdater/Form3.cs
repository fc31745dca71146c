namespace IOPUpdater
{
    using System.Windows.Forms;

    // About box: program name and version
    public class Form3 : WizardQuery
    {
        public Form3()
            : base("IOP Updater\r\nVersion " + Application.ProductVersion + "\r\nUpdates the SINAMICS IOP operator panel")
        {
            Text = "About IOP Updater";
        }
    }
}

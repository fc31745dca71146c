namespace IOPUpdater
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    // Wrapper for detecting mass store device: asks the user to connect the IOP without holding ESC.
    // OK looks for the panel's drive and fills Globals.CONNECTED_MASS_STORE_*; Cancel sets Globals.MESSAGE_BOX_CANCEL
    public class Reconnect_Mass_Store_IOP_Form : Reconnect_IOP_Form
    {
        public Reconnect_Mass_Store_IOP_Form()
        {
            MessageLabel.Text = "Please connect the IOP WITHOUT holding its ESC key (mass storage\r\nmode), wait until its drive appears, then click OK.";
            Text = "Connect IOP";
        }

        // Returns the ready drive whose total size is one of IOP_SIZES.IOPSIZE, or null
        public static DriveInfo FindIOPDrive()
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.IsReady && Array.IndexOf(IOP_SIZES.IOPSIZE, drive.TotalSize) >= 0) return drive;
                }
                catch (Exception) { }   // drive vanished or is not accessible - skip it
            }
            return null;
        }//FindIOPDrive

        protected override void OK_Button_Click(object sender, EventArgs e)
        {
            DriveInfo drive = FindIOPDrive();
            if (drive == null)
            {
                // stay open so the user can reconnect and try again
                MessageLabel.ForeColor = Color.Red;
                MessageLabel.Text = "IOP not found - please reconnect the IOP without holding ESC,\r\nthen click OK again.";
                return;
            }
            Globals.CONNECTED_MASS_STORE_DRIVELETTER = drive.Name;
            Globals.CONNECTED_MASS_STORE_CAPACITY = drive.AvailableFreeSpace;   // free space
            Globals.CONNECTED_MASS_STORE_TOTALSIZE = drive.TotalSize;
            base.OK_Button_Click(sender, e);
        }//OK_Button_Click
    }
}

namespace IOPUpdater
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    // Wrapper for detecting mass store device: asks the user to connect the IOP without holding ESC.
    // OK looks for the panel's drive and fills Globals.CONNECTED_MASS_STORE_*; Cancel sets Globals.MESSAGE_BOX_CANCEL
    public class Reconnect_Mass_Store_IOP_Form : Form
    {
        private Label MessageLabel;
        private Button OK_Button;
        private Button Cancel_Button;

        public Reconnect_Mass_Store_IOP_Form()
        {
            MessageLabel = new Label { Location = new Point(12, 12), Size = new Size(376, 60) };
            MessageLabel.Text = "Please connect the IOP WITHOUT holding its ESC key (mass storage\r\nmode), wait until its drive appears, then click OK.";
            OK_Button = new Button { Name = "OK_Button", Text = "OK", Location = new Point(232, 80), Size = new Size(75, 25) };
            OK_Button.Click += new EventHandler(OK_Button_Click);
            Cancel_Button = new Button { Name = "Cancel_Button", Text = "Cancel", Location = new Point(313, 80), Size = new Size(75, 25) };
            Cancel_Button.Click += new EventHandler(Cancel_Button_Click);

            Text = "Connect IOP";
            ClientSize = new Size(400, 117);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.AddRange(new Control[] { MessageLabel, OK_Button, Cancel_Button });
            AcceptButton = OK_Button;
            CancelButton = Cancel_Button;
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

        private void OK_Button_Click(object sender, EventArgs e)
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
            DialogResult = DialogResult.OK;
            Close();
        }//OK_Button_Click

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            Globals.MESSAGE_BOX_CANCEL = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }//Cancel_Button_Click

        // Closing the window with its X counts as Cancel
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK) Globals.MESSAGE_BOX_CANCEL = true;
            base.OnFormClosing(e);
        }//OnFormClosing
    }
}

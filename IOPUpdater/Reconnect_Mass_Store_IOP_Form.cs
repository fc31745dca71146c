namespace IOPUpdater
{
    using System;
    using System.Drawing;

    // Wrapper for detecting mass store device: asks the user to connect the IOP without holding ESC.
    // OK looks for the panel's drive, which fills Globals.CONNECTED_MASS_STORE_*; Cancel sets Globals.MESSAGE_BOX_CANCEL
    public class Reconnect_Mass_Store_IOP_Form : Reconnect_IOP_Form
    {
        public Reconnect_Mass_Store_IOP_Form()
        {
            MessageLabel.Text = "Please connect the IOP WITHOUT holding its ESC key (mass storage\r\nmode), wait until its drive appears, then click OK.";
            Text = "Connect IOP";
        }

        /// <summary>
        /// An empty drive letter from the detection means the panel was not found.
        /// </summary>
        protected override void OK_Button_Click(object sender, EventArgs e)
        {
            // the main window's own detection of the panel's drive
            if (MainWindow.Mass_Store_IOP_Detect("", "Mass_Store_Check").driveletter == "")
            {
                // stay open so the user can reconnect and try again
                MessageLabel.ForeColor = Color.Red;
                MessageLabel.Text = "IOP not found - please reconnect the IOP without holding ESC,\r\nthen click OK again.";
                // Returning without setting DialogResult keeps the modal dialog open.
                return;
            }
            // The base sets OK, so OnFormClosing leaves MESSAGE_BOX_CANCEL alone.
            base.OK_Button_Click(sender, e);
        }//OK_Button_Click
    }
}

namespace IOPUpdater
{
    using System.Drawing;
    using System.Windows.Forms;

    // Wait window shown (non-modal) by Install_Driver while the IOP driver installs; the caller sets Text and closes it
    public class InstallingDriverForm : Form
    {
        private Label MessageLabel;

        public InstallingDriverForm()
        {
            // The label fills the 320x64 client area less a 12-pixel margin: 12 + 296 + 12 = 320
            // wide and 12 + 40 + 12 = 64 high.
            MessageLabel = new Label { Location = new Point(12, 12), Size = new Size(296, 40) };
            MessageLabel.Text = "Installing the IOP driver, please wait...";
            MessageLabel.TextAlign = ContentAlignment.MiddleCenter;

            Text = "Installing Driver...";
            ClientSize = new Size(320, 64);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;         // only the caller closes it
            Controls.Add(MessageLabel);
        }
    }
}

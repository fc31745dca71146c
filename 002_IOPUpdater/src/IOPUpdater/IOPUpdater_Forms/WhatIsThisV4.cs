namespace IOPUpdater
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    // Explains the V4.X pool checkbox of the language panel ("sinamics" pool)
    public class WhatIsThisV4 : Form
    {
        private Label InfoLabel;
        private Button OK_Button;

        public WhatIsThisV4()
        {
            InfoLabel = new Label { Location = new Point(12, 12), Size = new Size(376, 60) };
            InfoLabel.Text = "V4.X is the SINAMICS parameter set (\"sinamics\" pool).\r\nInstall it to use the IOP with drives that have firmware V4.x.";
            OK_Button = new Button { Name = "OK_Button", Text = "OK", Location = new Point(313, 80), Size = new Size(75, 25) };
            OK_Button.Click += new EventHandler(OK_Button_Click);

            Text = "What is V4.X?";
            ClientSize = new Size(400, 117);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.AddRange(new Control[] { InfoLabel, OK_Button });
            AcceptButton = OK_Button;
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }//OK_Button_Click
    }
}

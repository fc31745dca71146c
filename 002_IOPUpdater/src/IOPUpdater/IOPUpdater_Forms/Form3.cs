namespace IOPUpdater
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    // About box: program name and version
    public class Form3 : Form
    {
        private Label AboutLabel;
        private Button OK_Button;

        public Form3()
        {
            AboutLabel = new Label { Location = new Point(12, 12), Size = new Size(276, 50) };
            AboutLabel.Text = "IOP Updater\r\nVersion " + Application.ProductVersion + "\r\nUpdates the SINAMICS IOP operator panel";
            OK_Button = new Button { Name = "OK_Button", Text = "OK", Location = new Point(213, 70), Size = new Size(75, 25) };
            OK_Button.Click += new EventHandler(OK_Button_Click);

            Text = "About IOP Updater";
            ClientSize = new Size(300, 107);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.AddRange(new Control[] { AboutLabel, OK_Button });
            AcceptButton = OK_Button;
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }//OK_Button_Click
    }
}

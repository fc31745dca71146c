namespace IOPUpdater
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    // Shows the description of a wizard package (opened from the Wizard Options Selection panel);
    // the About box and the What-is-this windows show their text the same way
    public class WizardQuery : Form
    {
        private Label DescriptionLabel;
        private Button OK_Button;

        public WizardQuery(string description)
        {
            // The layout fits the 400x117 client area: the button's 313 + 75 = 388 leaves a
            // 12-pixel right margin.
            DescriptionLabel = new Label { Location = new Point(12, 12), Size = new Size(376, 60) };
            DescriptionLabel.Text = description;
            OK_Button = new Button { Name = "OK_Button", Text = "OK", Location = new Point(313, 80), Size = new Size(75, 25) };
            OK_Button.Click += new EventHandler(OK_Button_Click);

            Text = "Wizard Package";
            ClientSize = new Size(400, 117);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.AddRange(new Control[] { DescriptionLabel, OK_Button });
            // Enter triggers OK. With no CancelButton, Esc does nothing, and the X closes with
            // DialogResult Cancel.
            AcceptButton = OK_Button;
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }//OK_Button_Click
    }
}

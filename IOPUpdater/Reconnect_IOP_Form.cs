namespace IOPUpdater
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    // Asks the user to reconnect the IOP while holding its ESC key (firmware update mode)
    // OK closes; Cancel (or closing the window) sets Globals.MESSAGE_BOX_CANCEL
    public class Reconnect_IOP_Form : Form
    {
        protected Label MessageLabel;
        private Button OK_Button;
        private Button Cancel_Button;

        public Reconnect_IOP_Form()
        {
            MessageLabel = new Label { Location = new Point(12, 12), Size = new Size(376, 60) };
            MessageLabel.Text = "Please disconnect the IOP, then reconnect it while holding its\r\nESC key (firmware update mode), then click OK.";
            OK_Button = new Button { Name = "OK_Button", Text = "OK", Location = new Point(232, 80), Size = new Size(75, 25) };
            OK_Button.Click += new EventHandler(OK_Button_Click);
            Cancel_Button = new Button { Name = "Cancel_Button", Text = "Cancel", Location = new Point(313, 80), Size = new Size(75, 25) };
            Cancel_Button.Click += new EventHandler(Cancel_Button_Click);

            Text = "Reconnect IOP";
            ClientSize = new Size(400, 117);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.AddRange(new Control[] { MessageLabel, OK_Button, Cancel_Button });
            AcceptButton = OK_Button;
            CancelButton = Cancel_Button;
        }

        // A background step shows the dialog on the main window's thread (Mono's X11 driver paints from one thread only); it still waits for the answer
        public new DialogResult ShowDialog()
        {
            IOPUpdater updater = MainWindow;
            // Invoke blocks this background thread until the dialog closes, so the caller still
            // gets the answer. The main window owns the dialog either way.
            if (updater.InvokeRequired) return (DialogResult)updater.Invoke(new Func<DialogResult>(() => base.ShowDialog(updater)));
            return base.ShowDialog(updater);
        }//ShowDialog

        // The program's main window, whose thread shows the dialog and whose detection finds the panel
        protected static IOPUpdater MainWindow
        {
            // First() throws when no IOPUpdater window is open.
            get { return Application.OpenForms.OfType<IOPUpdater>().First(); }
        }

        /// <summary>
        /// Virtual so the mass-storage variant can look for the drive before letting the dialog
        /// close.
        /// </summary>
        protected virtual void OK_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }//OK_Button_Click

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }//Cancel_Button_Click

        // Cancel, or closing the window with its X, sets Globals.MESSAGE_BOX_CANCEL
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Any result but OK counts as cancel, including the X button and Esc through
            // CancelButton. This form only sets the flag, so the caller must reset it before
            // showing.
            if (DialogResult != DialogResult.OK) Globals.MESSAGE_BOX_CANCEL = true;
            base.OnFormClosing(e);
        }//OnFormClosing
    }
}

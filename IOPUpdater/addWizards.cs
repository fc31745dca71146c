/*
 * Starts, shows and cancels the wizard selection screen. Three menu and tool strip entries run the
 * same worker, which disables the main controls and passes through the modal reconnect dialog
 * before showing the wizard panel, or restores the controls if that dialog was cancelled. Continue
 * marks the language cancel button so that a later cancel returns here, and then starts the worker
 * that opens the language options. Select All and Default check or clear the same seven wizard
 * boxes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {
 
        #region addWizards



        /// <summary>
        /// This handler, toolStripMenuItem2_Click and toolStripButton4_Click all start the same
        /// worker, which throws InvalidOperationException if it is still running.
        /// </summary>
        private void addWizardsToolStripMenuItem_Click(object sender, EventArgs e)
        {

            //start the background thread
            backgroundAddWizards.RunWorkerAsync();

        }  // end of addWizardsToolStripMenuItem_Click()

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            backgroundAddWizards.RunWorkerAsync();
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            backgroundAddWizards.RunWorkerAsync();
        }

        private void WizCancelbutton_Click(object sender, EventArgs e)
        {
            cancel_wiz();
        }    // end of  WizCancelbutton_Click()

        /// <summary>
        /// Both option panels are hidden, because the cancel can come from either the wizard or the
        /// language stage.
        /// </summary>
        private void cancel_wiz()
        {
            // This function cancels out of the process of wizard selection and updating process

            //Assume connection state is invalid
            Globals.CURRENT_IOP_STATE_VALID = false;

            OptionsHide();
            WizOptionsHide();
            DefaultShow();

            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = true));

        }  //  enf of cancel_wiz()



        /// <summary>
        /// Mirrors the wizard-click worker, except that it ends with the wizard panel instead of
        /// the language options.
        /// </summary>
        private void backgroundAddWizards_DoWork(object sender, DoWorkEventArgs e)
        {
            //disable all the existing controls
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = false));

            //**** Wrapper for detecting mass store device ****
            Globals.MESSAGE_BOX_CANCEL = false;  // ensure this is initialized to the correct value
            // The using block disposes the modal reconnect dialog once it closes.
            using (var reconnectIOP = new Reconnect_Mass_Store_IOP_Form())
                reconnectIOP.ShowDialog();


            // The flag is cleared before the dialog and read after it, so only this showing
            // counts; it is reset again so that the next check starts false.
            if (Globals.MESSAGE_BOX_CANCEL)
            {
                Globals.MESSAGE_BOX_CANCEL = false;
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = true));
                return;
            }
            //**** *******************************************

            DefaultHide();
            // With the controls still disabled, only the wizard panel's own buttons remain usable.
            OptionsHide();
            WizOptionsShow();



        } // end of  backgroundAddWizards_DoWork()

        #region Wiz Options
        /// <summary>
        /// Setting FromWizSelection makes a later cancel on the language screen go back to the
        /// wizard selection instead of the default view.
        /// </summary>
        private void WizContinueButton_Click(object sender, EventArgs e)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => ((TagClass)this.Cancel_Lang_Button.Tag).FromWizSelection = true));
            backgroundWizClick.RunWorkerAsync();
        }

       
        /// <summary>
        /// Clears the description that the wizard panel shows for a box once the mouse leaves it.
        /// </summary>
        private void WizBox_MouseLeave(object sender, EventArgs e)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.WizPanelInfo.Text = ""));
        }

        private void WizSelAllButton_Click(object sender, EventArgs e)
        {
            WizAllChange(true);
        }

        /// <summary>
        /// Default clears every box, the same as WizAllChange(false).
        /// </summary>
        private void WizDefaultButton_Click(object sender, EventArgs e)
        {
            WizAllChange(false);
        }

        /// <summary>
        /// Sets all seven wizard boxes to the same state; a new wizard box must be added here for
        /// Select All and Default to include it.
        /// </summary>
        private void WizAllChange(bool check)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.ExtendedSafetyBox.Checked = check));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.OpenLoopBox.Checked = check));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.ClosedLoopBox.Checked = check));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.RollerConveyorBox.Checked = check));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.StagingBox.Checked = check));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.BoostBox.Checked = check));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.PIDBox.Checked = check));

        }

        #endregion

        #endregion


    }
}

using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {

        // Click on Basic Wiz Options box unticks all others automatically
        private void Basic_Wiz_Box_CheckedChanged(object sender, EventArgs e)
        {
            // Forces the box back on, so it can never be unticked. Setting Checked to true when it
            // is already true raises no second CheckedChanged, so this does not recurse.
            this.Invoke(new MethodInvoker(() => { Basic_Wiz_Box.Checked = true; }));
        }//Basic_Wiz_Box_CheckedChanged
        
        // Link to documentation for more information
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start with a web address opens it in the default browser.
            Process.Start("http://support.vendor.example/WW/llisapi.dll?query=IOP+operating+instructions&func=cslib.cssearch&content=adsearch%2Fadsearch.aspx&lang=en&siteid=csius&objaction=cssearch&searchinprim=&nodeid99=&redir=false&x=30&y=4");
        }//linkLabel1_LinkClicked
        
        // Link to see all wizards available to download
        private void DownloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://support.vendor.example/WW/view/en/67273266");
            // The second window is the efs/wizards folder beside the executable, where downloaded
            // wizard folders are copied. Windows accepts the doubled slashes.
            Process.Start(Path.GetDirectoryName(Application.ExecutablePath) + "//efs//wizards//");
        }// DownloadLink_LinkClicked

        // Displays info whilst mouse hovers above download link text box
        private void DownloadLink_MouseEnter(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(() => { WizPanelInfo.Text = "Opens two windows, one to download from,the other to download to\n\r copy the contents of the unzipped downloaded folder into the other\n\r opened window with 32 character foldernames (efs\\wizards)"; }));
        }//DownloadLink_MouseEnter()

        // Button on Wizard Options Selection Panel - Basic Package - clicking opens wizard commands window
        private void Basic_Wiz_label_Click(object sender, EventArgs e)
        {
            // Each package label only shows a modal text window; nothing is selected or installed
            // here.
            WizardQuery wiz = new WizardQuery("Basic Commissioning and Basic Safety Wizards - installed by default");
            wiz.ShowDialog();
        }// Basic_Wiz_label_Click

        // Button on Wizard Options Selection Panel - Extended Safety Package - clicking opens wizard commands window
        private void ExtendedSafetylabel_Click(object sender, EventArgs e)
        {
            WizardQuery wiz = new WizardQuery("Extended Safety Wizards for S110 and G120 Products");
            wiz.ShowDialog();
        }//ExtendedSafetylabel_Click

        // Button on Wizard Options Selection Panel - Open Loop Package - clicking opens wizard commands window
        private void OpenLooplabel_Click(object sender, EventArgs e)
        {
            WizardQuery wiz = new WizardQuery("Open Loop Pump, Fan and Compressor Wizards");
            wiz.ShowDialog();
        }//OpenLooplabel_Click

        // Button on Wizard Options Selection Panel - Closed Loop Package - clicking opens wizard commands window
        private void ClosedLooplabel_Click(object sender, EventArgs e)
        {
            WizardQuery wiz = new WizardQuery("Closed Loop Pump, Fan and Compressor Wizards");
            wiz.ShowDialog();
        }//ClosedLooplabel_Click

        // Button on Wizard Options Selection Panel - Roller Conveyor - clicking opens wizard commands window
        private void RollerConveyorlabel_Click(object sender, EventArgs e)
        {
            WizardQuery wiz = new WizardQuery("Roller Conveyor Wizard");
            wiz.ShowDialog();
        }//RollerConveyorlabel_Click

        // Button on Wizard Options Selection Panel - PID Staging - clicking opens wizard commands window
        private void Staginglabel_Click(object sender, EventArgs e)
        {
            WizardQuery wiz = new WizardQuery("PID Pump and Fan Staging Wizards");
            wiz.ShowDialog();
        }//Staginglabel_Click

        // Button on Wizard Options Selection Panel - Boost Wizard - clicking opens wizard commands window
        private void Boostlabel_Click(object sender, EventArgs e)
        {
            WizardQuery wiz = new WizardQuery("Boost Wizard");
            wiz.ShowDialog();
        }// Boostlabel_Click

        // Button on Wizard Options Selection Panel - PID Wizard - clicking opens wizard commands window
        private void PIDlabel_Click(object sender, System.EventArgs e)
        {
            WizardQuery wiz = new WizardQuery("PID Wizard");
            wiz.ShowDialog();
        }//PIDlabel_Click

        // Button on Wizard Options Selection panel - Refresh (update) wizard list
        private void Refresh_Click(object sender, EventArgs e)
        {
            // Rebuilds the wizard list so folders copied in since the panel opened are shown.
            WizOptionsShow();
        }//Refresh_Click

        // function to check availabillity of updates
        private void ShowUpdates(object sender, EventArgs e)
        {
            ShowUpdatesNoVars();
        }//ShowUpdates

        // Defines which menu items are visible on the Tool Strip
        private void ShowUpdatesNoVars()
        {
            // Check to see which firmware files are available and make them visible, if any are unavailable, make invisible
            Bootloader_Version(false);
            // Bootloader_Version runs first so UPDATABLE_BOOTLOADER is current. Every change goes
            // through Invoke, so this method may run on a worker thread. File names are relative,
            // so they are looked up in the current working directory, not the executable's folder.
            if (ENABLES.CHINESE_UPDATE)
            {
                // Chinese items need all three: the enable flag, an updatable bootloader and the
                // Chinese firmware file. Otherwise each item is hidden explicitly, since an
                // earlier call may have shown it.
                if (Globals.UPDATABLE_BOOTLOADER && File.Exists("IOP_Firmware_chn.bin"))
                {
                    this.Invoke(new MethodInvoker(() => { programChineseIOPToolStripMenuItem.Visible = true; }));
                    this.Invoke(new MethodInvoker(() => { programSimsun17ToolStripMenuItem.Visible = true; }));
                    this.Invoke(new MethodInvoker(() => { programSimsun20ToolStripMenuItem.Visible = true; }));
                    this.Invoke(new MethodInvoker(() => { programSimsun20BToolStripMenuItem.Visible = true; }));
                    this.Invoke(new MethodInvoker(() => { programChineseFirmwareToolStripMenuItem.Visible = true; }));
                    this.Invoke(new MethodInvoker(() => { toolStripSeparator7.Visible = true; }));
                    this.Invoke(new MethodInvoker(() => { AllActionsCNButton.Visible = true; }));
                }
                else
                {
                    this.Invoke(new MethodInvoker(() => { programChineseIOPToolStripMenuItem.Visible = false; }));
                    this.Invoke(new MethodInvoker(() => { programSimsun17ToolStripMenuItem.Visible = false; }));
                    this.Invoke(new MethodInvoker(() => { programSimsun20ToolStripMenuItem.Visible = false; }));
                    this.Invoke(new MethodInvoker(() => { programSimsun20BToolStripMenuItem.Visible = false; }));
                    this.Invoke(new MethodInvoker(() => { programChineseFirmwareToolStripMenuItem.Visible = false; }));
                    this.Invoke(new MethodInvoker(() => { toolStripSeparator7.Visible = false; }));
                    this.Invoke(new MethodInvoker(() => { AllActionsCNButton.Visible = false; }));
                }
            }
            else
            {
                this.Invoke(new MethodInvoker(() => { programChineseIOPToolStripMenuItem.Visible = false; }));
                this.Invoke(new MethodInvoker(() => { programSimsun17ToolStripMenuItem.Visible = false; }));
                this.Invoke(new MethodInvoker(() => { programSimsun20ToolStripMenuItem.Visible = false; }));
                this.Invoke(new MethodInvoker(() => { programSimsun20BToolStripMenuItem.Visible = false; }));
                this.Invoke(new MethodInvoker(() => { programChineseFirmwareToolStripMenuItem.Visible = false; }));
                this.Invoke(new MethodInvoker(() => { toolStripSeparator7.Visible = false; }));
                this.Invoke(new MethodInvoker(() => { AllActionsCNButton.Visible = false; }));
            }
            
            // Western items depend only on the firmware file, not on the bootloader revision.
            if (File.Exists("IOP_Firmware.bin"))
            {
                this.Invoke(new MethodInvoker(() => { allActionsToolStripMenuItem.Visible = true; }));
                this.Invoke(new MethodInvoker(() => { programFirmwareToolStripMenuItem.Visible = true; }));
                this.Invoke(new MethodInvoker(() => { AllActionsWesternButton.Visible = true; }));
            }
            else
            {
                this.Invoke(new MethodInvoker(() => { allActionsToolStripMenuItem.Visible = false; })); //Buttons cannot be offered if file cannot exist
                this.Invoke(new MethodInvoker(() => { programFirmwareToolStripMenuItem.Visible = false; }));
                this.Invoke(new MethodInvoker(() => { AllActionsWesternButton.Visible = false; }));
            }
            if (ENABLES.BOOTLOADER_UPDATE)
            {
                if (Globals.UPDATABLE_BOOTLOADER)
                {
                    // The parent menu shows if either bootloader file exists; each child shows
                    // only when its own file exists.
                    if (File.Exists("ld_boot.bin") || File.Exists("ld_boot_chn.bin"))
                    {
                        this.Invoke(new MethodInvoker(() => { updateBootloaderToolStripMenuItem.Visible = true; }));
                        // Visible if file exists
                        if (File.Exists("ld_boot.bin"))
                        {
                            this.Invoke(new MethodInvoker(() => { changeToNonChineseToolStripMenuItem.Visible = true; }));
                            if (File.Exists("ld_boot_chn.bin"))
                                this.Invoke(new MethodInvoker(() => { changeToChineseToolStripMenuItem.Visible = true; }));
                            else
                                this.Invoke(new MethodInvoker(() => { changeToChineseToolStripMenuItem.Visible = false; }));
                        }//if (File.Exists("ld_boot.bin"))
                        else
                        {
                            // This branch is reached only when ld_boot_chn.bin exists, so the
                            // Chinese item is shown without a further check.
                            this.Invoke(new MethodInvoker(() => { changeToNonChineseToolStripMenuItem.Visible = false; }));
                            this.Invoke(new MethodInvoker(() => { changeToChineseToolStripMenuItem.Visible = true; }));
                        }//if (File.Exists("ld_boot.bin")) else
                    }
                    else this.Invoke(new MethodInvoker(() => { updateBootloaderToolStripMenuItem.Visible = false; }));
                }//if (Globals.UPDATABLE_BOOTLOADER)
                else this.Invoke(new MethodInvoker(() => { updateBootloaderToolStripMenuItem.Visible = false; }));
            }
            else this.Invoke(new MethodInvoker(() => { updateBootloaderToolStripMenuItem.Visible = false; }));
        }//ShowUpdatesNoVars()

        // Function for reprogramming the Bootloader with the given file (Western or Chinese version)
        private void Bootloader_Update(string BinFileName, string Title)
        {
            // Reprograms the bootloader from BinFileName after two confirmations. All UI changes
            // go through Invoke, so it can be called from a worker thread.
            Reconnect_IOP_Form reconnectIOP;

            // check version info
            Bootloader_Version(false);

            // The revision check comes after both confirmations, so an old bootloader is reported
            // only once the user has agreed twice.
            if ((DialogResult)this.Invoke(new Func<DialogResult>(() => MessageBox.Show("Do you REALLY want to reprogram the Bootloader?\n\rIt could go horribly wrong if the power fails\n\ror the USB is disconnected in the ~22 seconds \n\rthat it takes", Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))) == DialogResult.Yes)
            {
                if ((DialogResult)this.Invoke(new Func<DialogResult>(() => MessageBox.Show("By Clicking on 'YES' you accept that\n\rit is entirely at your own risk and\n\rif it goes wrong you will be left with\n\ran IOP shaped paperweight\n\rDo you still wish to continue?", Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))) == DialogResult.Yes)
                {
                    // Set by the Bootloader_Version call at the top of this method.
                    if (Globals.UPDATABLE_BOOTLOADER)
                    {
                        // Make unclickable to prevent confusion

                        this.Invoke(new MethodInvoker(() => { toolStrip1.Enabled = false; }));
                        this.Invoke(new MethodInvoker(() => { button1.Enabled = false; }));
                        this.Invoke(new MethodInvoker(() => { menuStrip1.Enabled = false; }));
                        this.Invoke(new MethodInvoker(() => { button4.Enabled = false; }));
                        this.Invoke(new MethodInvoker(() => { checkBox1.Enabled = false; }));
                        // STDFUFiles.dll is replaced by the firmware variant before the transfer;
                        // every transfer in this file copies its own variant first. The delete
                        // must come first because File.Copy without overwrite throws when the
                        // target exists, and File.Delete does not throw for a missing file.
                        File.Delete("STDFUFiles.dll");
                        File.Copy("STDFUFilesFW.dll", "STDFUFiles.dll");
                        // The reconnect dialog is modal and must close before the transfer starts.
                        reconnectIOP = new Reconnect_IOP_Form();
                        reconnectIOP.ShowDialog();
                        // A true result is reported as interrupted or cancelled; false counts as
                        // completed.
                        if (IOP_FW_Update(BinFileName, 25000, 20, "BOOTLOADER", 22))
                        {
                            //If it goes wrong - feedback that transfer has been interrupted
                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Bootloader Update Cancelled" });
                        }
                        // Make clickable again
                        this.Invoke(new MethodInvoker(() => { toolStrip1.Enabled = true; }));
                        this.Invoke(new MethodInvoker(() => { button1.Enabled = true; }));
                        this.Invoke(new MethodInvoker(() => { menuStrip1.Enabled = true; }));
                        this.Invoke(new MethodInvoker(() => { button4.Enabled = true; }));
                        this.Invoke(new MethodInvoker(() => { checkBox1.Enabled = true; }));
                    }//IF updatable bootloader ends
                    else
                    {
                        //Display A message saying IOP ins't a REV_0152 so cannot update
                        textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                        textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Bootloader versions prior to REV_0152 cannot be updated" });
                    }//else of IF updatable bootloader 
                }//IF yes/no 2 endss
                else
                {
                    //User Cancel
                    textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                    textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Bootloader Update Cancelled" });
                }
            }//IF yes/no ends
            else
            {
                //User Cancel
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Bootloader Update Cancelled" });
            }
        }//Bootloader_Update()

        // On Click - activates Chinese Version Background Worker
        private void changeToChineseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException if this worker is still busy, so a
            // second click during a run must not reach it.
            backgroundChineseBootloader.RunWorkerAsync();
        }//changeToChineseToolStripMenuItem_Click
       
        // On Click - activates Chinese All Actions Background Worker
        private void chineseAll_Click(object sender, EventArgs e)
        {
            backgroundChineseAllActions.RunWorkerAsync();
        }

        // Function to perform all chinese actions
        private void backgroundChineseAllActions_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Sequence: bootloader check, format, SimSun17, SimSun20, SimSun20B, Chinese firmware,
            // then mass storage reconnect. Each step runs only if the one before returned false.
            // The first true reports that step as cancelled and skips the rest.
            Reconnect_IOP_Form reconnectForSimSun20;
            Reconnect_IOP_Form reconnectForSimSun20B;
            Reconnect_IOP_Form reconnectForFirmware;
            Reconnect_Mass_Store_IOP_Form usbform;
            // Refreshes UPDATABLE_BOOTLOADER before the gate below.
            Bootloader_Version(false);
            if (Globals.UPDATABLE_BOOTLOADER)
            {
                //Make unclickable to prevent confusion
                this.Invoke(new MethodInvoker(() => { toolStrip1.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { button1.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { menuStrip1.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { button4.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { checkBox1.Enabled = false; }));
                // The format runs with the firmware variant of STDFUFiles.dll in place.
                File.Delete("STDFUFiles.dll");
                File.Copy("STDFUFilesFW.dll", "STDFUFiles.dll");
                // True from Format_IOP is reported as a cancelled format, and nothing further is
                // sent.
                if (Format_IOP())
                {
                    //Feedback that operation was cancelled
                    textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                    textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Format Cancelled" });
                }//Inner IF Ends
                else
                {
                    // Each font has its own DLL copied over STDFUFiles.dll before its transfer.
                    // SimSun17 follows the format with no reconnect dialog, while each later step
                    // asks for a reconnect first.
                    File.Delete("STDFUFiles.dll");
                    File.Copy("SimSun17.dll", "STDFUFiles.dll");
                    if (IOP_FW_Update("SimSun17.bin", 20000, 4, "SimSun17", 10))
                    {
                        //Feedback that transfer has been interrupted
                        textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                        textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  SimSun17 Update Cancelled" });
                    }//Inner IF Ends - Send file failure feedback
                    else
                    {
                        reconnectForSimSun20 = new Reconnect_IOP_Form();
                        reconnectForSimSun20.ShowDialog();
                        File.Delete("STDFUFiles.dll");
                        File.Copy("SimSun20.dll", "STDFUFiles.dll");
                        if (IOP_FW_Update("SimSun20.bin", 25000, 1, "SimSun20", 10))
                        {
                            //Feedback that transfer has been interrupted
                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  SimSun20 Update Cancelled" });
                        }//Inner IF Ends - Send file failure feedback
                        else
                        {
                            reconnectForSimSun20B = new Reconnect_IOP_Form();
                            reconnectForSimSun20B.ShowDialog();
                            File.Delete("STDFUFiles.dll");
                            File.Copy("SimSun20B.dll", "STDFUFiles.dll");
                            if (IOP_FW_Update("SimSun20B.bin", 25000, 1, "SimSun20B", 10))
                            {
                                //Feedback that transfer has been interrupted
                                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  SimSun20B Update Cancelled" });
                            }//Inner IF Ends - Send file failure feedback
                            else
                            {
                                reconnectForFirmware = new Reconnect_IOP_Form();
                                reconnectForFirmware.ShowDialog();
                                File.Delete("STDFUFiles.dll");
                                // The firmware variant is restored before the Chinese firmware,
                                // since STDFUFiles.dll still holds SimSun20B at this point.
                                File.Copy("STDFUFilesFW.dll", "STDFUFiles.dll");
                                // This is the only transfer here whose timeout comes from shared
                                // state.
                                if (IOP_FW_Update("IOP_Firmware_chn.bin", Globals.TIMEOUT, 50, "Firmware", 90))
                                {
                                    //Feedback that transfer has been interrupted
                                    textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                                    textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Firmware Update Cancelled" });
                                }//Inner IF Ends - Send file failure feedback
                                else
                                {
                                    // After the firmware, this dialog decides whether the wizard
                                    // options are offered next.
                                    usbform = new Reconnect_Mass_Store_IOP_Form();
                                    usbform.ShowDialog();
                                    // Cleared as soon as it is read, so a later run does not see
                                    // this cancel.
                                    if (Globals.MESSAGE_BOX_CANCEL)
                                    {
                                        Globals.MESSAGE_BOX_CANCEL = false;
                                        //Make clickable again
                                        this.Invoke(new MethodInvoker(() => { toolStrip1.Enabled = true; }));
                                        this.Invoke(new MethodInvoker(() => { button1.Enabled = true; }));
                                        this.Invoke(new MethodInvoker(() => { menuStrip1.Enabled = true; }));
                                        this.Invoke(new MethodInvoker(() => { button4.Enabled = true; }));
                                        this.Invoke(new MethodInvoker(() => { checkBox1.Enabled = true; }));
                                    }// IF MESSAGE_BOX_CANCEL
                                    else
                                    {
                                        // Without a cancel, the default view is hidden and the
                                        // wizard options panel is offered.
                                        DefaultHide();
                                        WizOptionsShow();
                                    }
                                }
                            }//Outer IF Ends 2nd Inner IF else**
                        }//Outer IF Ends 1st Inner IF else*
                    }//Zeroth IF Ends - else**** No Error*
                }
                // Make clickable again
                this.Invoke(new MethodInvoker(() => { toolStrip1.Enabled = true; }));
                this.Invoke(new MethodInvoker(() => { button1.Enabled = true; }));
                this.Invoke(new MethodInvoker(() => { menuStrip1.Enabled = true; }));
                this.Invoke(new MethodInvoker(() => { button4.Enabled = true; }));
                this.Invoke(new MethodInvoker(() => { checkBox1.Enabled = true; }));
            }//IF updatable bootloader ends
            else
            {
                //Display A message saying IOP ins't a REV_0152 so cannot update
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Bootloader versions prior to REV_0152 cannot be updated" });
            }//else of IF updatable bootloader
        }

        //When Western_Bootloader button is 'clicked' since can't be cancelled during operation
        private void changeToNonChineseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException if backgroundEuroBootloader is still
            // running.
            backgroundEuroBootloader.RunWorkerAsync();
        }//changeToNonChineseToolStripMenuItem_Click
    }
}

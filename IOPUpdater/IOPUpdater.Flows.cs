/*
 * Runs the panel update actions, mostly on background workers. Each action disables the start
 * controls and copies a chosen DFU library over STDFUFiles.dll. It then calls IOP_FW_Update, which
 * returns true on cancel, logs any cancel to textBox2 and re-enables the controls. The western
 * all-actions flow chains a format, then firmware, then a mass-storage reconnect before showing
 * the wizard options. A cancel at any dialog or load ends the chain. Every UI change made from a
 * worker goes through Invoke.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {
        // Appends a line to the log
        private void UpdateTextBox(string text)
        {
            textBox2.AppendText(text + Environment.NewLine);
        }

        // The sizes and flags cached on a control
        private TagClass TAG(Control control)
        {
            // If the Tag is unset this returns null, and if the Tag holds another type the cast
            // throws.
            return (TagClass)control.Tag;
        }

        // Enables or disables the controls that start an action
        private void ControlsEnabled(bool enable)
        {
            // Invoke blocks until the UI thread has applied each change, so this works from a
            // worker. Called on the UI thread, it simply runs inline.
            this.Invoke(new MethodInvoker(() => { toolStrip1.Enabled = enable; }));
            this.Invoke(new MethodInvoker(() => { button1.Enabled = enable; }));
            this.Invoke(new MethodInvoker(() => { menuStrip1.Enabled = enable; }));
            this.Invoke(new MethodInvoker(() => { button4.Enabled = enable; }));
            this.Invoke(new MethodInvoker(() => { checkBox1.Enabled = enable; }));
        }

        // At start: check the installed driver, install it when missing
        private void Check_For_Drivers_And_Install_If_Required()
        {
            // If GetDrivers returns true, only the version is checked. Otherwise the Install
            // Driver click handler runs directly.
            if (GetDrivers())
            {
                Driver_Version_Check();
            }
            else
            {
                button2_Click(this, EventArgs.Empty);
            }
        }

        // Size of each optional wizard package, written into its box
        private void wizardSize()
        {
            WizardBoxSize(ExtendedSafetyBox, "Extended Safety", WIZARDS.S110_EXTENDED_SAFETY, WIZARDS.SINAMICS_EXTENDED_SAFETY);
            WizardBoxSize(OpenLoopBox, "Open Loop", WIZARDS.OPEN_LOOP_COMPRESSOR, WIZARDS.OPEN_LOOP_FAN, WIZARDS.OPEN_LOOP_PUMP);
            WizardBoxSize(ClosedLoopBox, "Closed Loop", WIZARDS.CLOSED_LOOP_COMPRESSOR, WIZARDS.CLOSED_LOOP_FAN, WIZARDS.CLOSED_LOOP_PUMP,
                WIZARDS.FIXED_CLOSED_LOOP_COMPRESSOR, WIZARDS.FIXED_CLOSED_LOOP_FAN, WIZARDS.FIXED_CLOSED_LOOP_PUMP);
            WizardBoxSize(RollerConveyorBox, "Roller Conveyor", WIZARDS.ROLLER_CONVEYOR);
            WizardBoxSize(StagingBox, "Staging", WIZARDS.PID_FAN_STAGING, WIZARDS.PID_PUMP_STAGING);
            WizardBoxSize(BoostBox, "Boost", WIZARDS.BOOST);
            WizardBoxSize(PIDBox, "PID", WIZARDS.PID);
        }

        private void WizardBoxSize(CheckBox box, string name, params string[] wizards)
        {
            // Sizes are summed over all given folders. If the total is zero, every folder is
            // missing or empty, and the box reads "Not Available".
            long size = 0;
            foreach (string wizard in wizards)
            {
                size += getfoldersize(Path.Combine("efs", "wizards", wizard));
            }
            if (size == 0)
            {
                this.Invoke(new MethodInvoker(() => { box.Text = name + " - Not Available"; }));
            }
            else
            {
                // Uses decimal megabytes. For example, 2345678 bytes ÷ 1000000 = 2.345678, which
                // rounds to "2.35 MB".
                this.Invoke(new MethodInvoker(() => { box.Text = name + " (" + Math.Round(size / 1000000.0, 2) + " MB)"; }));
            }
        }

        // Formats the panel in firmware update mode; true when cancelled
        private bool Format_IOP()
        {
            Globals.MESSAGE_BOX_CANCEL = false;
            Reconnect_IOP_Form reconnectIOP = new Reconnect_IOP_Form();
            reconnectIOP.ShowDialog();
            if (Globals.MESSAGE_BOX_CANCEL)
            {
                Globals.MESSAGE_BOX_CANCEL = false;
                return true;
            }
            // Runs only when the reconnect dialog was not cancelled. The arguments are the format
            // image, a 25000 ms timeout, a minimum time of 4, the name FORMAT and an approximate
            // time of 10. The result is passed straight up, so true still means cancelled.
            return IOP_FW_Update("IOP_Format.bin", 25000, 4, "FORMAT", 10);
        }

        // All actions (western): format, firmware, then the wizard panel
        private void backgroundAllEuroActions_DoWork(object sender, DoWorkEventArgs e)
        {
            //Make unclickable to prevent confusion
            ControlsEnabled(false);
            // File.Copy without overwrite throws if the target exists, so the old library is
            // deleted first. File.Delete does not throw when the file is missing.
            File.Delete("STDFUFiles.dll");
            File.Copy("STDFUFilesFW.dll", "STDFUFiles.dll");
            if (Format_IOP())
            {
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Format Cancelled" });
            }
            else if (IOP_FW_Update("IOP_Firmware.bin", Globals.TIMEOUT, 50, "FIRMWARE", 90))
            {
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Firmware Update Cancelled" });
            }
            else
            {
                // After the firmware load, this dialog waits for the panel to reconnect as mass
                // storage. The wizard options appear only if the dialog was not cancelled.
                Reconnect_Mass_Store_IOP_Form usbform = new Reconnect_Mass_Store_IOP_Form();
                usbform.ShowDialog();
                if (Globals.MESSAGE_BOX_CANCEL)
                {
                    Globals.MESSAGE_BOX_CANCEL = false;
                }
                else
                {
                    DefaultHide();
                    WizOptionsShow();
                }
            }
            // Make clickable again
            ControlsEnabled(true);
        }

        private void backgroundChineseBootloader_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both bootloader workers run the same routine and differ only in the image file and
            // the step title.
            Bootloader_Update("ld_boot_chn.bin", "Reprogram Bootloader - Chinese");
        }

        private void backgroundEuroBootloader_DoWork(object sender, DoWorkEventArgs e)
        {
            Bootloader_Update("ld_boot.bin", "Reprogram Bootloader");
        }

        #region Chinese single steps
        private void programSimsun17ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The argument array is ordered as library, image, timeout, minimum time, name and
            // approximate time. RunWorkerAsync throws InvalidOperationException if this worker is
            // still busy.
            backgroundChineseStep.RunWorkerAsync(new object[] { "SimSun17.dll", "SimSun17.bin", 20000, 4, "SimSun17", 10 });
        }

        private void programSimsun20ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both SimSun20 fonts use a minimum time of 1, against 4 for SimSun17.
            backgroundChineseStep.RunWorkerAsync(new object[] { "SimSun20.dll", "SimSun20.bin", 25000, 1, "SimSun20", 10 });
        }

        private void programSimsun20BToolStripMenuItem_Click(object sender, EventArgs e)
        {
            backgroundChineseStep.RunWorkerAsync(new object[] { "SimSun20B.dll", "SimSun20B.bin", 25000, 1, "SimSun20B", 10 });
        }

        private void programChineseFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the same firmware library as the western flow, but with the Chinese image.
            backgroundChineseStep.RunWorkerAsync(new object[] { "STDFUFilesFW.dll", "IOP_Firmware_chn.bin", Globals.TIMEOUT, 50, "Firmware", 90 });
        }

        // One load: DFU library, image, timeout, minimum time, name, approximate time
        private void backgroundChineseStep_DoWork(object sender, DoWorkEventArgs e)
        {
            // Unboxing needs the exact boxed type. The int entries are boxed as int, so an entry
            // boxed as long would throw InvalidCastException.
            object[] step = (object[])e.Argument;
            ControlsEnabled(false);
            File.Delete("STDFUFiles.dll");
            File.Copy((string)step[0], "STDFUFiles.dll");
            if (IOP_FW_Update((string)step[1], (int)step[2], (int)step[3], (string)step[4], (int)step[5]))
            {
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                // Uses the step name, for example "  SimSun17 Update Cancelled".
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  " + step[4] + " Update Cancelled" });
            }
            ControlsEnabled(true);
        }
        #endregion
    }
}

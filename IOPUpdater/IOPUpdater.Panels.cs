/*
 * Drives the updater window's panels and can be called from a thread other than the UI thread,
 * since every control change here goes through Invoke or textBox2.Invoke. Those calls are
 * synchronous, so each change finishes before the next and messages reach textBox2 in the order
 * written. Driver_Version_Check compares the signing certificates of the installed and bundled
 * STTub30.sys and may run Install_Driver. The option methods fill the language and wizard panels
 * from the installed state that CheckLanguagesInstalled returns, or from Globals.CURRENTIOP while
 * Globals.CURRENT_IOP_STATE_VALID is true.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;


namespace IOPUpdater
{
public partial class IOPUpdater : Form
    {
        /// <summary>
        /// Reports to textBox2 whether the bundled driver should replace the installed one. It
        /// installs through Install_Driver when the bundled certificate is newer or the installed
        /// file's signature can't be read, and never when the installed file is absent.
        /// </summary>
        private void Driver_Version_Check()
        {
            String ST_temp_path = Path.Combine(Environment.ExpandEnvironmentVariables("%windir%"), "system32");
            // A 32-bit process on 64-bit Windows is redirected from system32 to SysWOW64, so the
            // sysnative alias is used to reach the real 64-bit drivers folder.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                ST_temp_path = Path.Combine(Environment.ExpandEnvironmentVariables("%windir%"), "sysnative");
            }

            String OldDriverfile = Path.Combine(ST_temp_path, "drivers\\STTub30.sys");

            bool isOs64Bit = Environment.Is64BitOperatingSystem;
            String NewDriverfile = "";

            // The bundled file is picked by OS bitness, not process bitness, and the relative path
            // resolves against the current working directory.
            if (!isOs64Bit)
            {
                NewDriverfile = @".\DFU_Driver\x86\STTub30.sys";
            } else {
                NewDriverfile = @".\DFU_Driver\x64\STTub30.sys";
            }

            if (File.Exists(OldDriverfile))
            {
                try
                {
                    // CreateFromSignedFile throws for a file with no readable Authenticode
                    // signature, whether it is the installed or the bundled file; such a throw
                    // goes straight to the catch block.
                    X509Certificate OldDriverFileCert = X509Certificate.CreateFromSignedFile(OldDriverfile);
                    // Wrapping the handle in X509Certificate2 gives access to NotBefore for the
                    // date comparison.
                    X509Certificate2 OldDriverFileCert2 = new X509Certificate2(OldDriverFileCert.Handle);

                    X509Certificate NewDriverFileCert = X509Certificate.CreateFromSignedFile(NewDriverfile);
                    X509Certificate2 NewDriverFileCert2 = new X509Certificate2(NewDriverFileCert.Handle);

                    // The right side subtracts a date from itself and is always a zero span, so
                    // this holds only when the bundled certificate's NotBefore is later. For
                    // example, a bundled date 10 days later gives +10 days > 0 and an install,
                    // while equal dates give zero and the "Latest Available" branch.
                    if ((NewDriverFileCert2.NotBefore - OldDriverFileCert2.NotBefore) > (OldDriverFileCert2.NotBefore - OldDriverFileCert2.NotBefore))
                    {
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { " ___________________________________________________" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  New Driver Available" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { " ___________________________________________________" });

                        // On any 64-bit OS the install is tried regardless of the admin test; on
                        // 32-bit it needs IsUserAdministrator to return true.
                        if (IsUserAdministrator() == true || isOs64Bit)
                        {
                            Install_Driver();
                            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Driver Updated" });
                            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                        }
                        else
                        {
                            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Driver not updated, Local Admin Rights required" });
                        }
                    }
                    else
                    {
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { " ___________________________________________________" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Latest Available Driver Installed" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { " ___________________________________________________" });
                    }
                }
                catch
                {
                    // Reached for any exception in the try block, not only a missing signature;
                    // the same rights test then decides whether to install.
                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Driver Not Signed, New Driver Available" });
                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });

                    if (IsUserAdministrator() == true || isOs64Bit)
                    {
                        Install_Driver();
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Driver Updated" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                    }
                    else
                    {
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Driver not updated, Local Admin Rights required" });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                    }
                }
            }
            else
            {
                // Only the expected path and a notice are shown; nothing is installed in this
                // case.
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { OldDriverfile });
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  File Doesn't Exist, New Driver Available" });
            }
        }

        /// <summary>
        /// Hides textBox2, both progress bars, six labels and three buttons, but only disables
        /// checkBox1, leaving it visible.
        /// </summary>
        private void DefaultHide()
        {
            this.Invoke(new MethodInvoker(() => { textBox2.Visible = false; }));

            this.Invoke(new MethodInvoker(() => { button1.Visible = false; }));

            this.Invoke(new MethodInvoker(() => { button4.Visible = false; }));

            this.Invoke(new MethodInvoker(() => { button2.Visible = false; }));

            this.Invoke(new MethodInvoker(() => { progressBar1.Visible = false; }));
            this.Invoke(new MethodInvoker(() => { progressBar2.Visible = false; }));

            this.Invoke(new MethodInvoker(() => { checkBox1.Enabled = false; }));

            this.Invoke(new MethodInvoker(() => { label1.Visible = false; }));
            this.Invoke(new MethodInvoker(() => { label2.Visible = false; }));
            this.Invoke(new MethodInvoker(() => { label3.Visible = false; }));
            this.Invoke(new MethodInvoker(() => { label4.Visible = false; }));
            this.Invoke(new MethodInvoker(() => { label5.Visible = false; }));
            this.Invoke(new MethodInvoker(() => { label6.Visible = false; }));
        }

        /// <summary>
        /// Shows the language panel, puts the free space of the connected mass-store device into
        /// label9, then enables the panel's buttons.
        /// </summary>
        private void OptionsShow()
        {
            // Show Language panel
            this.Invoke(new MethodInvoker(() => { LanguagePanel.Visible = true; }));

            long freespace = 0;
            // A nonzero cached capacity is used as is; only zero triggers a fresh
            // Mass_Store_IOP_Detect and use of its remainingdrivespace.
            if (Globals.CONNECTED_MASS_STORE_CAPACITY != 0)
            {
                freespace = Globals.CONNECTED_MASS_STORE_CAPACITY;
                // Only a cached capacity can lead here, so a freshly detected device never gets
                // the Chinese selection.
                if (Globals.CONNECTED_MASS_STORE_TOTALSIZE == IOP_SIZES.CHINESE_SIZE)
                {
                    PictureBoxDoubleClickNoVars();

                    // Set Chinese Checked, disarm others.
                    DisableCheckedChanged();
                    this.Invoke(new MethodInvoker(() => { Chinese_Box.Checked = true; }));
                    EnableCheckedChanged();
                }
            }
            else
            {
                freespace = Mass_Store_IOP_Detect("", "Mass_Store_Check").remainingdrivespace;
            }

            // Zero or negative space, cached or detected, shows the fixed text instead of going
            // through UpdateLabel9.
            if (freespace <= 0)
            {
                this.Invoke(new MethodInvoker(() => { label9.Text = "No Space available"; }));
            }
            else
            {
                UpdateLabel9(freespace);
            }

            // Set Buttons
            this.Invoke(new MethodInvoker(() => { Cancel_Lang_Button.Enabled = true; }));
            this.Invoke(new MethodInvoker(() => { button7.Enabled = true; }));
            this.Invoke(new MethodInvoker(() => { button6.Enabled = true; }));
            this.Invoke(new MethodInvoker(() => { button5.Enabled = true; }));
        }

        /// <summary>
        /// Refreshes the installed-language state, wizard sizes and installed-wizard boxes before
        /// the panel becomes visible, then enables its five buttons.
        /// </summary>
        private void WizOptionsShow()
        {
            // The returned state is not kept here; CheckInstalledWizards calls
            // CheckLanguagesInstalled again for its own copy.
            CheckLanguagesInstalled();
            wizardSize();
            CheckInstalledWizards();

            // Show Wizard panel
            this.Invoke(new MethodInvoker(() => { WizardPanel.Visible = true; }));

            // Button Enbales
            this.Invoke(new MethodInvoker(() => { WizContinueButton.Enabled = true; }));
            this.Invoke(new MethodInvoker(() => { WizCancelbutton.Enabled = true; }));
            this.Invoke(new MethodInvoker(() => { RefreshButton.Enabled = true; }));
            this.Invoke(new MethodInvoker(() => { WizDefaultButton.Enabled = true; }));
            this.Invoke(new MethodInvoker(() => { WizSelAllButton.Enabled = true; }));

        }

        /// <summary>
        /// For each wizard flagged installed, its box is checked, disabled and given its plain
        /// name. A false flag leaves its box as it was, so nothing here unchecks or re-enables a
        /// box.
        /// </summary>
        private void CheckInstalledWizards()
        {
            IOP_Installed_State InstalledIOP = CheckLanguagesInstalled();

            if (InstalledIOP.extendedSafety == true)
            {
                this.Invoke(new MethodInvoker(() => { ExtendedSafetyBox.Checked = true; }));
                this.Invoke(new MethodInvoker(() => { ExtendedSafetyBox.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { ExtendedSafetyBox.Text = "Extended Safety"; }));
            }

            if (InstalledIOP.openLoop == true)
            {
                this.Invoke(new MethodInvoker(() => { OpenLoopBox.Checked = true; }));
                this.Invoke(new MethodInvoker(() => { OpenLoopBox.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { OpenLoopBox.Text = "Open Loop"; }));
            }

            if (InstalledIOP.closedLoop == true)
            {
                this.Invoke(new MethodInvoker(() => { ClosedLoopBox.Checked = true; }));
                this.Invoke(new MethodInvoker(() => { ClosedLoopBox.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { ClosedLoopBox.Text = "Closed Loop"; }));
            }

            if (InstalledIOP.rollerConveyor == true)
            {
                this.Invoke(new MethodInvoker(() => { RollerConveyorBox.Checked = true; }));
                this.Invoke(new MethodInvoker(() => { RollerConveyorBox.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { RollerConveyorBox.Text = "Roller Conveyor"; }));
            }

            if (InstalledIOP.staging == true)
            {
                this.Invoke(new MethodInvoker(() => { StagingBox.Checked = true; }));
                this.Invoke(new MethodInvoker(() => { StagingBox.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { StagingBox.Text = "Staging"; }));
            }

            if (InstalledIOP.boost == true)
            {
                this.Invoke(new MethodInvoker(() => { BoostBox.Checked = true; }));
                this.Invoke(new MethodInvoker(() => { BoostBox.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { BoostBox.Text = "Boost"; }));
            }

            if (InstalledIOP.pid == true)
            {
                this.Invoke(new MethodInvoker(() => { PIDBox.Checked = true; }));
                this.Invoke(new MethodInvoker(() => { PIDBox.Enabled = false; }));
                this.Invoke(new MethodInvoker(() => { PIDBox.Text = "PID"; }));
            }

        }

        /// <summary>
        /// Refreshes the pool and language labels. It returns the total that
        /// SelectiveCheckboxEnabler builds up across every supported language, starting from zero,
        /// so an empty language list returns zero.
        /// </summary>
        private long CalculateLanguages()
        {
            long poolsizeToDelete = 0;
            {
                IOP_Installed_State CurrentIOP;
                // The cached Globals.CURRENTIOP is used only while the validity flag is true;
                // otherwise the installed state is read again.
                if (Globals.CURRENT_IOP_STATE_VALID == false)
                {
                    CurrentIOP = CheckLanguagesInstalled();
                }
                else
                {
                    CurrentIOP = Globals.CURRENTIOP;
                }


                // Ensures at least one pool is selected afterwards, defaulting to the Sinamics
                // pool when both are clear.
                if (GP_Pool_Box.Checked == false && Sinamics_Pool_Box.Checked == false)
                {
                    this.Invoke(new MethodInvoker(() => { Sinamics_Pool_Box.Checked = true; }));
                }

                // Update GP and Sinamics Pools
                this.Invoke(new MethodInvoker(() => { GP_Pool_Box.Text = "V3.X (" + Math.Round(PoolSize("gp", CurrentIOP) / 1000000.0, 2) + " MB)"; }));
                // Pool sizes are divided by 1,000,000 and rounded to two places, so 12,345,678
                // gives "V4.X (12.35 MB)".
                this.Invoke(new MethodInvoker(() => { Sinamics_Pool_Box.Text = "V4.X (" + Math.Round(PoolSize("sinamics", CurrentIOP) / 1000000.0, 2) + " MB)"; }));
            }

            // Update All Languages
            foreach (String lang in SupportedLanguages.languages)
            {
                var ControlList = LanguagePanel.Controls.Cast<Control>();
                // Only direct children of LanguagePanel are searched for a control named the
                // language plus "_Box". Each supported language needs one, because FirstOrDefault
                // yields null when none matches and the lambdas below use the result.
                Control checkBoxName = ControlList.Where(c => c.Name.Equals(lang + "_Box")).FirstOrDefault();
                long localLangSize = languagesize(lang);
                // A size of zero is shown as not available instead of "0 MB".
                if (localLangSize == 0)
                {
                    this.Invoke(new MethodInvoker(() => { checkBoxName.Text = lang + " - Not Available"; }));
                }
                else
                {
                    this.Invoke(new MethodInvoker(() => { checkBoxName.Text = lang + " (" + Math.Round(localLangSize / 1000000.0, 2) + " MB)"; }));
                }

                // The running total is passed in and replaced on every pass, so the returned value
                // is whatever SelectiveCheckboxEnabler accumulates across the languages in list
                // order.
                poolsizeToDelete = SelectiveCheckboxEnabler(poolsizeToDelete, lang);
            }

            return poolsizeToDelete;
        }
     }
}

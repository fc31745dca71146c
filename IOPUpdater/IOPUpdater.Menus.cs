/*
 * Menu, tool strip and picture box handlers and the BackgroundWorker routines behind the main
 * form's firmware, wizard, language and file copy flows. The DoWork methods run on worker threads
 * and reach the form's controls only through Invoke, and the firmware and wizard routines disable
 * the tool strip, menu strip, button1, button4 and checkBox1 while they run. The wizard and
 * language screens are gated by a modal reconnect dialog whose outcome is read back from
 * Globals.MESSAGE_BOX_CANCEL, and the panels are switched with the Hide/Show helpers. The copy
 * routine checks the detected mass storage, estimates a duration from language and folder sizes,
 * paces two progress timers from that estimate, and reports the error count returned by
 * WalkDirectoryTree. getversioninfo walks a directory tree and prints the XML version files it
 * finds as a text table.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Linq;


namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {
        #region Firmware Function
        // Begin Euro Firmware Function
        private void backgroundEuroFW_DoWork(object sender, DoWorkEventArgs e)
        {
            // disable sections of the application to prevent corruption during update process
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = false));
            // Each control is switched through Invoke because DoWork runs on a worker thread and
            // WinForms controls may only be touched from the UI thread.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = false));
            // File.Copy without an overwrite flag throws if the destination exists, so the old
            // STDFUFiles.dll has to be deleted first; File.Delete does not throw when the file is
            // already absent.
            File.Delete("STDFUFiles.dll");
            File.Copy("STDFUFilesFW.dll", "STDFUFiles.dll");

            // A true result is reported as a cancellation, and a false result prints nothing here.
            if (IOP_FW_Update("IOP_Firmware.bin", Globals.TIMEOUT, 50, "FIRMWARE", 90))
            {
                // The blank line separates the cancellation notice from the earlier output in
                // textBox2.
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Firmware Update Cancelled" });
            }

            // The controls are re-enabled after both outcomes of the firmware call, so the form is
            // usable again whether or not it was cancelled.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = true));
        } // End Euro Firmware Function
        #endregion

        #region New_Wizard_Update

        /// <summary>
        /// Runs when the wizard selection is confirmed and moves the form from the wizard panel to
        /// the language options panel, after the reconnect dialog has been passed.
        /// </summary>
        private void backgroundWizClick_DoWork(object sender, DoWorkEventArgs e)
        {
            //disable all the existing controls
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = false));


            //**** Wrapper for detecting mass store device ****
            Globals.MESSAGE_BOX_CANCEL = false;  // ensure this is initialized to the correct value
            // The dialog is shown modally from the worker thread, so this routine waits here until
            // it closes.
            var reconnectIOP = new Reconnect_Mass_Store_IOP_Form();
            reconnectIOP.ShowDialog();

            // The flag is read only after the dialog closes; it is cleared beforehand so that a
            // true left over from an earlier run is not taken as a cancel.
            if (Globals.MESSAGE_BOX_CANCEL)
            {
                // Resetting it here leaves the flag false for the next flow that checks it.
                Globals.MESSAGE_BOX_CANCEL = false;
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = true));
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = true));
                return;
            }
            //**** *******************************************

            WizOptionsHide();
            // On this path the controls stay disabled; the language screen's cancel handling
            // enables them again.
            DefaultHide();
            OptionsShow();



        } // end of  backgroundWizClick_DoWork()

        #endregion

        #region getversioninfo information

        #region getversioninfo

        /// <summary>
        /// Recursively lists the *.xml files under root in a two column table, with each child
        /// element's name on the left and its text on the right. NoFW_Flag is passed by value, so
        /// setting it affects only this call and the value handed to its subdirectories. A call
        /// with header 0 prints the table heading, and the recursive calls pass 1 so the heading
        /// appears once at the top.
        /// </summary>
        public void getversioninfo(System.IO.DirectoryInfo root, bool NoFW_Flag, int header)
        {
            System.IO.DirectoryInfo[] subDirs = null;
            System.IO.FileInfo[] files = null;

            // GetFiles can throw, and each failure is handled differently below: access denied
            // falls through, a missing directory returns.
            try
            {
                files = root.GetFiles("*.xml");
            }
            // This is thrown if even one of the files requires permissions greater
            // than the application provides.
            catch (UnauthorizedAccessException e)
            {

                // files stays null here, so the null check further down prints the not-available
                // banner unless the flag already arrived set, and the subdirectories are still
                // searched.
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { e.Message });

            }

            catch (System.IO.DirectoryNotFoundException)
            {

                // A missing directory ends this call without searching subdirectories.
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { " ________________________________________________________" });
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Firmware Version not available. Please update your IOP" });
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { " ________________________________________________________" });
                NoFW_Flag = true;
                return;
            }
            if (files != null)
            {

                // Only a call made with header 0 draws the heading, and the recursive calls pass a
                // literal 1.
                if (header == 0)
                {
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { " _______________________________________________ " });
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "| Firmware / Language           | Menu/language |" });
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "|                               | Description   |" });
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "|                               | Version       |" });
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "|_______________________________|_______________|" });
                    header++;
                }

                // Each file adds its own rows followed by a closing rule. An exception from
                // xmlDoc.Load is not caught in this method and propagates to the caller.
                foreach (System.IO.FileInfo fi in files)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(fi.FullName);
                    // Every child of the document element becomes one table row.
                    foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                    {
                        // The left column takes the element name and the right column takes the
                        // inner text, which is the reverse of what the variable names suggest.
                        string name = node.InnerText;
                        string value = node.Name;


                        int lenV = value.Length;
                        int lenNAME = name.Length;

                        // Pads the element name to the 29 character left column; longer names are
                        // not cut, so they widen their row. For example, an 11 character name gets
                        // 18 spaces.
                        while (lenV < 29)
                        {
                            value = value + " ";
                            lenV = value.Length;
                        }

                        // Pads the text to the 13 character right column in the same way.
                        while (lenNAME < 13)
                        {
                            name = name + " ";
                            lenNAME = name.Length;
                        }
                        // Replacing underscores with spaces keeps the length unchanged, so the
                        // padding done before still lines up.
                        this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "| " + value.Replace('_',' ') + " | " + name + " |" });
                        // Once any row has been printed, the not-available banners below are
                        // skipped for this call and for the subdirectories it recurses into.
                        NoFW_Flag = true;
                    }

                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "|_______________________________|_______________|" });



                }
                // A directory with no XML files prints the banner only if no row was printed above
                // it. For example, a root with no XML files prints it once and then passes true
                // down, so its empty subdirectories stay silent.
                if (files.Length == 0 && !NoFW_Flag)
                {
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { " ________________________________________________________" });
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Firmware Version not available. Please update your IOP" });
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { " ________________________________________________________" });
                    NoFW_Flag = true;
                }
            }
            // This is the access-denied case, where files was never assigned.
            if (files == null && !NoFW_Flag)
            {
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { " ________________________________________________________" });
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Firmware Version not available. Please update your IOP" });
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { " ________________________________________________________" });
                NoFW_Flag = true;
            }
            // Now find all the subdirectories under this directory.
            subDirs = root.GetDirectories();

            // Each subdirectory receives this call's current flag value and header 1.
            foreach (System.IO.DirectoryInfo dirInfo in subDirs)
            {
                // Resursive call for each subdirectory.
                getversioninfo(dirInfo, NoFW_Flag, 1);
            }


        }

        #endregion

        #region PictureBox Delete All
        /// <summary>
        /// A double click on the picture box resets the language selection to English only.
        /// </summary>
        private void pictureBox1_DoubleClick(object sender, EventArgs e)
        {

            PictureBoxDoubleClickNoVars();
        }


        // this function de-select all languages from the language cookbook and sets the capacity as correct amount

        private void PictureBoxDoubleClickNoVars()
        {
            // Disable sections of the user form
            DisableCheckedChanged();
            // first uncheck General Purpose language checkbox
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.GP_Pool_Box.Checked = false));
            // The Sinamics pool is selected and the general-purpose pool cleared before the
            // individual languages are changed.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.Sinamics_Pool_Box.Checked = true));

            foreach (var lang in SupportedLanguages.languages)
            {
                // Finds the language's CheckBox among LanguagePanel's direct children by the name
                // pattern lang + "_Box", for example English_Box; FirstOrDefault returns null if
                // there is none.
                Control checkBoxName = this.LanguagePanel.Controls.Cast<Control>().Where(c => c.Name.Equals(lang + "_Box")).FirstOrDefault();
                // Divides the languagesize result by 1,000,000 and rounds it to two decimals, so
                // 2,345,678 gives 2.35.
                double sizeofFileLanguage = Math.Round((languagesize(lang) / 1000000.0), 2);

                // English is never unchecked, so it remains the only selected language. Every
                // other entry in SupportedLanguages.languages is expected to have a matching
                // CheckBox in the panel, because the cast result is used without a check.
                if (lang != "English")
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(() => ((CheckBox)checkBoxName).Checked = false));
                }
            }

            // Re-Enable sections of the user form
            EnableCheckedChanged();

            // Find size of remaining mass storage space
            long space = 0;
            // A nonzero capacity stored in Globals is used as it is; zero means none is stored,
            // and the drive is detected again.
            if (Globals.CONNECTED_MASS_STORE_CAPACITY != 0)
            {
                space = Globals.CONNECTED_MASS_STORE_CAPACITY;
            }
            else
            {
                space = Mass_Store_IOP_Detect("", "Mass_Store_Check").remainingdrivespace;
            }

            // Zero space gets a fixed message instead of the figure that UpdateLabel9 would show.
            if (space == 0)
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.label9.Text = "No Space available"));
            }
            else
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => UpdateLabel9(space)));//this displays the space we have available....
            }

        }
        #endregion

      


        #region Tool Strip Clicks
        /// <summary>
        /// Clears a line in the log and starts the all-actions worker; RunWorkerAsync throws
        /// InvalidOperationException if that worker is still busy.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
            backgroundAllEuroActions.RunWorkerAsync();
        }

        /// <summary>
        /// Shares its behaviour with the system information menu item.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            ListUSBDevices();

        }
        #endregion
        #endregion

        #region Menu Strip Clicks
        /// <summary>
        /// Menu counterpart of the all-actions tool strip button, with the same blank line and
        /// worker start.
        /// </summary>
        private void allActionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
            backgroundAllEuroActions.RunWorkerAsync();
        }

        /// <summary>
        /// Menu counterpart of the tool strip system information button.
        /// </summary>
        private void getSystemInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListUSBDevices();
        }

        #endregion

        #region Tools Menu

        /// <summary>
        /// Sets the same five tool strip buttons to image only; the two image-and-text and
        /// text-only handlers below change the same set, so a new button has to be added to all
        /// three.
        /// </summary>
        private void iconOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.AllActionsWesternButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image));
            // Chinese
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.AllActionsCNButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image));


        }

        /// <summary>
        /// Same button set as the icon-only handler, switched to image plus text.
        /// </summary>
        private void iconAndTextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.AllActionsWesternButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText));
            // Chinese
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.AllActionsCNButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText));
        }

        /// <summary>
        /// Same button set again, switched to text only.
        /// </summary>
        private void textOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.AllActionsWesternButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text));
            // Chinese
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.AllActionsCNButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text));
        }

        /// <summary>
        /// Shows the about box modally.
        /// </summary>
        private void aboutSiemensIOPUpdaterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }

        /// <summary>
        /// Each help window is created new on every click and shown modally.
        /// </summary>
        private void WhatIsThis3_Click(object sender, EventArgs e)
        {
            WhatIsThisV3 whatIsThis = new WhatIsThisV3();
            whatIsThis.ShowDialog();
        }

        private void WhatIsThis4_Click(object sender, EventArgs e)
        {
            WhatIsThisV4 whatIsThis = new WhatIsThisV4();
            whatIsThis.ShowDialog();
        }


        #region Help
        /// <summary>
        /// The PDF name is a relative path, so it is resolved against the process's current working
        /// directory and opened by the shell.
        /// </summary>
        private void gettingStartedEnglishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("SINAMICS_IOP_Firmware_and_Software_Update_English.pdf");
        }

        private void gettingStartedGermanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("SINAMICS_IOP_Firmware_and_Software_Update_German.pdf");
        }
        #endregion

        #endregion

        /// <summary>
        /// When the language screen was reached from the wizard screen (WizContinueButton_Click
        /// sets FromWizSelection on this button's TagClass tag), cancelling goes back to the wizard
        /// selection through the add-wizards worker, which shows the reconnect dialog again;
        /// otherwise the language flow is abandoned.
        /// </summary>
        private void Lang_Cancel_Click(object sender, EventArgs e)
        {
            if (TAG(Cancel_Lang_Button).FromWizSelection)
            {
                backgroundAddWizards.RunWorkerAsync();
            }
            else
            {
                cancel_lang();
            }

        } // end of Lang_Cancel_Click()()


        /// <summary>
        /// Returns from the language screen to the default view and gives control back to the user.
        /// </summary>
        private void cancel_lang()
        {
            // This function cancels out of the process of language selection and updating process

            //state of the machine is no longer known to be valid
            Globals.CURRENT_IOP_STATE_VALID = false;

            // The options panel is hidden before the default view is shown.
            OptionsHide();
            DefaultShow();


            // These enable the same controls that the worker routines disabled on entry.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = true));
        }

        #region BackgroundFileCopy
        //beginning of code for copying a file in a background thread
        //this function actually deals with the listing of files and the copying of the files
        private void backgroundFileCopy_DoWork(object sender, DoWorkEventArgs e)
        {
            #region classfication of USB state
            //backgroundfileCopy_DoWork  classification of the  USB state
            //very initial.  Especially running as administrator, the USB could be loaded etc.
            IOP_Mass_Store_Info mass_store_state = Mass_Store_IOP_Detect("", "Mass_Store_Check");
            //this code is used to check to see if the drive is not connected to power.  

            double mass_storage_available_space = UpdateLabel9(mass_store_state.remainingdrivespace);


            // UpdateLabel9 refreshes the label and also returns a value; a negative value is
            // treated as insufficient space, and the routine stops before anything is marked
            // invalid or copied.
            if (mass_storage_available_space < 0.0)
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => MessageBox.Show("ERROR!!! Insufficient Storage Space", "Insufficient Storage Space", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                return;
            }

            // Without a drive letter there is no copy target, so the reconnect dialog is shown and
            // the routine returns; the user has to start the copy again.
            if (mass_store_state.driveletter == "")
            {
                //this state cannot be allowed to run...no letter
                Reconnect_Mass_Store_IOP_Form reconnectIOP = new Reconnect_Mass_Store_IOP_Form();
                reconnectIOP.ShowDialog();

                return;
            }
            #endregion

            //begin updating to USB

            Globals.CURRENT_IOP_STATE_VALID = false;  // Because We Are Changing the status of the IOP, So mark Current state as invalid




            // The start time is logged here and subtracted from the finish time to give the total
            // copy time.
            DateTime updateStartTime = DateTime.Now;
            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Start Time = " + updateStartTime });

            // determine directory of executable that is running Update process
            string path = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            // Start Task
            OptionsHide();
            // From this point the form shows the default view with progress while the copy runs.
            DefaultShow();

            // Disable check box for First file check buttons
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = false));

            // Calculate estimated time required for copy process based on the size of all the languages
            var totalSize = CalculateLanguages();

            //// Size of executable, ifs & efs folders
            if (TAG(Sinamics_Pool_Box).SizeEFS == 0)
            {
                // Folder sizes are cached on the Sinamics_Pool_Box tag, and 0 means not measured
                // yet. A folder whose measured size really is 0 is therefore measured again on
                // every run.
                TAG(Sinamics_Pool_Box).SizeEFS = getfoldersize("efs");

            }
            if (TAG(Sinamics_Pool_Box).SizeIFS == 0)
            {
                TAG(Sinamics_Pool_Box).SizeIFS = getfoldersize("ifs");

            }
            if (TAG(Sinamics_Pool_Box).SizeEFS_SD == 0)
            {
                TAG(Sinamics_Pool_Box).SizeEFS_SD = getfoldersize("efs\\sd");

            }
            if (TAG(Sinamics_Pool_Box).SizeIFS_SD == 0)
            {
                TAG(Sinamics_Pool_Box).SizeIFS_SD = getfoldersize("ifs\\sd");

            }

            // Megabytes to copy, rounded to one decimal: the language total plus the ifs and efs
            // folders, minus their sd subfolders. For example, 30,000,000 in total gives 30.0.
            var estTime1 = Math.Round((totalSize + TAG(Sinamics_Pool_Box).SizeIFS + TAG(Sinamics_Pool_Box).SizeEFS - (TAG(Sinamics_Pool_Box).SizeIFS_SD + TAG(Sinamics_Pool_Box).SizeEFS_SD)) / 1000000.0, 1);
            // Quadratic fit of minutes against megabytes: with 30.0 it gives 0.04·900 + 0.7·30 + 1
            // = 58 minutes.
            var estTime = Math.Round(0.04 * Math.Pow(estTime1, 2) + (0.7 * estTime1) + 1);

            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Estimated time = " + estTime + " Minutes" });
            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });



            // Reset Progress bars to default
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.progressBar2.Value = 21));
            // progressBar1 starts at 0 and progressBar2 at 21.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.progressBar1.Value = 0));

            // Enable progress bar timers
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.timer3.Interval = (int)Math.Round((30 * Math.Pow(estTime1, 2) + 70 * estTime1 + 1000))));
            // Both timer intervals grow quadratically with the same megabyte figure: for 30.0,
            // timer3 gets 30·900 + 70·30 + 1000 = 30,100 ms and timer5 gets 40·900 + 241·30 + 1100
            // = 44,330 ms. The cast to int drops the fraction after rounding.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.timer5.Interval = (int)Math.Round((40 * Math.Pow(estTime1, 2) + 241 * estTime1 + 1100))));

            // The timers are named by string here; both are disabled again once WalkDirectoryTree
            // returns.
            ProgBarGreen("timer3", "timer5", true);

            // The copy source is the directory that holds the running executable.
            System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(path);

            // Start recursive file copy process


            int fileErrCount = 0;  // Number of file read errors
            // WalkDirectoryTree does the recursive copy to the detected drive and returns the
            // error count it was seeded with plus any new failures.
            fileErrCount = WalkDirectoryTree(root, estTime1, fileErrCount, mass_store_state);

            // calculate how long it took to update
            DateTime updateEndTime = DateTime.Now;
            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  " });
            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Finish Time = " + updateEndTime });

            TimeSpan updateDuration = updateEndTime - updateStartTime;
            // Milliseconds / 10 is integer division, so 1 h 2 min 3 s 457 ms prints as
            // 01:02:03.45. Whole days are not part of the output.
            this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Total Copy time = " + string.Format("{0:00}:{1:00}:{2:00}.{3:0}", updateDuration.Hours, updateDuration.Minutes, updateDuration.Seconds, Math.Round(Convert.ToDouble(updateDuration.Milliseconds / 10))) });

            // stop progress bars
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.timer3.Enabled = false));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.timer5.Enabled = false));
            // The bars are set to their final values once the copy is finished, whatever the
            // outcome.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.progressBar1.Value = 120));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.progressBar2.Value = 100));

            // Any failed file turns the run into a completed-with-errors result, with singular or
            // plural wording.
            if (fileErrCount > 0)
            {
                if (fileErrCount == 1)
                {
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { fileErrCount + " file failed to copy correctly" });
                }
                else
                {
                    this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { fileErrCount + " files failed to copy correctly" });
                }
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  FILESYSTEM COMPLETED WITH ERRORS" });
                // The advice to select fewer options is shown alongside the error count already
                // written to the log.
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => MessageBox.Show("IOP updated with errors, try re-programming with fewer options selected", "IOP Update Completed with Errors", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
            else
            {
                // redetect mass storage state to detect "USB removed/reconnected to power" case
                ListUSBDevices();
                // The success dialog is shown only when no file failed.
                this.textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => MessageBox.Show("IOP updated successfully.\n\rUSB cable can now be removed.", "IOP Update Completed", MessageBoxButtons.OK, MessageBoxIcon.Information)));
            }

            // Restores the timer intervals that the copy estimate had replaced.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.timer3.Interval = 1500));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.timer5.Interval = 10000));

            // Enable All Form Objects
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.toolStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.menuStrip1.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.button4.Enabled = true));
            this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.checkBox1.Enabled = true));
            // GetDrivers runs after the controls are enabled again, as the last step of the copy.
            GetDrivers();

        }  //end of backgroundFileCopy_DoWork
        #endregion

    }
}

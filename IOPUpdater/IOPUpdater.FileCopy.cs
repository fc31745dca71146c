/*
 * Copies a local tree of update files onto a mass-storage device's drive letter, choosing each
 * file by its path relative to the program folder and by the form's language, pool and wizard
 * checkboxes, while keeping the progress timers and free-space display in step. WalkDirectoryTree
 * recurses through folders and threads a failure count through each call; when a copy throws,
 * FileCopyFailCheck checks the destination and may ask the user to reconnect the device.
 * LanguagePanel_VisibleChanged waits for the device, caches folder sizes in the TagClass held on
 * Sinamics_Pool_Box.Tag, marks button5's tag Full and then calls UpdateLabel9, which shows the
 * remaining megabytes and enables or disables option checkboxes and button7. Menu handlers start
 * background workers, and most control updates go through Invoke.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {
        #region Functions
        /// <summary>
        /// Walks root depth first: files in this folder are filtered and copied, then each
        /// subfolder is walked by a recursive call. copy_fail_count goes in as the running total
        /// and comes back increased by one for each failed copy in this subtree, so the caller must
        /// use the returned value.
        /// </summary>
        public int WalkDirectoryTree(DirectoryInfo root, double Megabytes, int copy_fail_count, IOP_Mass_Store_Info PanelChangeMassStore)
        {
            // Every destination path is built by joining this drive letter with the file's
            // relative path.
            String driveletter = PanelChangeMassStore.driveletter;
            FileInfo[] files = null;
            DirectoryInfo[] subDirs = null;
            // First, process all the files directly under this folder
            try
            {
                // Access or missing-folder errors are logged to textBox2, and files stays null.
                files = root.GetFiles("*.*");
            }
            catch (UnauthorizedAccessException e)
            {
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { e.Message });
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { e.Message });
            }
            // Subfolders are only listed and walked inside this block, so a folder whose files
            // could not be read has none of its subfolders walked either.
            if (files != null)
            {
                foreach (System.IO.FileInfo fi in files)
                {
                    Uri fileuri = new Uri(fi.FullName);
                    Uri diruri = new Uri(fi.DirectoryName);
                    // The trailing slash makes MakeRelativeUri treat the program folder as a
                    // directory, so results are relative to it rather than to its parent.
                    Uri rootUri = new Uri(Path.GetDirectoryName(Application.ExecutablePath) + "/");
                    // For example, with the program in C:\App and a file at
                    // C:\App\efs\sd\en\a.txt, this gives "efs/sd/en/a.txt" with forward slashes.
                    // UnescapeDataString turns escapes such as %20 back into spaces.
                    String local_filepath = Uri.UnescapeDataString(rootUri.MakeRelativeUri(fileuri).ToString());
                    String local_folderpath = Uri.UnescapeDataString(rootUri.MakeRelativeUri(diruri).ToString());
                    String path = local_filepath;

                    // Every test below is a plain substring match anywhere in the relative path,
                    // not a match on a folder name, so "sd" is true for any path that contains
                    // those two letters in a row.
                    bool filepath_efs = path.Contains("efs");
                    bool filepath_ifs = path.Contains("ifs");
                    bool filepath_cps = path.Contains("cps");
                    bool filepath_sd = path.Contains("sd");
                    bool filepath_cdfblink = path.Contains("mdm.bin") && path.Contains("en");
                    // True for any path containing "en", or containing the code of a language
                    // whose checkbox is checked.
                    bool filepath_en = path.Contains("en") ||
                        (path.Contains("de") && this.German_Box.Checked) ||
                        (path.Contains("fr") && this.French_Box.Checked) ||
                        (path.Contains("it") && this.Italian_Box.Checked) ||
                        (path.Contains("sp") && this.Spanish_Box.Checked) ||
                        (path.Contains("cz") && this.Czech_Box.Checked) ||
                        (path.Contains("pl") && this.Polish_Box.Checked) ||
                        (path.Contains("ru") && this.Russian_Box.Checked) ||
                        (path.Contains("se") && this.Swedish_Box.Checked) ||
                        (path.Contains("pt") && this.Portuguese_Box.Checked) ||
                        (path.Contains("tr") && this.Turkish_Box.Checked) ||
                        (path.Contains("nl") && this.Dutch_Box.Checked) ||
                        (path.Contains("cn") && this.Chinese_Box.Checked) ||
                        (path.Contains("fi") && this.Finnish_Box.Checked) ||
                        (path.Contains("hu") && this.Hungarian_Box.Checked) ||
                        (path.Contains("xx") && this.Custom_Box.Checked);
                    // Same language test as above, but only for codes that come right after "sd/".
                    bool filepath_misc = path.Contains("sd/en") ||
                        (path.Contains("sd/de") && this.German_Box.Checked) ||
                        (path.Contains("sd/fr") && this.French_Box.Checked) ||
                        (path.Contains("sd/it") && this.Italian_Box.Checked) ||
                        (path.Contains("sd/sp") && this.Spanish_Box.Checked) ||
                        (path.Contains("sd/cz") && this.Czech_Box.Checked) ||
                        (path.Contains("sd/pl") && this.Polish_Box.Checked) ||
                        (path.Contains("sd/ru") && this.Russian_Box.Checked) ||
                        (path.Contains("sd/se") && this.Swedish_Box.Checked) ||
                        (path.Contains("sd/pt") && this.Portuguese_Box.Checked) ||
                        (path.Contains("sd/tr") && this.Turkish_Box.Checked) ||
                        (path.Contains("sd/nl") && this.Dutch_Box.Checked) ||
                        (path.Contains("sd/cn") && this.Chinese_Box.Checked) ||
                        (path.Contains("sd/fi") && this.Finnish_Box.Checked) ||
                        (path.Contains("sd/hu") && this.Hungarian_Box.Checked) ||
                        (path.Contains("sd/xx") && this.Custom_Box.Checked);
                    // Per-language .bin files for checked languages. English has no entry here;
                    // its .bin is covered by filepath_all_lang_files instead.
                    bool filepath_bootfiles = path.Contains("de.bin") && this.German_Box.Checked ||
                        path.Contains("fr.bin") && this.French_Box.Checked ||
                        path.Contains("it.bin") && this.Italian_Box.Checked ||
                        path.Contains("sp.bin") && this.Spanish_Box.Checked ||
                        path.Contains("cz.bin") && this.Czech_Box.Checked ||
                        path.Contains("pl.bin") && this.Polish_Box.Checked ||
                        path.Contains("ru.bin") && this.Russian_Box.Checked ||
                        path.Contains("se.bin") && this.Swedish_Box.Checked ||
                        path.Contains("pt.bin") && this.Portuguese_Box.Checked ||
                        path.Contains("tr.bin") && this.Turkish_Box.Checked ||
                        path.Contains("nl.bin") && this.Dutch_Box.Checked ||
                        path.Contains("cn.bin") && this.Chinese_Box.Checked ||
                        path.Contains("fi.bin") && this.Finnish_Box.Checked ||
                        path.Contains("hu.bin") && this.Hungarian_Box.Checked ||
                        path.Contains("xx.bin") && this.Custom_Box.Checked;
                    // A pool path is wanted only when its pool checkbox is checked;
                    // filepath_not_pool covers paths that belong to neither pool.
                    bool filepath_pool = path.Contains("gp") && this.GP_Pool_Box.Checked ||
                        path.Contains("sinamics") && this.Sinamics_Pool_Box.Checked;//Bootfiles included in pools
                    bool filepath_not_pool = !path.Contains("gp") && !path.Contains("sinamics");
                    // English and the mgm/ssw .bin files count as needed by every language, and so
                    // does any file that is not a .bin at all.
                    bool filepath_all_lang_files = path.Contains("en.bin") || path.Contains("mgm.bin") || path.Contains("ssw.bin") || !path.Contains(".bin");
                    // True when the path contains none of the WIZARDS names, meaning it belongs to
                    // no wizard that a checkbox controls.
                    bool filepath_not_misc = !path.Contains(WIZARDS.BASIC_COMMISSIONING) &&
                        !path.Contains(WIZARDS.BASIC_COMMISSIONING_SCALABLE) &&
                        !path.Contains(WIZARDS.BASIC_SAFETY) &&
                        !path.Contains(WIZARDS.BOOST) &&
                        !path.Contains(WIZARDS.CLOSED_LOOP_COMPRESSOR) &&
                        !path.Contains(WIZARDS.CLOSED_LOOP_FAN) &&
                        !path.Contains(WIZARDS.CLOSED_LOOP_PUMP) &&
                        !path.Contains(WIZARDS.ET200_SAFETY) &&
                        !path.Contains(WIZARDS.FIXED_CLOSED_LOOP_COMPRESSOR) &&
                        !path.Contains(WIZARDS.FIXED_CLOSED_LOOP_FAN) &&
                        !path.Contains(WIZARDS.FIXED_CLOSED_LOOP_PUMP) &&
                        !path.Contains(WIZARDS.G120D_SAFETY) &&
                        !path.Contains(WIZARDS.OPEN_LOOP_COMPRESSOR) &&
                        !path.Contains(WIZARDS.OPEN_LOOP_FAN) &&
                        !path.Contains(WIZARDS.OPEN_LOOP_PUMP) &&
                        !path.Contains(WIZARDS.PID) &&
                        !path.Contains(WIZARDS.PID_FAN_STAGING) &&
                        !path.Contains(WIZARDS.PID_PUMP_STAGING) &&
                        !path.Contains(WIZARDS.ROLLER_CONVEYOR) &&
                        !path.Contains(WIZARDS.S110_BASIC_COMMISSIONING) &&
                        !path.Contains(WIZARDS.S110_EXTENDED_SAFETY) &&
                        !path.Contains(WIZARDS.SINAMICS_EXTENDED_SAFETY) &&
                        !path.Contains(WIZARDS.STATUS_SCREEN) &&
                        !path.Contains(WIZARDS.CU250S_BASIC_COMMISSIONING);
                    // These wizards need no checkbox, so their files are always treated as
                    // selected.
                    bool filepath_wiz_misc = path.Contains(WIZARDS.BASIC_COMMISSIONING) ||
                       path.Contains(WIZARDS.BASIC_COMMISSIONING_SCALABLE) ||
                       path.Contains(WIZARDS.S110_BASIC_COMMISSIONING) ||
                       path.Contains(WIZARDS.CU250S_BASIC_COMMISSIONING) ||
                       path.Contains(WIZARDS.BASIC_SAFETY) ||
                       path.Contains(WIZARDS.ET200_SAFETY) ||
                       path.Contains(WIZARDS.STATUS_SCREEN);
                    bool filepath_ext_safety = ExtendedSafetyBox.Checked && (path.Contains(WIZARDS.S110_EXTENDED_SAFETY) ||
                        path.Contains(WIZARDS.SINAMICS_EXTENDED_SAFETY));
                    bool filepath_openloop = OpenLoopBox.Checked && (path.Contains(WIZARDS.OPEN_LOOP_COMPRESSOR) ||
                        path.Contains(WIZARDS.OPEN_LOOP_FAN) ||
                        path.Contains(WIZARDS.OPEN_LOOP_PUMP));
                    bool filepath_closedloop = ClosedLoopBox.Checked && (path.Contains(WIZARDS.CLOSED_LOOP_COMPRESSOR) ||
                        path.Contains(WIZARDS.CLOSED_LOOP_FAN) ||
                        path.Contains(WIZARDS.CLOSED_LOOP_PUMP) ||
                        path.Contains(WIZARDS.FIXED_CLOSED_LOOP_COMPRESSOR) ||
                        path.Contains(WIZARDS.FIXED_CLOSED_LOOP_FAN) ||
                        path.Contains(WIZARDS.FIXED_CLOSED_LOOP_PUMP));
                    bool filepath_rc = RollerConveyorBox.Checked && path.Contains(WIZARDS.ROLLER_CONVEYOR);
                    bool filepath_staging = StagingBox.Checked && (path.Contains(WIZARDS.PID_FAN_STAGING) || path.Contains(WIZARDS.PID_PUMP_STAGING));
                    bool filepath_boost = BoostBox.Checked && path.Contains(WIZARDS.BOOST);
                    bool filepath_pid = PIDBox.Checked && path.Contains(WIZARDS.PID);
                    // True when the path belongs to any wizard that is selected, counting the
                    // always-on group.
                    bool filepath_selected_checkboxes = filepath_wiz_misc || filepath_ext_safety || filepath_openloop || filepath_closedloop || filepath_rc || filepath_staging || filepath_boost || filepath_pid;

                    // Only paths containing "efs", "ifs" or "cps" are handled; every other file is
                    // skipped.
                    if (filepath_efs || filepath_ifs || filepath_cps)
                    {
                        // Paths without "sd" always pass. Paths with "sd" pass only when under a
                        // selected language folder, when they are the English mdm.bin, or when
                        // they contain "cps".
                        if (!filepath_sd || (filepath_misc && filepath_not_pool || filepath_cdfblink || filepath_pool && filepath_misc || filepath_cps))
                        {
                            String destFile = Path.Combine(driveletter, local_filepath);
                            // The destination folder is created before any copy route runs, even
                            // if none of the routes below then copies the file.
                            if (!System.IO.Directory.Exists(Path.Combine(driveletter, local_folderpath)))
                            {
                                System.IO.Directory.CreateDirectory(Path.Combine(driveletter, local_folderpath));
                            }
                            // A file that already exists at the destination is skipped, so running
                            // again only adds files that are missing.
                            if (System.IO.File.Exists(fi.FullName) && !System.IO.File.Exists(destFile))
                            {
                                {
                                    // First route: ordinary files outside the wizard and efs/sd
                                    // trees, minus any path marked DoNotCopy.
                                    if (!path.Contains("wizards") && !path.Contains("efs/sd") && !path.Contains("DoNotCopy"))
                                    {
                                        textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path, });
                                        // Each copy shows the path, sets the bars green and
                                        // adjusts the timer intervals from Megabytes before it
                                        // starts.
                                        ProgBarGreen("timer3", "timer5", true);
                                        ProgBarCheck(Megabytes);
                                        // Pending window messages for the calling thread are
                                        // handled before File.Copy, which blocks until it returns.
                                        Application.DoEvents();

                                        try
                                        {
                                            System.IO.File.Copy(fi.FullName, destFile, true);
                                        }
                                        catch
                                        {
                                            // On any exception the bars turn red. The file counts
                                            // as failed whether or not FileCopyFailCheck finds it
                                            // at the destination, and the walk moves on to the
                                            // next file.
                                            ProgBarRed("timer3", "timer5", false);
                                            if (FileCopyFailCheck(destFile))
                                            {
                                                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path + "  Copied but with possible issues" });
                                                copy_fail_count++;
                                                continue;
                                            }
                                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path + " - File copy failed - try re-programming with fewer options selected" });
                                            copy_fail_count++;
                                            continue;
                                        }
                                    }
                                    // Second route: wizard files are copied when they are language
                                    // files for a selected wizard, belong to no listed wizard, or
                                    // are a checked language's .bin for a selected wizard.
                                    if ((path.Contains("wizards") && ((filepath_all_lang_files && filepath_selected_checkboxes) || filepath_not_misc || (filepath_bootfiles && filepath_selected_checkboxes))))
                                    {
                                        textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path, });
                                        ProgBarGreen("timer3", "timer5", true);
                                        ProgBarCheck(Megabytes);
                                        Application.DoEvents();
                                        
                                        try
                                        {
                                            System.IO.File.Copy(fi.FullName, destFile, true);
                                        }
                                        catch
                                        {
                                            ProgBarRed("timer3", "timer5", false);
                                            if (FileCopyFailCheck(destFile))
                                            {
                                                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path + "  Copied but with possible issues" });
                                                copy_fail_count++;
                                                continue;
                                            }
                                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path + " - File copy failed - try re-programming with fewer options selected" });
                                            copy_fail_count++;
                                            continue;
                                        }
                                    }
                                    // Third route: files under efs/sd are copied only for English
                                    // or a checked language.
                                    if (path.Contains("efs/sd") && (filepath_misc || filepath_en))
                                    {
                                        textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path, });
                                        ProgBarGreen("timer3", "timer5", true);
                                        ProgBarCheck(Megabytes);
                                        Application.DoEvents();
                                        
                                        try
                                        {
                                            System.IO.File.Copy(fi.FullName, destFile, true);
                                        }
                                        catch
                                        {
                                            ProgBarRed("timer3", "timer5", false);
                                            if (FileCopyFailCheck(destFile))
                                            {
                                                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path + "  Copied but with possible issues" });
                                                copy_fail_count++;
                                                continue;
                                            }
                                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { path + " - File copy failed - try re-programming with fewer options selected" });
                                            copy_fail_count++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Now find all the subdirectories under this directory.
                subDirs = root.GetDirectories();

                // The running count is passed into each subfolder call and replaced by what it
                // returns, so failures add up across the whole tree.
                foreach (DirectoryInfo dirInfo in subDirs)
                {
                    // Resursive call for each subdirectory.
                    copy_fail_count = WalkDirectoryTree(dirInfo, Megabytes, copy_fail_count, PanelChangeMassStore);
                }
            }
            // Returns the total received plus the failures counted in this subtree.
            return copy_fail_count;
        }

        /// <summary>
        /// Returns true if the destination file exists after a failed copy. If it does not exist at
        /// first, it looks for the device and asks the user to reconnect until a drive letter is
        /// found or the user cancels.
        /// </summary>
        private bool FileCopyFailCheck(String local_destFile)
        {
            // Quick case: the file is there, so it logs a warning and reports success without
            // checking the device.
            if(System.IO.File.Exists(local_destFile)) {
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { local_destFile + " Copied but with possible issues" });
                return true;
            }
            String driveletter = "";
            // driveletter starts empty and is set only when the file is found, so the loop ends by
            // that or by a return.
            while (driveletter == "")
            {
                IOP_Mass_Store_Info result = Mass_Store_IOP_Detect("", "Mass_Store_Check");
                String IOP_driveletter = result.driveletter;
                
                // An empty drive letter means no device was found. The user is asked to reconnect,
                // and the loop tries again after the dialog closes.
                if (result.driveletter == "")
                {
                    textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  IOP disconnected - Please reconnect the IOP without holding ESC" });
                    Reconnect_Mass_Store_IOP_Form reconnect_m_s_IOP_form = new Reconnect_Mass_Store_IOP_Form();
                    reconnect_m_s_IOP_form.ShowDialog();
                    // Cancel in the dialog sets a global flag. It is cleared here so later dialogs
                    // start fresh, and the language load is stopped.
                    if (Globals.MESSAGE_BOX_CANCEL)
                    {
                        Globals.MESSAGE_BOX_CANCEL = false;
                        cancel_lang();
                        return false;
                    }
                    continue;
                }
                // With the device back, the file decides the result: if present, the loop ends and
                // the method returns true; if absent, it returns false at once.
                if (System.IO.File.Exists(local_destFile))
                    driveletter = IOP_driveletter;
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Slows timer3 and timer5 once their progress bars are close to full, so the bars creep
        /// rather than run out before the copy ends. Intervals grow with file size in megabytes.
        /// </summary>
        private void ProgBarCheck(double Megabytes)
        {
            // Above 114 the multiplier is 5, from 109 to 114 it is 3, and at 108 or below timer3
            // is left alone.
            if (progressBar1.Value > 108)
            {
                if (progressBar1.Value > 114)
                {
                    this.Invoke((MethodInvoker)delegate {
                        // For Megabytes = 2: 30·4 + 70·2 + 1000 = 1260, times 5 gives 6300 ms; the
                        // ×3 branch gives 3780 ms.
                        timer3.Interval = (int)Math.Round((30 * Math.Pow(Megabytes, 2) + 70 * Megabytes + 1000) * 5);    // calculates the interval time based on a best fit from data recorded
                    });
                }
                else
                {
                    this.Invoke((MethodInvoker)delegate {
                        timer3.Interval = (int)Math.Round((30 * Math.Pow(Megabytes, 2) + 70 * Megabytes + 1000) * 3);    // calculates the interval time based on a best fit from data recorded
                    });
                }
            }
            // Same scheme for progressBar2, with thresholds above 90 and above 95.
            if (progressBar2.Value > 90)
            {
                if (progressBar2.Value > 95)
                {
                    this.Invoke((MethodInvoker)delegate {
                        // For Megabytes = 2: 40·4 + 241·2 + 1100 = 1742, times 5 gives 8710 ms;
                        // the ×3 branch gives 5226 ms.
                        timer5.Interval = (int)Math.Round((40 * Math.Pow(Megabytes, 2) + 241 * Megabytes + 1100) * 5);    //calculates the interval time based on a best fit from data recorded
                    });
                }
                else
                {
                    this.Invoke((MethodInvoker)delegate {
                        timer5.Interval = (int)Math.Round((40 * Math.Pow(Megabytes, 2) + 241 * Megabytes + 1100) * 3);    //calculates the interval time based on a best fit from data recorded
                    });
                }
            }
        }

        /// <summary>
        /// Runs when the language panel is shown. It waits for the device, then sets up the
        /// free-space label and the option controls for a full program.
        /// </summary>
        private void LanguagePanel_VisibleChanged(object sender, EventArgs e)
        {
            TagClass button5tag = new TagClass();
            // Cleared first so a cancel left over from an earlier dialog does not end this loop at
            // once.
            Globals.MESSAGE_BOX_CANCEL = false;
            if (LanguagePanel.Visible)
            {
                String driveletter = "";
                bool cancel = false;
                int counter = 0;
                // Keeps detecting until a drive letter is found or the user cancels. The setup
                // below runs on every pass, including passes where no device was found.
                while (driveletter == "" && !cancel)
                {
                    IOP_Mass_Store_Info result = Mass_Store_IOP_Detect(driveletter, "Program");
                    driveletter = result.driveletter;
                    if (driveletter == "")
                    {
                        noesc_recon();
                        // The retry message is shown from the second failed detection on; the
                        // first failure shows only the dialog.
                        if (counter > 0)
                        {
                            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Retry Number " + counter.ToString() });
                        }
                        counter++;
                        Form reconnect_m_s_IOP_form = new Reconnect_Mass_Store_IOP_Form();
                        reconnect_m_s_IOP_form.ShowDialog();
                        if (Globals.MESSAGE_BOX_CANCEL == true)
                        {
                            Globals.MESSAGE_BOX_CANCEL = false;
                            cancel = true;
                        }
                    }

                    // Full is true and Partial false, so UpdateLabel9 treats this as a full
                    // program.
                    this.Invoke((MethodInvoker)delegate {
                        button5tag.Partial = false;
                    });

                    this.Invoke((MethodInvoker)delegate {
                        button5tag.Full = true;
                    });
                    // The tag has to be on button5 before UpdateLabel9 runs, because that method
                    // reads Full from button5.Tag.
                    button5.Tag = button5tag;
                    long IOPremainingspace = result.remainingdrivespace;

                    // Folder sizes are cached on the tag, with 0 meaning not yet measured, so each
                    // folder is measured at most once while it stays non-zero.
                    if (((TagClass)Sinamics_Pool_Box.Tag).SizeEFS == 0)
                        ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS = getfoldersize("efs");

                    if (((TagClass)Sinamics_Pool_Box.Tag).SizeIFS == 0)
                        ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS = getfoldersize("ifs");

                    long EfsIfsSinamicsSize = ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS + ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS;

                    // If the device cannot hold the efs and ifs folders together, button7 is
                    // disabled.
                    if (IOPremainingspace <= EfsIfsSinamicsSize)
                    {
                        this.Invoke((MethodInvoker)delegate {
                            button7.Enabled = false;
                        });
                    }

                    // Zero free space gets a fixed message; any other value is worked out in
                    // UpdateLabel9.
                    if(IOPremainingspace == 0)
                    {
                        this.Invoke((MethodInvoker)delegate {
                            label9.Text = "No Space available";
                        });
                    }
                    else
                    {
                        UpdateLabel9(IOPremainingspace);
                    }
                }
                // A cancel in the reconnect dialog ends the loop and cancels the language step.
                if (cancel == true)
                {
                    cancel_lang();
                }
                    
            }
        }

        /// <summary>
        /// Works out the free space left after the selected languages in MB, shows it in label9,
        /// then disables options that no longer fit and sets button7. Returns the same MB figure.
        /// </summary>
        private double UpdateLabel9(long capacity)
        {
            long efs_size = 0;
            long ifs_size = 0;
            long ifs_sd_size = 0;
            long efs_sd_size = 0;

            IOP_Installed_State CurrentIOPInstalledThis;
            // Installed state is taken from the global cache when it is marked valid; otherwise it
            // is read again. Only the pool size checks below use it.
            if (Globals.CURRENT_IOP_STATE_VALID == false)
            {
                CurrentIOPInstalledThis = CheckLanguagesInstalled();
            }
            else
            {
                CurrentIOPInstalledThis = Globals.CURRENTIOP;
            }

            // In a full program, the efs and ifs folders apart from their sd subfolders are also
            // counted as used space.
            if (((TagClass)button5.Tag).Full)
            {
                if (((TagClass)Sinamics_Pool_Box.Tag).SizeEFS == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS = getfoldersize("efs");

                if (((TagClass)Sinamics_Pool_Box.Tag).SizeIFS == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS = getfoldersize("ifs");

                if (((TagClass)Sinamics_Pool_Box.Tag).SizeEFS_SD == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS_SD = getfoldersize("efs\\sd");

                if (((TagClass)Sinamics_Pool_Box.Tag).SizeIFS_SD == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS_SD = getfoldersize("ifs\\sd");

                efs_size = ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS;
                ifs_size = ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS;
                ifs_sd_size = ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS_SD;
                efs_sd_size = ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS_SD;
            }
            else
            {
                // In a partial program no folder sizes are counted, so the removal below is 0, and
                // capacity is scaled down here.
                capacity = (long)Math.Round(capacity * 0.959); //0.959 is a factor to take into account the space required on the mass storage including the possibility of bad blocks
            }
            // Total efs and ifs size minus the sd subfolders, which are counted per language
            // instead.
            long efs_ifs_size_removal = (efs_size + ifs_size) - (ifs_sd_size + efs_sd_size);

            long CalculatedLanguagesSize = CalculateLanguages();
            // Partial example: capacity 1,000,000,000 becomes 959,000,000 above; 959,000,000 ×
            // 0.959 = 919,681,000, minus 100,000,000 of languages gives 819,681,000 bytes, shown
            // as 819.68 MB.
            double remainingIOPspace = Math.Round((Math.Round(capacity * 0.959) - (CalculatedLanguagesSize + efs_ifs_size_removal)) / 1000000.0, 2);
            this.Invoke((MethodInvoker)delegate { label9.Text = remainingIOPspace + " MB"; });
            // Rises for each unchecked option that no longer fits, falls by one when an option
            // fits but only while above 1. Any value above 0 at the end disables button7.
            int checkedCheckboxCount = 0;

            var languages_arr = SupportedLanguages.languages;
            foreach (string lang in languages_arr)
            {
                // Finds the checkbox named after the language plus "_Box" among the panel's direct
                // child controls.
                var checkBoxName = LanguagePanel.Controls.Cast<Control>()
                   .Where(c => c.Name
                   .Equals(lang + "_Box"))
                   .FirstOrDefault();

                // Sizes are compared in MB rounded to two places, the same units as
                // remainingIOPspace.
                double selected_lang_size = Math.Round(languagesize(lang) / 1000000.0, 2);
                // An option that does not fit is disabled only if unchecked, so a checked one can
                // still be cleared.
                if (selected_lang_size >= remainingIOPspace)
                {
                    if (!(checkBoxName as CheckBox).Checked)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            (checkBoxName as CheckBox).Enabled = false;
                        });
                        checkedCheckboxCount++;
                    }
                }
                else
                {
                    // English is left as it is when it fits.
                    if (lang == "English")
                    {
                    }
                    else
                    {
                        // A language with no files at all is disabled.
                        if (languagesize(lang) == 0)
                        {
                            this.Invoke((MethodInvoker)delegate
                            {
                                (checkBoxName as CheckBox).Enabled = false;
                            });
                        }
                        else
                        {
                            // Passes capacity in bytes minus the remaining figure in MB; the
                            // result is cast to long.
                            SelectiveCheckboxEnabler((long)(capacity - remainingIOPspace), lang);
                        }
                        if (checkedCheckboxCount > 1) checkedCheckboxCount--;
                    }
                }
            }

            // Same fit test for the gp pool, sized against the installed state read above.
            if (Math.Round(PoolSize("gp", CurrentIOPInstalledThis) / 1000000.0, 2) >= remainingIOPspace)
            {
                if (!GP_Pool_Box.Checked)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        GP_Pool_Box.Enabled = false;
                    });
                    checkedCheckboxCount++;
                }
            }
            else { GP_Pool_Box.Enabled = true; if (checkedCheckboxCount > 1) checkedCheckboxCount--; }
            // An unfitting sinamics pool adds two to the count rather than one.
            if (Math.Round(PoolSize("sinamics", CurrentIOPInstalledThis) / 1000000.0, 2) >= remainingIOPspace)
            {
                if (!Sinamics_Pool_Box.Checked)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Sinamics_Pool_Box.Enabled = false;
                    });
                    checkedCheckboxCount++;
                    checkedCheckboxCount++;
                }
            }
            else { Sinamics_Pool_Box.Enabled = true; if (checkedCheckboxCount > 1) checkedCheckboxCount--; }
            // The button is enabled only if nothing is counted as unfitting and the capacity is
            // larger than the efs and ifs folders together.
            if (checkedCheckboxCount > 0)
            {
                this.Invoke((MethodInvoker)delegate {
                    button7.Enabled = false;
                });
            }
            else
            {
                // Same lazy size caching as in LanguagePanel_VisibleChanged, so the sizes are
                // ready even on the partial path.
                if (((TagClass)Sinamics_Pool_Box.Tag).SizeEFS == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS = getfoldersize("efs");

                if (((TagClass)Sinamics_Pool_Box.Tag).SizeIFS == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS = getfoldersize("ifs");

                if (((TagClass)Sinamics_Pool_Box.Tag).SizeEFS_SD == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS_SD = getfoldersize("efs\\sd");

                if (((TagClass)Sinamics_Pool_Box.Tag).SizeIFS_SD == 0)
                    ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS_SD = getfoldersize("ifs\\sd");

                long efs_ifs_size = ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS + ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS;

                if (capacity <= efs_ifs_size)
                {
                    this.Invoke((MethodInvoker)delegate {
                        button7.Enabled = false;
                    });
                }
                else
                {
                    this.Invoke((MethodInvoker)delegate {
                        button7.Enabled = true;
                    });
                }
            }
            // Value in MB, rounded to two places, as shown in label9.
            return remainingIOPspace;
        }

        /// <summary>
        /// When the form is first shown, an empty string is sent to textBox2, then the driver check
        /// runs.
        /// </summary>
        private void IOPUpdater_Shown(object sender, EventArgs e)
        {
            textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
            Check_For_Drivers_And_Install_If_Required();
        }


        #endregion

        #region Click Events
        /////////////// START EVENTS/////////////////

        private void formatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws if the worker is still busy from an earlier start.
            backgroundFormat.RunWorkerAsync();
        }

        private void programFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            backgroundEuroFW.RunWorkerAsync();
        }

        private void loadLanguagesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Marks the language load as started from the menu rather than from the wizard
            // selection before the worker starts.
            this.Invoke((MethodInvoker)delegate
            {
                ((TagClass)Cancel_Lang_Button.Tag).FromWizSelection = false;
            });
            backgroundWizClick.RunWorkerAsync();
        }

        /////////////// END EVENTS/////////////////
        #endregion
        private void backgroundFormatEuro_DoWork(object sender, DoWorkEventArgs e)
        {
            // File.Copy without overwrite fails if the target exists, so the old DLL is deleted
            // first. Both names are relative to the current working directory.
            File.Delete("STDFUFiles.dll");
            File.Copy("STDFUFilesFW.dll", "STDFUFiles.dll"); // change the .dll stdfuloadfiles when the firmware is run
            // Format_IOP's result decides only whether the two messages below are logged.
            bool formatPassed = Format_IOP();
            if (formatPassed)
            {
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "" });
                textBox2.Invoke(new UpdateTextCallback(this.UpdateTextBox), new object[] { "  Format Cancelled" });
            }
            // DoWork runs off the UI thread, so each control is re-enabled through Invoke once the
            // format step returns.
            this.Invoke((MethodInvoker)delegate
            {
                toolStrip1.Enabled = true;
            });
            this.Invoke((MethodInvoker)delegate
            {
                button1.Enabled = true;
            });
            this.Invoke((MethodInvoker)delegate
            {
                menuStrip1.Enabled = true;
            });
            this.Invoke((MethodInvoker)delegate
            {
                button4.Enabled = true;
            });
            this.Invoke((MethodInvoker)delegate
            {
                checkBox1.Enabled = true;
            });
        }
    }
}

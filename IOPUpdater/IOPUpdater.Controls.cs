/*
 * Detects a SINAMICS IOP over WMI, reports its state in the textBox2 log, and drives the
 * language-selection and progress widgets of the updater form. ListUSBDevices scans the Plug and
 * Play entities and branches on the device name: in firmware update mode it checks for errors and
 * may report the bootloader version; in mass storage mode it finds the drive letter through
 * Mass_Store_IOP_Detect and inspects the efs and ifs folders on that drive. The language handlers
 * change checkbox states with the shared checkBox_CheckedChanged handler detached, then recompute
 * free space. That space comes from Globals.CONNECTED_MASS_STORE_CAPACITY when it is nonzero, or
 * else from a fresh detection, and is shown through label9. Most UI changes go through Invoke,
 * which runs them on the form's UI thread, so these helpers also work when called from a worker
 * thread such as backgroundFileCopy.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {
        /// <summary>
        /// Log output area; text reaches it only through UpdateTextBox, invoked on textBox2.
        /// </summary>
        private TextBox textBox2;
        private ProgressBar progressBar1;
        /// <summary>
        /// The five timers are switched on and off by name through timerstart, which also recolours
        /// both progress bars.
        /// </summary>
        private Timer timer1;
        private Timer timer2;
        private Timer timer3;
        private Timer timer4;
        private ProgressBar progressBar2;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Timer timer5;
        private CheckBox checkBox1;
        /// <summary>
        /// Holds the language checkboxes, which Language_Select_All_Click finds by the name pattern
        /// language plus "_Box".
        /// </summary>
        private Panel LanguagePanel;
        private CheckBox GP_Pool_Box;
        private Button button5;
        private CheckBox Sinamics_Pool_Box;
        private Label label9;
        private Button button6;
        private Button button7;
        private Button Cancel_Lang_Button;
        /// <summary>
        /// Started by File_Copy_Continue_Click_Full; its work handlers are not part of this code.
        /// </summary>
        private BackgroundWorker backgroundFileCopy;
        private Panel WizardPanel;
        private Button WizCancelbutton;
        private Button WizSelAllButton;
        private Button WizDefaultButton;
        private Button WizContinueButton;
        private Button RefreshButton;

        /// <summary>
        /// Returns the total size in bytes of every file under querypath, including all subfolders;
        /// a relative path such as "efs" resolves against the process's current directory.
        /// </summary>
        private long getfoldersize(string querypath)
        {
            long len = 0;
            // On Windows the directory separator is already a backslash, so this replacement
            // changes nothing there.
            querypath = querypath.Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                string[] fileList = Directory.GetFiles(querypath, "*.*", SearchOption.AllDirectories);
                foreach (string fileName in fileList)
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    len += fileInfo.Length;
                }
            }
            catch
            {
                // Any exception, including one from a single unreadable file partway through,
                // discards the partial sum and yields 0, the same result as an empty folder.
                return 0;
            }
            return len;
        }

        /// <summary>
        /// Disables the four language-panel buttons before hiding the panel; each property set is a
        /// separate synchronous Invoke, applied in this order.
        /// </summary>
        private void OptionsHide()
        {
            this.Invoke(new MethodInvoker(() => Cancel_Lang_Button.Enabled = false));
            this.Invoke(new MethodInvoker(() => button7.Enabled = false));
            this.Invoke(new MethodInvoker(() => button6.Enabled = false));
            this.Invoke(new MethodInvoker(() => button5.Enabled = false));
            this.Invoke(new MethodInvoker(() => LanguagePanel.Visible = false));
        }

        /// <summary>
        /// Same pattern for the wizard panel: all five wizard buttons are disabled first, then the
        /// panel is hidden.
        /// </summary>
        private void WizOptionsHide()
        {
            this.Invoke(new MethodInvoker(() => WizContinueButton.Enabled = false));
            this.Invoke(new MethodInvoker(() => WizDefaultButton.Enabled = false));
            this.Invoke(new MethodInvoker(() => WizSelAllButton.Enabled = false));
            this.Invoke(new MethodInvoker(() => WizCancelbutton.Enabled = false));
            this.Invoke(new MethodInvoker(() => RefreshButton.Enabled = false));
            this.Invoke(new MethodInvoker(() => WizardPanel.Visible = false));
        }

        /// <summary>
        /// Switches the form from the language panel to the progress view, showing both bars, the
        /// log, labels 1 to 6 and enabling checkBox1.
        /// </summary>
        private void DefaultShow()
        {
            this.Invoke(new MethodInvoker(() => LanguagePanel.Visible = false));
            this.Invoke(new MethodInvoker(() => textBox2.Visible = true));
            this.Invoke(new MethodInvoker(() => progressBar1.Visible = true));
            this.Invoke(new MethodInvoker(() => progressBar2.Visible = true));
            this.Invoke(new MethodInvoker(() => checkBox1.Enabled = true));
            this.Invoke(new MethodInvoker(() => label1.Visible = true));
            this.Invoke(new MethodInvoker(() => label2.Visible = true));
            this.Invoke(new MethodInvoker(() => label3.Visible = true));
            this.Invoke(new MethodInvoker(() => label4.Visible = true));
            this.Invoke(new MethodInvoker(() => label5.Visible = true));
            this.Invoke(new MethodInvoker(() => label6.Visible = true));
        }

        /// <summary>
        /// Prints one status block per matching device; the connected and mass_store flags decide
        /// whether the "not connected" advice is printed at the end.
        /// </summary>
        private void ListUSBDevices()
        {
            bool connected = false;
            bool mass_store = false;
            ManagementObjectCollection collection;
            // Queries every Plug and Play entity; the searcher is disposed right after Get, while
            // the returned collection stays in use and is disposed by the using below.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"Select * From Win32_PnPEntity"))
            {
                collection = searcher.Get();
            }

            // Each device object is disposed after it is inspected, and the collection is disposed
            // once the loop ends or the early return is taken.
            using (collection)
            foreach (ManagementBaseObject device in collection)
            using (device)
            {
                // Exact, case-sensitive match on the Name property; a device with no name casts to
                // null and matches neither branch.
                if ((string)device.GetPropertyValue("Name") == "SINAMICS IOP Device in Firmware Update Mode")
                {
                    connected = true;
                    textBox2.Invoke((MethodInvoker) (() => UpdateTextBox("")));
                    textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  SINAMICS IOP is connected in Firmware Update Mode")));
                    // Bootloader_Version(true) is reached only when Dev_Man_Err returns true.
                    bool check_error = Dev_Man_Err();
                    if (check_error)
                    {
                        Bootloader_Version(true);
                    }
                    // Stops at the first device found in firmware update mode, so the "not
                    // connected" message below is skipped and no later devices are examined.
                    return;
                }
                else if ((string)device.GetPropertyValue("Name") == "SINAMICS IOP USB Device")
                {
                    string driveletter = "";
                    // Only the driveletter part of the detection result is used here; an empty
                    // string means no drive was found, which leaves mass_store false.
                    driveletter = Mass_Store_IOP_Detect(driveletter, "Mass_Store_Check").driveletter;
                    if (driveletter != "")
                    {
                        mass_store = true;
                        // Path.Combine with forward-slash segments gives mixed separators, which
                        // Windows file APIs accept; the mass storage banner appears only if either
                        // parameter-set folder exists.
                        if (Directory.Exists(Path.Combine(driveletter, @"ifs/sd/en/gp")) || Directory.Exists(Path.Combine(driveletter, @"ifs/sd/en/sinamics")))
                        {
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  SINAMICS IOP is in Mass Storage Mode (as drive " + driveletter + ")")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
                        }
                        bool verinfo = false;
                        DirectoryInfo querypath = new DirectoryInfo(Path.Combine(driveletter, "efs"));
                        if (Directory.Exists(Path.Combine(driveletter, @"efs")))
                        {
                            // Version details are read from the efs folder on the device drive;
                            // without that folder a prompt to update the firmware is printed
                            // instead.
                            getversioninfo(querypath, verinfo, 0);
                        }
                        else
                        {
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox(" _______________________________________________________ ")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  Firmware Version not available. Please update your IOP")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox(" _______________________________________________________ ")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
                        }

                        if (Directory.Exists(Path.Combine(driveletter, @"ifs/sd/en/gp")) || Directory.Exists(Path.Combine(driveletter, @"ifs/sd/en/sinamics")))
                        {
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox(" _______________________________________________ ")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  Parameter Sets Supported")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox(" _______________________________________________ ")));
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
                        }
                        // The two parameter-set checks are independent, so a drive holding both
                        // gp/units.bin and the sinamics folder lists both V3.X and V4.X.
                        if (File.Exists(Path.Combine(driveletter, @"ifs/sd/en/gp/units.bin")))
                        {
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  V3.X Parameter Set")));
                        }
                        if (Directory.Exists(Path.Combine(driveletter, @"ifs/sd/en/sinamics")))
                        {
                            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  V4.X Parameter Set")));
                        }
                       }
                }
            }
            // A "SINAMICS IOP USB Device" entry whose drive letter cannot be found still counts as
            // not connected, so the reconnect advice is printed.
            if (!connected && !mass_store)
            {
                textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
                textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  SINAMICS IOP is not connected")));
                esc_recon();
            }
        }

        /// <summary>
        /// Appends a blank line and the instruction to reconnect while holding ESC.
        /// </summary>
        private void esc_recon()
        {
            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  Please reconnect the IOP while holding the ESC key on the IOP")));
        }

        /// <summary>
        /// Appends the not-found error, the reconnect instruction and a trailing blank line.
        /// </summary>
        private void noesc_recon()
        {
            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  ERROR!!!!...IOP Not Found!")));
            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("  Please reconnect the IOP")));
            textBox2.Invoke((MethodInvoker)(() => UpdateTextBox("")));
        }

        /// <summary>
        /// Has the same body as ProgBarRed: the bar colour comes only from StartStop inside
        /// timerstart, so passing false here turns both bars red.
        /// </summary>
        private void ProgBarGreen(string T1, string T2, bool StartStop)
        {
            timerstart(T1, StartStop);
            timerstart(T2, StartStop);
        }

        private void ProgBarRed(string T1, string T2, bool StartStop)
        {
            timerstart(T1, StartStop);
            timerstart(T2, StartStop);
        }

        /// <summary>
        /// Sets the named timer's Enabled to GoStop; an identifier matching no case leaves every
        /// timer unchanged but still recolours the bars.
        /// </summary>
        private void timerstart(string timer_ident, bool GoStop)
        {
            switch (timer_ident) 
            {
                case "timer1":
                    this.Invoke(new MethodInvoker(() => timer1.Enabled = GoStop));
                    break;
                case "timer2":
                    this.Invoke(new MethodInvoker(() => timer2.Enabled = GoStop));
                    break;
                case "timer3":
                    this.Invoke(new MethodInvoker(() => timer3.Enabled = GoStop));
                    break;
                case "timer4":
                    this.Invoke(new MethodInvoker(() => timer4.Enabled = GoStop));
                    break;
                case "timer5":
                    this.Invoke(new MethodInvoker(() => timer5.Enabled = GoStop));
                    break;
            }
            //Colours the progress bars
            if (GoStop)
            {
                this.Invoke(new MethodInvoker(() => progressBar1.ForeColor = Color.FromArgb(0, 192, 0)));
                this.Invoke(new MethodInvoker(() => progressBar2.ForeColor = Color.FromArgb(0, 192, 0)));

            }
            else
            {
                this.Invoke(new MethodInvoker(() => progressBar1.ForeColor = Color.FromArgb(255, 0, 0)));
                this.Invoke(new MethodInvoker(() => progressBar2.ForeColor = Color.FromArgb(255, 0, 0)));
            }
        }

        /// <summary>
        /// Runs the device scan on the UI thread; the Invoke calls inside then execute directly on
        /// that thread.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            ListUSBDevices();
        }
        /// <summary>
        /// Resets the language choices to defaults, then refreshes the free-space label the same
        /// way checkBox_CheckedChanged does.
        /// </summary>
        private void Language_Default_Click(object sender, EventArgs e)
        {
            SetDefaultLanguages();
            long capacity = 0;
            // A nonzero cached capacity is preferred; only when the cache is 0 is the drive
            // detected again.
            if (Globals.CONNECTED_MASS_STORE_CAPACITY != 0)
            {
                capacity = Globals.CONNECTED_MASS_STORE_CAPACITY;
            }
            else
            {
                capacity = Mass_Store_IOP_Detect("", "Mass_Store_Check").remainingdrivespace;
            }
            // A capacity of 0, whether from the cache path or from a failed detection, shows "No
            // Space available" instead of a figure.
            if (capacity == 0)
            {
                this.Invoke((MethodInvoker)(() => label9.Text = "No Space available"));
            }
            else
            {
                UpdateLabel9(capacity);
            }
            
        }

        /// <summary>
        /// The handler is detached first so these fifteen Checked changes do not each trigger
        /// checkBox_CheckedChanged, with its drive detection and folder sizing. Defaults: Sinamics
        /// pool plus German, French, Spanish and Italian on; GP pool and all other languages off.
        /// </summary>
        private void SetDefaultLanguages()
        {
            DisableCheckedChanged();
            this.Invoke((MethodInvoker)(() => GP_Pool_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Sinamics_Pool_Box.Checked = true));
            this.Invoke((MethodInvoker)(() => German_Box.Checked = true));
            this.Invoke((MethodInvoker)(() => French_Box.Checked = true));
            this.Invoke((MethodInvoker)(() => Spanish_Box.Checked = true));
            this.Invoke((MethodInvoker)(() => Italian_Box.Checked = true));
            this.Invoke((MethodInvoker)(() => Czech_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Polish_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Russian_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Swedish_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Portuguese_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Turkish_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Dutch_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Chinese_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Finnish_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Hungarian_Box.Checked = false));
            this.Invoke((MethodInvoker)(() => Custom_Box.Checked = false));
            EnableCheckedChanged();
        }
        /// <summary>
        /// Removing a handler that is not attached does nothing, so calling this twice is harmless.
        /// </summary>
        public void DisableCheckedChanged()
        {
            this.Invoke((MethodInvoker)(() => GP_Pool_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Sinamics_Pool_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => German_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => French_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Spanish_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Italian_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Czech_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Polish_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Russian_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Swedish_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Portuguese_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Turkish_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Dutch_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Chinese_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Finnish_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Hungarian_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Custom_Box.CheckedChanged -= new System.EventHandler(checkBox_CheckedChanged)));
        }
        /// <summary>
        /// Each call adds another subscription, so calling it twice without DisableCheckedChanged
        /// in between makes checkBox_CheckedChanged run twice per change; keep the two calls
        /// paired.
        /// </summary>
        public void EnableCheckedChanged()
        {
            this.Invoke((MethodInvoker)(() => GP_Pool_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Sinamics_Pool_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => German_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => French_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Spanish_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Italian_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Czech_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Polish_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Russian_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Swedish_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Portuguese_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Turkish_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Dutch_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Chinese_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Finnish_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Hungarian_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
            this.Invoke((MethodInvoker)(() => Custom_Box.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged)));
        }
        /// <summary>
        /// Checks both pools and every enabled language box, and unchecks disabled ones, with the
        /// shared handler detached during the changes.
        /// </summary>
        private void Language_Select_All_Click(object sender, EventArgs e)
        {
            DisableCheckedChanged();
            this.Invoke((MethodInvoker)(() => GP_Pool_Box.Checked = true));
            this.Invoke((MethodInvoker)(() => Sinamics_Pool_Box.Checked = true));
            foreach (string lang in SupportedLanguages.languages)
            {
                // Every language other than English in SupportedLanguages.languages needs a
                // control named language plus "_Box" in LanguagePanel; otherwise FirstOrDefault
                // returns null and the cast below throws.
                Control checkBoxName = LanguagePanel.Controls.Cast<Control>().Where(c => c.Name.Equals(lang + "_Box")).FirstOrDefault();
                double langsize = Math.Round((languagesize(lang)) / 1000000.0, 2);
                // English is never changed here, so its box keeps whatever state it already had.
                if (lang != "English")
                {
                    // A disabled box is forced off, so Select All never selects a language the
                    // form has made unavailable.
                    if (!((CheckBox)checkBoxName).Enabled)
                    {
                        this.Invoke((MethodInvoker)(() => ((CheckBox)checkBoxName).Checked = false));
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)(() => ((CheckBox)checkBoxName).Checked = true));
                    }
                }
            }
            EnableCheckedChanged();
            // After the handler is reattached, space is recomputed once here rather than once per
            // checkbox.
            long capacity = 0;
            if (Globals.CONNECTED_MASS_STORE_CAPACITY != 0)
            {
                capacity = Globals.CONNECTED_MASS_STORE_CAPACITY;
            }
            else
            {
                capacity = Mass_Store_IOP_Detect("", "Mass_Store_Check").remainingdrivespace;
            }
            if (capacity == 0)
            {
                this.Invoke((MethodInvoker)(() => label9.Text = "No Space available"));
            }
            else
            {
                UpdateLabel9(capacity);
            }
        }

        /// <summary>
        /// Shared handler for all pool and language checkboxes; it can only disable button7, never
        /// re-enable it.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            //This refreshes available space in mass store and disbales install button if there is not enough room
            long capacity = 0;
            if (Globals.CONNECTED_MASS_STORE_CAPACITY != 0)
            {
                capacity = Globals.CONNECTED_MASS_STORE_CAPACITY;
            }
            else
            {
                capacity = Mass_Store_IOP_Detect("", "Mass_Store_Check").remainingdrivespace;
            }
            if (capacity == 0)
            {
                this.Invoke((MethodInvoker)(() => label9.Text = "No Space available"));
            }
            else
            {
                UpdateLabel9(capacity);
            }
            // Sinamics_Pool_Box.Tag must hold a TagClass. Sizes are cached there, and 0 means not
            // yet measured, so a folder that measures 0 (missing or unreadable) is measured again
            // on every change.
            if (((TagClass)Sinamics_Pool_Box.Tag).SizeEFS == 0)
            {
                ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS = getfoldersize("efs");
            }
            if (((TagClass)Sinamics_Pool_Box.Tag).SizeIFS == 0)
            {
                ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS = getfoldersize("ifs");
            }
            // The essential size is efs plus ifs from the current directory. Example: capacity
            // 50,000,000 with efs 30,000,000 and ifs 20,000,000 gives 50,000,000, and because the
            // test is <= the button is disabled.
            long min_essential_space = ((TagClass)Sinamics_Pool_Box.Tag).SizeEFS + ((TagClass)Sinamics_Pool_Box.Tag).SizeIFS;
            if (capacity <= min_essential_space)
            {
                this.Invoke((MethodInvoker)(() => button7.Enabled = false));
            }
        }
        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if backgroundFileCopy is still busy from
        /// an earlier click.
        /// </summary>
        private void File_Copy_Continue_Click_Full(object sender, EventArgs e)
        {
            backgroundFileCopy.RunWorkerAsync();
        }
    }
}

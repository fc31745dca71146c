/*
 * Drives a device firmware update and driver installation from a Windows Forms window, using WMI
 * queries, external helper executables and a DIFx import to find the device, its driver and its
 * mounted drive. IOP_FW_Update runs the firmware loader in a retry loop and judges each attempt by
 * how long the process ran, cycling the device through EnableIOP or asking the user to reconnect
 * after each failure. GetDrivers, checkBox1_CheckedChanged, button2_Click and Install_Driver share
 * the install buttons, turning them on or off and relabelling them by whether the driver is found.
 * State is shared through the static Globals fields and the form's text box, progress bars and
 * timers. Most UI changes go through Invoke so the work methods can run off the UI thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Security.Principal;
using DisableDevice;

namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {
        /// <summary>
        /// Imports DriverPackageInstall from DIFxAPI.dll and takes the INF path as a marshalled
        /// string; Install_Driver treats a return of 0 as success and any other value as failure,
        /// and ignores the reboot flag it gets back.
        /// </summary>
        [DllImport("DIFxAPI.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DriverPackageInstall([MarshalAs(UnmanagedType.LPTStr)]string DriverPackageInfPath, int Flags, IntPtr pInstallerInfo, out bool pNeedReboot);

        /// <summary>
        /// Second import of the same entry point, taking the INF path by reference instead of by
        /// value; the shown code calls only the by-value overload.
        /// </summary>
        [DllImport("DIFxAPI.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DriverPackageInstall(ref string DriverPackageInfPath, [In] int Flags, IntPtr pInstallerInfo, out bool pNeedReboot);

        /// <summary>
        /// Returns true when the user cancelled and false when an attempt succeeded, looping until
        /// one of the two happens. An attempt succeeds only if the loader exits no sooner than
        /// UpdateMinTime seconds and no later than UpdateTimeout/1000 - 1 seconds after it started;
        /// for example, with UpdateTimeout 60000 and UpdateMinTime 10 an exit between 10 s and 59 s
        /// counts, and a process killed at the 60 s timeout counts as a failure because of the
        /// minus one.
        /// </summary>
        private bool IOP_FW_Update(string BinFileName, int UpdateTimeout, int UpdateMinTime, string FileBeingUpdated, int ApproxTime)
        {
            int FailCount = 0;
            // Cleared at entry so a cancel flag left over from an earlier dialog cannot end this
            // loop before the first attempt.
            Globals.MESSAGE_BOX_CANCEL = false;

            ProcessStartInfo startInfo = new ProcessStartInfo();
            // The loader gets the keyword followed by the firmware file path as its whole command
            // line; a path with spaces is passed without quotes.
            String arg = "DFUFILEPATH " + BinFileName;
            startInfo.CreateNoWindow = true;
            // With UseShellExecute true, no output can be redirected and the file name is resolved
            // like a shell launch from the working directory or path.
            startInfo.UseShellExecute = true;
            startInfo.FileName = "IOP_FWLOAD.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.Arguments = arg;
            startInfo.RedirectStandardOutput = false;

            // Writes an empty line first so each status message in textBox2 is set apart from the
            // one before it.
            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("")});
            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  UPDATING THE IOP " + FileBeingUpdated + "!..Please wait (Approx " + ApproxTime + "secs)!") });

            bool complete = false;
            bool cancel = false;

            bool is64Bit = Environment.Is64BitOperatingSystem;
            while (!complete && !cancel)
            {

                // Each attempt restarts progressBar1 from zero, while progressBar2 is set to 12
                // instead of being reset.
                this.Invoke((MethodInvoker)delegate
                {
                    progressBar1.Value = 0;
                });
                ProgBarGreen("timer2", "timer5", true);
                this.Invoke((MethodInvoker)delegate
                {
                    progressBar2.Value = 12;
                });
                try
                {
                    using (Process myProcess = Process.Start(startInfo))
                    {
                        // UpdateTimeout is in milliseconds here but is divided by 1000 below to
                        // compare in seconds, so both uses must stay in step.
                        if (!myProcess.WaitForExit(UpdateTimeout))
                        {
                            myProcess.Kill();
                        }

                        // Too short or too long a run both count as failure; ExitTime is read
                        // after a Kill, which gives the kill time and so lands past the upper
                        // bound.
                        if (myProcess.ExitTime < myProcess.StartTime.AddSeconds(UpdateMinTime) || myProcess.ExitTime > myProcess.StartTime.AddSeconds(((UpdateTimeout / 1000) - 1)))
                        {
                            ProgBarRed("timer2", "timer5", false);

                            FailCount++;
                            // Keeps the timeout this attempt actually used so the "not terminated
                            // in time" check below is measured against it, not against the widened
                            // value set on the next lines.
                            int AttemptTimeout = UpdateTimeout;
                            // Every retry after a failure gets the 241000 ms ceiling (240 s
                            // allowed run), and Globals.TIMEOUT is updated to match for other code
                            // reading it.
                            Globals.TIMEOUT = 241000;
                            UpdateTimeout = 241000;
                            // FailCount was just incremented, so this branch slows timer2, the
                            // progressBar1 ticker, to one step every 2000 ms for the retry.
                            if (FailCount > 0)
                            {
                                this.Invoke((MethodInvoker)delegate
                                {
                                    timer2.Interval = 2000;
                                });
                            }
                            else
                            {
                                this.Invoke((MethodInvoker)delegate
                                {
                                    this.timer1.Interval = 1000;
                                });
                            }

                            // Automatic recovery is tried only when the process runs with
                            // administrator rights, on a 64-bit OS, and for the first three
                            // failures; after that the user is asked to reconnect the device by
                            // hand.
                            if (IsUserAdministrator() && (FailCount <= 3) && is64Bit)
                            {
                                try
                                {
                                    // Disables and then re-enables the matching device to make
                                    // Windows enumerate it again; any exception from EnableIOP
                                    // falls back to the manual reconnect dialog.
                                    this.Invoke((MethodInvoker)delegate
                                        {
                                            EnableIOP(false);
                                        });                  
                                    this.Invoke((MethodInvoker)delegate
                                        {
                                            EnableIOP(true);
                                        });
                                }
                                catch
                                {
                                   Reconnect_IOP_Form RC_IOP = new Reconnect_IOP_Form();
                                   RC_IOP.ShowDialog();
                                }
                            }
                            else
                            {

                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  ERROR!!!!..." + FileBeingUpdated + " update FAILED!") });

                                // Called before the reason lines and the modal reconnect dialog,
                                // so whatever it sets up is in place while the user is asked to
                                // reconnect.
                                esc_recon();

                                if (FailCount > 0)
                                {
                                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  Retry Number " + FailCount.ToString()) });
                                }

                                // Only one of these two reason messages normally applies, matching
                                // whichever bound in the success test was broken.
                                if (myProcess.ExitTime < myProcess.StartTime.AddSeconds(UpdateMinTime))
                                {
                                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Process terminated too soon" });
                                }
                                if (myProcess.ExitTime > myProcess.StartTime.AddSeconds(((AttemptTimeout / 1000) - 1)))
                                {
                                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Process not terminated in time" });
                                }

                                Reconnect_IOP_Form RC_IOP = new Reconnect_IOP_Form();
                                RC_IOP.ShowDialog();
                            }
                            // Globals.MESSAGE_BOX_CANCEL is read after the recovery step, so a
                            // cancel chosen in the dialog ends the loop; it is cleared again so
                            // later calls start clean.
                            if (Globals.MESSAGE_BOX_CANCEL)
                            {
                                Globals.MESSAGE_BOX_CANCEL = false;
                                cancel = true;
                            }
                            else
                            {
                                // Refreshes the device list before the loop starts the next
                                // attempt.
                                ListUSBDevices();
                            }
                        }
                        else
                        {
                            // Two lines are written here; the trailing empty one separates this
                            // result from whatever is logged next.
                            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  UPDATING " + FileBeingUpdated + " COMPLETED")});
                            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                            
                            complete = true;
                        }
                    }
                }
                catch
                {
                    // Reached when starting or waiting on the loader throws, for example when the
                    // executable cannot be found; the handling mirrors the timing-failure branch
                    // but always logs the retry number and gives no timing reason.
                    ProgBarRed("timer2", "timer5", false);

                    FailCount++;
                    Globals.TIMEOUT = 241000;
                    UpdateTimeout = 241000;
                    if (FailCount > 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            timer2.Interval = 2000;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.timer1.Interval = 1000;
                        });
                    }

                    if (IsUserAdministrator() && (FailCount <= 3) && is64Bit)
                    {
                        try
                        {
                            this.Invoke((MethodInvoker)delegate
                                {
                                    EnableIOP(false);
                                });
                            this.Invoke((MethodInvoker)delegate
                                {
                                    EnableIOP(true);
                                });
                        }
                        catch
                        {
                            Reconnect_IOP_Form RC_IOP = new Reconnect_IOP_Form();
                            RC_IOP.ShowDialog();
                        }
                    }
                    else
                    {
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  ERROR!!!!..." + FileBeingUpdated + " update FAILED!") });

                        esc_recon();

                        textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  Retry Number " + FailCount.ToString()) });

                        Reconnect_IOP_Form RC_IOP = new Reconnect_IOP_Form();
                        RC_IOP.ShowDialog();
                    }

                    if (Globals.MESSAGE_BOX_CANCEL)
                    {
                        Globals.MESSAGE_BOX_CANCEL = false;
                        cancel = true;
                    }
                    else
                    {
                        ListUSBDevices();
                    }
                }
            }

            // After the loop, on success or cancel alike, both progress timers are stopped and
            // progressBar1 is set to 120 as the finished state.
            this.Invoke((MethodInvoker)delegate
            {
                timer2.Enabled = false;
            });
            this.Invoke((MethodInvoker)delegate
            {
                progressBar1.Value = 120;
            });
            this.Invoke((MethodInvoker)delegate
            {
                timer5.Enabled = false;
            });
            FailCount = 0;
            return cancel;
        }
        /// <summary>
        /// Starts timer1 and ignores p; Timer1Callback only forwards to this method.
        /// </summary>
        private void UpdateTimer1(int p)
        {
            timer1.Start();
        }

        private void Timer1Callback(int p)
        {
            UpdateTimer1(p);
        }

        /// <summary>
        /// Each tick moves progressBar1 on by one step, so how fast the bar fills depends on the
        /// timer's Interval, which IOP_FW_Update changes on failure.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                progressBar1.Increment(1); 
            });
        }
        private void timer2_Tick(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                progressBar1.Increment(1); 
            });
        }
        private void timer3_Tick(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                progressBar1.Increment(1); 
            });
        }

        private void timer4_Tick(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                progressBar1.Increment(1); 
            });
        }

        /// <summary>
        /// timer5 is the only timer that advances progressBar2, continuing from the 12 that
        /// IOP_FW_Update sets at each attempt.
        /// </summary>
        private void timer5_Tick(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                progressBar2.Increment(1); 
            });
        }
        /// <summary>
        /// Returns true when WMI lists a system driver of that name and, in that case, disables and
        /// relabels the install controls; otherwise it sets button2 back to its install label,
        /// which happens only when the query returns a driver that fails the name check.
        /// </summary>
        public bool GetDrivers()
        {
            // The WMI filter matches the driver name without regard to case, but the check on the
            // returned name below is an exact, case-sensitive string comparison.
            SelectQuery query = new SelectQuery("Win32_SystemDriver", "Name = 'STTUB30'");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            bool driver_present = false;

            try
            {
                foreach (ManagementObject mo in searcher.Get())
                {
                    {
                        if (mo["Name"].ToString() == "STTub30")
                        {
                            this.Invoke((MethodInvoker)delegate
                            {
                                button2.Enabled = false;
                            });
                            this.Invoke((MethodInvoker)delegate
                            {
                                toolStripButton1.Enabled = false;
                            });
                            this.Invoke((MethodInvoker)delegate
                            {
                                installDriverToolStripMenuItem.Enabled = false;
                            });
                            this.Invoke((MethodInvoker)delegate
                            {
                                this.button2.Text = "Driver Installed";
                            });
                            this.Invoke((MethodInvoker)delegate
                            {
                                this.toolStripButton1.Text = "Driver Installed";
                            });
                            this.Invoke((MethodInvoker)delegate
                            {
                               this.toolStripButton1.ToolTipText = "Driver Installed";
                            });
                            driver_present = true;
                            // Returns on the first match, so only one driver entry is ever acted
                            // on.
                            return driver_present;
                        }
                        else
                            if(driver_present == false)
                            {
                                this.Invoke((MethodInvoker)delegate
                                {
                                    this.button2.Text = "Install IOP Driver";
                                });
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  Exception: " + ex.Message) });
                return driver_present;
            }

            return driver_present;
        }
        /// <summary>
        /// Returns true only if the current Windows identity is in the built-in Administrators
        /// role; under UAC a non-elevated token gives false, and any exception is also treated as
        /// false.
        /// </summary>
        public bool IsUserAdministrator()
        {
            bool isAdmin;
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }
        /// <summary>
        /// Looks for a ready drive whose total size exactly equals one of the sizes in
        /// IOP_SIZES.IOPSIZE and, on a match, records it in the returned object and in the Globals
        /// drive fields. With query_type "Program" the user confirms each candidate and a No moves
        /// on to the next one; with "Mass_Store_Check" the first match is taken without asking. Any
        /// other query_type matches nothing.
        /// </summary>
        internal IOP_Mass_Store_Info Mass_Store_IOP_Detect(string input, string query_type)
        {
            IOP_Mass_Store_Info mass_store_info = new IOP_Mass_Store_Info(input, 0);
            // Globals are cleared first, so if no drive matches they stay at zero and empty, and
            // the returned object keeps input and 0.
            Globals.CONNECTED_MASS_STORE_CAPACITY = 0;
            Globals.CONNECTED_MASS_STORE_TOTALSIZE = 0;
            Globals.CONNECTED_MASS_STORE_DRIVELETTER = "";

            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                // Skipping drives that are not ready avoids reading TotalSize on an empty
                // removable or optical drive, where that read throws.
                if (d.IsReady == true)
                {
                    foreach (var a in IOP_SIZES.IOPSIZE)
                    {
                        if ((d.TotalSize == a))
                        {
                            // The message box is shown on the UI thread through Invoke and its
                            // result is returned to this thread; the same drive is asked about
                            // again for each matching size entry in the list.
                            if ((query_type == "Program") && ((DialogResult)this.Invoke(new Func<DialogResult>(() => MessageBox.Show("Is your IOP mounted as " + d + "?", "IOP Detected", MessageBoxButtons.YesNo))) == DialogResult.Yes))
                            {
                                input = d.Name;

                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                                // Free space is shown in decimal megabytes rounded to two places;
                                // for example 1234567890 bytes / 1000000 = 1234.57 MB.
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("  Chosen drive is " + input + ", available space: " + ((Math.Round(((Double)d.AvailableFreeSpace) / 1000000, 2)).ToString()) + " MB") });
                                
                                this.Invoke((MethodInvoker)delegate
                                {
                                    label9.Text = ((Math.Round(((Double)d.AvailableFreeSpace) / 1000000, 2)).ToString()) + " MB";
                                });
                                mass_store_info.driveletter = input;
                                mass_store_info.remainingdrivespace = d.AvailableFreeSpace;
                                
                                // Globals.CONNECTED_MASS_STORE_CAPACITY holds free bytes, not
                                // total size, which is stored separately in the next field.
                                Globals.CONNECTED_MASS_STORE_CAPACITY = d.AvailableFreeSpace;
                                Globals.CONNECTED_MASS_STORE_TOTALSIZE = d.TotalSize;
                                Globals.CONNECTED_MASS_STORE_DRIVELETTER = input;
        
                                return mass_store_info;
                            }
                            else if(query_type == "Mass_Store_Check")
                            {
                                input = d.Name;
                                mass_store_info.driveletter = input;
                                mass_store_info.remainingdrivespace = d.AvailableFreeSpace;

                                Globals.CONNECTED_MASS_STORE_CAPACITY = d.AvailableFreeSpace;
                                Globals.CONNECTED_MASS_STORE_TOTALSIZE = d.TotalSize;
                                Globals.CONNECTED_MASS_STORE_DRIVELETTER = input;

                                return mass_store_info;
                            }
                        }
                    }
                }  
            }
            return mass_store_info;
        }
        /// <summary>
        /// Locks the install and update controls before trying the driver install so they cannot be
        /// clicked again while it runs; Install_Driver unlocks them when it finishes.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                toolStrip1.Enabled = false;
            });
            this.Invoke((MethodInvoker)delegate
            {
                button4.Enabled = false;
            });
            this.Invoke((MethodInvoker)delegate
            {
                button2.Enabled = false;
            });
            this.Invoke((MethodInvoker)delegate
            {
                installDriverToolStripMenuItem.Enabled = false;
            });
            this.Invoke((MethodInvoker)delegate
            {
                button1.Enabled = false;
            });
            this.Invoke((MethodInvoker)delegate
            {
                checkBox1.Enabled = false;
            });
            // On the refusal path only toolStrip1 and button1 are re-enabled, so button4, button2,
            // the menu item and checkBox1 stay disabled.
            if ((IsUserAdministrator() || Environment.Is64BitOperatingSystem))
            {
                Install_Driver();
            }
            else
            {
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Driver not installed, Local Admin Rights required"});

                this.Invoke((MethodInvoker)delegate
                {
                    toolStrip1.Enabled = true;
                });
                this.Invoke((MethodInvoker)delegate
                {
                    button1.Enabled = true;
                });
            }
        }
        /// <summary>
        /// Reads the bootloader revision from the hardware ID of each PnP device whose name
        /// contains the literal text and sets Globals.UPDATABLE_BOOTLOADER from it, logging the
        /// value when report is true. For example, a first hardware ID of "A&amp;B&amp;REV_0152"
        /// splits into a third part "REV_0152", the prefix characters are trimmed to "0152", and
        /// 152 meets the threshold, so the flag becomes true.
        /// </summary>
        private void Bootloader_Version(bool report)
        {
            SelectQuery query = new SelectQuery("Win32_PnPEntity");

            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

                try
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        if ((Convert.ToString(device["Name"]).Contains("SINAMICS")))
                        {
                            String[] IDs = ((String[])(device["HardwareID"]));
                            String[] split = IDs[0].Split('&');
                            String revision = split[2].Replace(":", "");

                            char[] revisionPrefix = { 'R', 'E', 'V', '_' };

                            // TrimStart removes any leading run of the characters R, E, V and
                            // underscore, not only the exact prefix; int.Parse throws if anything
                            // else is left, which leads to the fallback below.
                            int revisionNumber = int.Parse(revision.TrimStart(revisionPrefix));

                            if (revisionNumber >= 152)
                            {
                                Globals.UPDATABLE_BOOTLOADER = true;
                            }
                            else
                            {
                                Globals.UPDATABLE_BOOTLOADER = false;
                            }
                            if (report)
                            {
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Bootloader Version = " + revision });
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { " ___________________________________________________ " });
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        if ((Convert.ToString(device["Name"]).Contains("SINAMICS")))
                        {
                            String[] split = (device["DeviceID"].ToString().Split('\\'));
                            // A third part longer than three characters is reported as unavailable
                            // instead of being shown as a version.
                            if (split[2].Length > 3)
                            {
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Bootloader Version Not Available" });
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { " ___________________________________________________ " });
                            }
                            else
                            {
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { ("") });
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  Bootloader Version = " + split[2]});
                                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { " ___________________________________________________ " });
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when a USB hub with the exact caption checked below reports
        /// ConfigManagerErrorCode "0". A non-zero code makes the method try to recover: a device
        /// cycle through EnableIOP for an administrator, or the reconnect dialog for anyone else.
        /// </summary>
        private bool Dev_Man_Err()
        {
            bool no_error = false;
            string tablename = "Win32_USBHub";
            String query = string.Format("select * from {0}", tablename);
            // caption is declared outside the loops, so it carries the last Caption read into the
            // checks on later properties.
            String caption = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                using (ManagementObjectCollection collection = searcher.Get())
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = collection.GetEnumerator())

                while (enumerator.MoveNext())
                {
                    ManagementBaseObject queryObj = enumerator.Current;
                    foreach (PropertyData prop in queryObj.Properties)
                    {
                        if(prop.Name == "Caption")
                        {
                            caption = prop.Value.ToString();
                        }
                        if ((caption == "SINAMICS IOP Device in Firmware Update Mode") && (prop.Name == "ConfigManagerErrorCode"))
                        {
                            if (prop.Value.ToString() != "0")
                            {
                                    textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  but has not been detected properly by Windows " });
                                    // The administrator path cycles the device and keeps
                                    // enumerating without a cancel check, while the other path
                                    // shows the reconnect dialog and can return early when the
                                    // user cancels.
                                    if (IsUserAdministrator())
                                    { 
                                       try
                                       {
                                            this.Invoke((MethodInvoker)delegate
                                    {
                                         EnableIOP(false);
                                     });                    
                                            this.Invoke((MethodInvoker)delegate
                                    {
                                         EnableIOP(true);
                                     });
                                  }
                                        catch
                                       {
                                            Reconnect_IOP_Form RC_IOP = new Reconnect_IOP_Form();
                                     RC_IOP.ShowDialog();
                                   }
                                }
                                else
                                {
                                    Reconnect_IOP_Form RC_IOP = new Reconnect_IOP_Form();
                                    RC_IOP.ShowDialog();
                                    esc_recon();
                                    // On cancel the flag is cleared and false is returned at once;
                                    // otherwise the device list is refreshed and the enumeration
                                    // goes on.
                                    if (Globals.MESSAGE_BOX_CANCEL)
                                    {
                                        Globals.MESSAGE_BOX_CANCEL = false;
                                        return no_error;
                                    }
                                    else
                                    {
                                        ListUSBDevices();
                                    }
                                }
                            }
                            else
                            {
                                no_error = true;
                            }
                        }
                    }
                }
            }
            return no_error;
        }
        /// <summary>
        /// Finds every PnP device whose name exactly equals the given string and enables or
        /// disables it through DeviceHelper.SetDeviceEnabled, using its PNPDeviceID and class GUID.
        /// Callers run it with false and then true to make Windows re-enumerate the device, and
        /// they catch exceptions from it.
        /// </summary>
        public static void EnableIOP(bool enable)
        {
            string query = "Select * From Win32_PnPEntity";
            ManagementObjectCollection collection;
            using (var searcher = new ManagementObjectSearcher(query))
                collection = searcher.Get();

            foreach (var device in collection)
            {
                if ((String)device.GetPropertyValue("Name") == "SINAMICS IOP Device in Firmware Update Mode")
                {
                    string instanceID = (String)device.GetPropertyValue("PNPDeviceID");
                    string classGUID = (String)device.GetPropertyValue("ClassGuid");
                    // new Guid throws if ClassGuid is missing or not in GUID format, and that
                    // exception goes back to the caller.
                    Guid guidObject = new Guid(classGUID);
                    DeviceHelper.SetDeviceEnabled(guidObject, instanceID, enable);
                }
            }
        }
        /// <summary>
        /// Installs the driver package in a way that depends on OS bitness, logs the result, and
        /// then unlocks the controls that button2_Click disabled. A 32-bit OS calls
        /// DriverPackageInstall directly; a 64-bit OS launches a separate installer elevated and
        /// waits for it.
        /// </summary>
        private void Install_Driver()
        {
            textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  INSTALLING IOP DRIVER, Please Wait..." });
            int installResult = 1;

            bool reboot;

            InstallingDriverForm installingForm = new InstallingDriverForm();
            installingForm.Text = "Installing Driver...";
            installingForm.Show();
            installingForm.UseWaitCursor = true;
            // Lets the progress form paint before the blocking install call below takes over this
            // thread.
            Application.DoEvents();

            if (!Environment.Is64BitOperatingSystem)
            {
                // The INF path is built from the application's base directory, so the DFU_Driver
                // folder must sit beside the executable.
                installResult = DriverPackageInstall(AppDomain.CurrentDomain.BaseDirectory + @"DFU_Driver\IOPDFU.inf", 17, IntPtr.Zero, out reboot);
            }
            else
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = true;
                // The runas verb asks Windows to start the installer elevated, which can show a
                // UAC prompt; declining it makes Process.Start throw, and that is logged as
                // failure.
                startInfo.Verb = "runas";
                startInfo.FileName = "dpinstiop.exe";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.Arguments = "";
                startInfo.RedirectStandardOutput = false;

                try
                {
                    installResult=0;
                    using (Process myProcess = Process.Start(startInfo))
                    {
                        myProcess.WaitForExit();
                        int exitcode = myProcess.ExitCode;
                        // Only exit code 1 counts as failure; every other exit code, including
                        // other non-zero values, is taken as success.
                        if (exitcode == 1)
                        {
                            installResult=1;
                        }
                    }
                }
                catch
                {
                    installResult=1;
                }
            }

            if (installResult != 0)
            {
                System.Windows.Forms.MessageBox.Show("Driver installation failed.", "IOP Driver", MessageBoxButtons.OK, MessageBoxIcon.Error);
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  INSTALLING IOP DRIVER FAILED" });
            }
            else
            {
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "" });
                textBox2.Invoke(new UpdateTextCallback(UpdateTextBox), new object[] { "  INSTALLING IOP DRIVER COMPLETED" });
            }

            installingForm.Close();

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
                button4.Enabled = true;
            });
                // Unchecking checkBox1 raises checkBox1_CheckedChanged if it was checked, and that
                // handler's unchecked branch calls GetDrivers to set the install buttons from the
                // driver's new state.
                this.Invoke((MethodInvoker)delegate
                {
                    checkBox1.Checked = false;
                });
                this.Invoke((MethodInvoker)delegate
                {
                    checkBox1.Enabled = true;
                });
        }
        /// <summary>
        /// Checking the box unlocks the install controls and relabels them for reinstalling;
        /// unchecking hands control back to GetDrivers, which locks them again only if the driver
        /// is found.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox1.Checked == true)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    button2.Enabled = true;
                });
                this.Invoke((MethodInvoker)delegate
                {
                    toolStripButton1.Enabled = true;
                });
                this.Invoke((MethodInvoker)delegate
                {
                    installDriverToolStripMenuItem.Enabled = true;
                });
                this.Invoke((MethodInvoker)delegate
                {
                    button2.Text = "Re-Install IOP Driver";
                });
                this.Invoke((MethodInvoker)delegate
                {
                    toolStripButton1.Text = "Re-Install IOP Driver";
                });
                this.Invoke((MethodInvoker)delegate
                {
                    toolStripButton1.ToolTipText = "Re-Install IOP Driver";
                });
                this.Invoke((MethodInvoker)delegate
                {
                    toolStripButton1.AutoSize = true;
                });
            }
            if (checkBox1.Checked == false)
            {
                GetDrivers();
            }
        }
        /// <summary>
        /// Both test handlers only recolour their button to gold and never reset it.
        /// </summary>
        private void Test_Button_Click(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                this.button3.BackColor = Color.Gold;
            }); 
        }
        private void Test_Button_Click2(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)delegate
            {
                this.button5.BackColor = Color.Gold;
            }); 
        }
    }
}

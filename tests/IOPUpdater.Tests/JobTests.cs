/*
 * Drives whole jobs of the updater end to end through its main window, one test per job. Each test
 * builds an App with a WMI device listing (driver, firmware-update mode, mass storage or none) and
 * places payload files before calling Start. It then clicks a menu or toolbar item by control name
 * and waits for a log line, answering each dialog that appears with the button text the lambda
 * returns. The existing comments relate payload size to load time at 65536 bytes per second.
 * Afterwards the tests check the images left in app.Device, the text of the STDFU DLLs, or the
 * drive's copied files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace IOPUpdater.Tests
{
    // One short test a job, through the main window as the program builds it
    public class JobTests
    {
        /// <summary>
        /// Gives the path under app.Device where a load is expected to leave the named image, so a
        /// test can check that the job sent that file and not another.
        /// </summary>
        private static string Image(App app, string name)
        {
            return Path.Combine(app.Device, name);
        }

        [Fact]
        public void Start_OpensTheWindowAndChecksTheDriver()
        {
            // A listing that holds only the driver entry is enough for the window to report the
            // driver as installed.
            using (App app = new App(App.DRIVER).Start())
            {
                Assert.True(app.On(() => app.Form.Visible));
                Assert.Equal("Driver Installed", app.On(() => app.Get<Button>("button2").Text));
                // The startup check also writes a new-driver notice to the log when only the
                // driver is listed.
                Assert.Contains("New Driver Available", app.Log);
            }
        }

        [Fact]
        public void InstallDriver_AtStartAndAgain_ReportsCompletedThenFailedWithoutTheInf()
        {
            // With an empty WMI listing no driver is seen, so the INF has to be in place before
            // Start, which installs it as the window opens.
            using (App app = new App(""))
            {
                string inf = app.Payload("DFU_Driver/IOPDFU.inf", 10);
                app.Start();   // no driver: installed when the window is shown
                Assert.Contains("  INSTALLING IOP DRIVER COMPLETED", app.Log);

                // Removing the INF makes the second install, from the toolbar, fail; its dialog is
                // answered OK.
                File.Delete(inf);
                app.Click("toolStripButton1");
                app.WaitFor("  INSTALLING IOP DRIVER FAILED", d => "OK");
            }
        }

        [Fact]
        public void Dpinstiop_ExitsZeroWithTheInfBesideItAndOneWithout_FromAnyFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own empty
            // working folder in which no INF can lie.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dpinst-" + Guid.NewGuid().ToString("N"))).FullName;
            string driver = Path.Combine(App.Bin, "DFU_Driver");
            try
            {
                // Exit code 1 with nothing in DFU_Driver, then 0 once the INF is written. The
                // working folder is the same both times, so only the INF beside the exe can change
                // the result.
                Assert.Equal(1, Dpinstiop(folder));
                App.Write(Path.Combine(driver, "IOPDFU.inf"), 10);
                Assert.Equal(0, Dpinstiop(folder));   // started from another folder, the INF beside the exe
            }
            finally
            {
                // The DFU_Driver folder is removed from App.Bin as well, so an INF written here is
                // not left behind for a later test.
                Directory.Delete(folder, true);
                if (Directory.Exists(driver))
                    Directory.Delete(driver, true);
            }
        }

        private static int Dpinstiop(string folder)
        {
            // Runs dpinstiop.exe under mono, with the quoted path so that spaces in App.Bin
            // survive, and with the given folder as the working directory.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(App.Bin, "dpinstiop.exe") + "\"") { WorkingDirectory = folder, UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                // ExitCode can only be read once the process has exited, hence the wait first.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void SystemInformation_ReportsFirmwareUpdateModeAndBootloader()
        {
            // The DFU entry is what puts the panel in firmware update mode; its REV_0152 is the
            // bootloader revision the log reports.
            using (App app = new App(App.DRIVER + "\n" + App.DFU).Start())
            {
                app.Click("button4");
                string log = app.WaitFor("  Bootloader Version = REV_0152");
                Assert.Contains("  SINAMICS IOP is connected in Firmware Update Mode", log);

                // a device that WMI lists without a name, beside the panel
                app.Wmi(App.DRIVER + "\nWin32_PnPEntity|HardwareID=ACPI\\PNP0C0A,*PNP0C0A|DeviceID=ACPI\\PNP0C0A\\1\n" + App.DFU);
                // textBox2 is emptied before the second listing, so the line asserted next has to
                // be written again by ListUSBDevices despite the unnamed entry placed between the
                // driver and the panel.
                app.On(() => app.Get<TextBox>("textBox2").Text = "");
                app.Call("ListUSBDevices");
                Assert.Contains("  Bootloader Version = REV_0152", app.Log);
            }
        }

        [Fact]
        public void ProgramFirmware_LoadsTheWesternImage_CancelAfterTooSoon()
        {
            using (App app = new App(App.DRIVER))
            {
                app.Payload("IOP_Firmware.bin", 65536);   // 1 s: sooner than a firmware load can be
                app.Start();
                app.Click("programFirmwareToolStripMenuItem");
                // Answering Cancel ends the job after the too-short load has failed, so both the
                // failure line and the cancel line appear.
                string log = app.WaitFor("  Firmware Update Cancelled", d => "Cancel");
                Assert.Contains("  ERROR!!!!...FIRMWARE update FAILED!", log);
                Assert.True(File.Exists(Image(app, "IOP_Firmware.bin")));
                // The firmware job leaves STDFUFiles.dll with the same text as STDFUFilesFW.dll,
                // both read from the current directory.
                Assert.Equal(File.ReadAllText("STDFUFilesFW.dll"), File.ReadAllText("STDFUFiles.dll"));
            }
        }

        [Fact]
        public void Format_LoadsTheFormatImage_OrIsCancelled()
        {
            using (App app = new App(App.DRIVER))
            {
                // 5 × 65536 = 327680 bytes.
                app.Payload("IOP_Format.bin", 5 * 65536);   // 5 s, past the format's 4 s minimum
                app.Start();
                app.Click("formatToolStripMenuItem");
                app.WaitFor("  UPDATING FORMAT COMPLETED", d => "OK");
                Assert.True(File.Exists(Image(app, "IOP_Format.bin")));

                // The second click must come after the first job ends, so the test waits for the
                // window to be idle.
                app.WaitIdle();
                app.Click("formatToolStripMenuItem");
                // This time the dialog is answered Cancel, so the format stops with its cancel
                // line.
                app.WaitFor("  Format Cancelled", d => "Cancel");
            }
        }

        [Fact]
        public void AllActionsWestern_FormatsThenLoadsFirmware()
        {
            using (App app = new App(App.DRIVER))
            {
                // Same sizes as the single jobs: the format completes and is answered OK, then the
                // one-second firmware load fails and is cancelled.
                app.Payload("IOP_Format.bin", 5 * 65536);
                app.Payload("IOP_Firmware.bin", 65536);
                app.Start();
                app.Click("AllActionsWesternButton");
                app.WaitFor("  UPDATING FORMAT COMPLETED", d => "OK");
                app.WaitFor("  Firmware Update Cancelled", d => "Cancel");
                Assert.True(File.Exists(Image(app, "IOP_Firmware.bin")));
                // Waiting for idle lets the job finish before the App is disposed.
                app.WaitIdle();
            }
        }

        [Fact]
        public void UpdateBootloader_Western_AsksTwiceThenLoadsLdBoot()
        {
            // A bootloader update needs the panel in firmware update mode (REV_0152), so the DFU
            // entry is listed.
            using (App app = new App(App.DRIVER + "\n" + App.DFU))
            {
                app.Payload("ld_boot.bin", 65536);   // sooner than the 20 s minimum
                app.Start();
                app.Click("changeToNonChineseToolStripMenuItem");
                int reconnects = 0;
                string titles = "";
                app.WaitFor("  Bootloader Update Cancelled", d =>
                {
                    titles += d.Text + ";";
                    // Every question that is not a reconnect prompt is answered Yes; the first
                    // reconnect prompt gets OK and any later one Cancel. The too-short load
                    // therefore ends in "Bootloader Update Cancelled".
                    return d is Reconnect_IOP_Form ? (reconnects++ == 0 ? "OK" : "Cancel") : "Yes";
                });
                // The two Yes answers belong to the two "Reprogram Bootloader" questions, asked
                // before any reconnect prompt.
                Assert.StartsWith("Reprogram Bootloader;Reprogram Bootloader;", titles);
                Assert.True(File.Exists(Image(app, "ld_boot.bin")));
                // The western menu item must load ld_boot.bin, never the Chinese bootloader.
                Assert.False(File.Exists(Image(app, "ld_boot_chn.bin")));
            }
        }

        [Fact]
        public void ChineseAllActions_FormatsThenFontsThenFirmware()
        {
            using (App app = new App(App.DRIVER + "\n" + App.DFU))
            {
                // The images add up to 5 + 5 + 2 + 2 + 1 = 15 × 65536 bytes, roughly 15 s at the
                // stated rate; that is why the first wait is given 90 and not the default.
                app.Payload("IOP_Format.bin", 5 * 65536);
                app.Payload("SimSun17.bin", 5 * 65536);
                app.Payload("SimSun20.bin", 2 * 65536);
                app.Payload("SimSun20B.bin", 2 * 65536);
                app.Payload("IOP_Firmware_chn.bin", 65536);
                app.Start();
                app.Click("AllActionsCNButton");
                // The completion dialogs along the way are answered OK until the firmware step
                // starts; the short firmware load is then cancelled.
                app.WaitFor("  UPDATING THE IOP Firmware!", d => "OK", 90);
                app.WaitFor("  Firmware Update Cancelled", d => "Cancel");
                // Each image passed to Assert.True is also the failure message, so a failing run
                // names the file that was not loaded.
                foreach (string image in new[] { "IOP_Format.bin", "SimSun17.bin", "SimSun20.bin", "SimSun20B.bin", "IOP_Firmware_chn.bin" })
                    Assert.True(File.Exists(Image(app, image)), image);
                app.WaitIdle();
            }
        }

        [Fact]
        public void ChineseSingleSteps_LoadTheirFontOrFirmware()
        {
            using (App app = new App(App.DRIVER + "\n" + App.DFU))
            {
                app.Payload("SimSun17.bin", 5 * 65536);
                app.Payload("IOP_Firmware_chn.bin", 65536);
                app.Start();
                app.Click("programSimsun17ToolStripMenuItem");
                app.WaitFor("  UPDATING SimSun17 COMPLETED");
                // A font load leaves STDFUFiles.dll matching SimSun17.dll; the Chinese firmware
                // later switches it to the firmware variant.
                Assert.Equal(File.ReadAllText("SimSun17.dll"), File.ReadAllText("STDFUFiles.dll"));
                Assert.True(File.Exists(Image(app, "SimSun17.bin")));

                app.WaitIdle();
                app.Click("programChineseFirmwareToolStripMenuItem");
                app.WaitFor("  Firmware Update Cancelled", d => "Cancel");
                Assert.Equal(File.ReadAllText("STDFUFilesFW.dll"), File.ReadAllText("STDFUFiles.dll"));
            }
        }

        [Fact]
        public void AddWizards_ShowsSizesAndInstalledWizards_ThenContinuesToLanguages()
        {
            // The MASS_STORAGE entry makes the panel show as a drive, which the wizard job needs
            // to read what is installed.
            using (App app = new App(App.DRIVER + "\n" + App.MASS_STORAGE))
            {
                // 20000 bytes is shown as 0.02 MB beside the Boost box (20000 / 1,000,000).
                app.Payload("efs/wizards/" + WIZARDS.BOOST + "/mgm.bin", 20000);
                string drive = app.MountDrive(IOP_SIZES.IOPSIZE[0]);
                // PID already sits on the mounted drive, so its box shows a bare name and is
                // disabled rather than offered.
                App.Write(Path.Combine(drive, "efs", "wizards", WIZARDS.PID, "mgm.bin"), 10);
                app.Start();
                app.Click("toolStripButton4");
                app.Until(() => app.Get<Panel>("WizardPanel").Visible, d => "OK");
                Assert.Equal("Boost (0.02 MB)", app.On(() => app.Get<CheckBox>("BoostBox").Text));
                // Open Loop has neither a payload nor an installed copy, so it is marked Not
                // Available.
                Assert.Equal("Open Loop - Not Available", app.On(() => app.Get<CheckBox>("OpenLoopBox").Text));
                Assert.Equal("PID", app.On(() => app.Get<CheckBox>("PIDBox").Text));
                Assert.False(app.On(() => app.Get<CheckBox>("PIDBox").Enabled));

                // Posts the label's click handler directly; the description dialog it opens must
                // be found and closed before the test goes on.
                app.Post("Boostlabel_Click", null, EventArgs.Empty);
                Form description = app.WaitDialog();
                Assert.Contains("Boost Wizard", App.Texts(description));
                App.Press(description, "OK");

                app.Click("WizContinueButton");
                // Continuing leads on to the language panel, and reconnect prompts are answered OK
                // on the way. The Cancel button's Tag records that the panel was reached from the
                // wizard selection.
                app.Until(() => app.Get<Panel>("LanguagePanel").Visible && app.Get<Button>("button7").Enabled, d => d is Reconnect_Mass_Store_IOP_Form ? "OK" : "Yes");
                Assert.True(app.On(() => ((TagClass)app.Get<Button>("Cancel_Lang_Button").Tag).FromWizSelection));
            }
        }

        [Fact]
        public void LoadLanguages_CopiesTheChosenLanguagesToThePanel()
        {
            // App.Host is passed as a second argument here; the payload paths below are laid out
            // like the panel's drive (ifs, efs, cps).
            using (App app = new App(App.DRIVER + "\n" + App.MASS_STORAGE, App.Host))
            {
                app.Payload("ifs/sd/en/sinamics/units.bin", 100000);
                app.Payload("efs/sd/de/sinamics/texts.bin", 50000);
                app.Payload("efs/sd/fr/sinamics/texts.bin", 50000);
                app.Payload("cps/panel.bin", 1000);
                string drive = app.MountDrive(IOP_SIZES.IOPSIZE[0]);
                app.Start();
                app.Click("loadLanguagesToolStripMenuItem");
                app.Until(() => app.Get<Panel>("LanguagePanel").Visible && app.Get<Button>("button7").Enabled, d => d is Reconnect_Mass_Store_IOP_Form ? "OK" : "Yes");
                // 50000 bytes of German texts show as 0.05 MB; Czech has no payload at all.
                Assert.Equal("German (0.05 MB)", app.On(() => app.Get<CheckBox>("German_Box").Text));
                Assert.Equal("Czech - Not Available", app.On(() => app.Get<CheckBox>("Czech_Box").Text));

                // Only German is ticked. English sinamics and cps are still expected on the drive
                // below, while French must not be copied.
                app.On(() => app.Get<CheckBox>("German_Box").Checked = true);
                app.Click("button7");
                app.WaitFor("  Total Copy time");
                // The "IOP Update Completed" dialog comes after the total copy time is logged and
                // has to be closed with OK.
                Form done = app.WaitDialog();
                Assert.Equal("IOP Update Completed", app.On(() => done.Text));
                App.Press(done, "OK");
                // On failure the message carries the log and a listing of every entry on the
                // drive, to show what was copied.
                Assert.True(File.Exists(Path.Combine(drive, "ifs/sd/en/sinamics/units.bin")), app.Log + string.Join("\n", Directory.GetFileSystemEntries(drive, "*", SearchOption.AllDirectories)));
                Assert.True(File.Exists(Path.Combine(drive, "efs/sd/de/sinamics/texts.bin")));
                Assert.True(File.Exists(Path.Combine(drive, "cps/panel.bin")));
                Assert.False(Directory.Exists(Path.Combine(drive, "efs/sd/fr")));
                app.WaitIdle();
            }
        }

        [Fact]
        public void ToolbarStyle_IconOnlyAndTextOnly()
        {
            using (App app = new App(App.DRIVER).Start())
            {
                string[] buttons = { "toolStripButton1", "AllActionsWesternButton", "toolStripButton3", "toolStripButton4", "AllActionsCNButton" };
                // The availability of each toolbar button is recorded before the style change, so
                // it can be compared after it.
                bool[] available = app.On(() => Array.ConvertAll(buttons, b => app.Get<ToolStripButton>(b).Available));
                app.Click("iconOnlyToolStripMenuItem");
                // the actions the toolbar offered stay on it, with a (blank) image
                app.Until(() => Array.TrueForAll(buttons, b => app.Get<ToolStripButton>(b).DisplayStyle == ToolStripItemDisplayStyle.Image && app.Get<ToolStripButton>(b).Image != null));
                Assert.Equal(available, app.On(() => Array.ConvertAll(buttons, b => app.Get<ToolStripButton>(b).Available)));
                app.Click("textOnlyToolStripMenuItem");
                // Text-only is checked through DisplayStyle alone; the image is not examined
                // again.
                app.Until(() => Array.TrueForAll(buttons, b => app.Get<ToolStripButton>(b).DisplayStyle == ToolStripItemDisplayStyle.Text));
            }
        }

        [Fact]
        public void About_ShowsNameAndVersion()
        {
            using (App app = new App(App.DRIVER).Start())
            {
                app.Click("aboutSiemensIOPUpdaterToolStripMenuItem");
                Form about = app.WaitDialog();
                Assert.Contains("IOP Updater", App.Texts(about));
                // The About dialog must show the running assembly's product version, not a fixed
                // string.
                Assert.Contains(Application.ProductVersion, App.Texts(about));
                App.Press(about, "OK");
            }
        }

        [Fact]
        public void ShowUpdates_OffersWhatTheFilesAndBootloaderAllow()
        {
            using (App app = new App(App.DRIVER + "\n" + App.DFU))
            {
                string firmware = app.Payload("IOP_Firmware.bin", 10);
                // With 10-byte images present, every load item whose file exists is offered. The
                // DFU entry's REV_0152 allows the bootloader item.
                string chinese = app.Payload("IOP_Firmware_chn.bin", 10);
                app.Payload("ld_boot.bin", 10);
                app.Start();
                Func<string, bool> offered = name => app.On(() => app.Get<ToolStripItem>(name).Available);
                Assert.True(offered("programFirmwareToolStripMenuItem"));
                Assert.True(offered("programChineseIOPToolStripMenuItem"));
                Assert.True(offered("AllActionsCNButton"));
                Assert.True(offered("changeToNonChineseToolStripMenuItem"));
                // Only ld_boot.bin is present, so the change to Chinese is not offered while the
                // change to non-Chinese is.
                Assert.False(offered("changeToChineseToolStripMenuItem"));

                File.Delete(firmware);
                File.Delete(chinese);
                // ShowUpdates is called again after the files are deleted, so the offer is rebuilt
                // from what now exists. The bootloader item stays because ld_boot.bin is still
                // there.
                app.Call("ShowUpdates", null, EventArgs.Empty);
                Assert.False(offered("programFirmwareToolStripMenuItem"));
                Assert.False(offered("AllActionsWesternButton"));
                Assert.False(offered("programChineseIOPToolStripMenuItem"));
                Assert.True(offered("updateBootloaderToolStripMenuItem"));
            }
        }
    }
}

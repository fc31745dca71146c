/*
 * Tests the rules the jobs depend on, mostly by calling the main window's own methods through
 * app.Work or app.Call rather than through full clicks. The rules covered are the
 * system-information report in mass storage mode, the bootloader revision limit, the firmware
 * retry loop, and the filtered copy of languages, pool and wizards. They also cover the free-space
 * arithmetic, the reading of what is installed, and the select, default and cancel buttons of the
 * two panels. Several tests set Globals fields, such as CONNECTED_MASS_STORE_DRIVELETTER, directly
 * instead of mounting a drive. The filtering rules rest on the box states set beforehand.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace IOPUpdater.Tests
{
    // The rules and branches the jobs rest on
    public class RuleTests
    {
        [Fact]
        public void SystemInformation_MassStorage_PrintsVersionTableAndParameterSets_OrNotConnected()
        {
            using (App app = new App(App.DRIVER + "\n" + App.MASS_STORAGE))
            {
                // IOPSIZE[0] is used as the mounted drive's size, so the panel is taken to be an
                // IOP in mass storage mode.
                string drive = app.MountDrive(IOP_SIZES.IOPSIZE[0]);
                App.Write(Path.Combine(drive, "ifs/sd/en/gp/units.bin"), 10);
                Directory.CreateDirectory(Path.Combine(drive, "ifs/sd/en/sinamics"));
                Directory.CreateDirectory(Path.Combine(drive, "efs/sd/de"));
                // Each element of version.xml becomes one row of the printed table, its name and
                // value padded into fixed-width columns.
                File.WriteAllText(Path.Combine(drive, "efs/version.xml"), "<versions><Firmware_Version>V4.7.9</Firmware_Version><German>V1.2</German></versions>");
                app.Start();
                app.Click("toolStripButton3");
                // The gp folder under ifs/sd/en yields the V3.X line and the sinamics folder
                // yields the V4.X line; both must be printed.
                string log = app.WaitFor("  V4.X Parameter Set");
                Assert.Contains("  SINAMICS IOP is in Mass Storage Mode (as drive " + drive + ")", log);
                Assert.Contains("| Firmware Version              | V4.7.9        |", log);
                Assert.Contains("| German                        | V1.2          |", log);
                Assert.Contains("  V3.X Parameter Set", log);

                // Listing only the driver makes the next report say the panel is not connected.
                app.Wmi(App.DRIVER);   // unplugged
                app.Click("getSystemInformationToolStripMenuItem");
                app.WaitFor("  SINAMICS IOP is not connected");

                // the version folder gone while it is read
                app.Work("getversioninfo", new DirectoryInfo(Path.Combine(drive, "gone")), false, 0);
                Assert.Contains("  Firmware Version not available. Please update your IOP", app.Log);
            }
        }

        [Fact]
        public void Bootloader_FromRevision152Updatable_OlderRefused_MassStorageHasNoVersion()
        {
            using (App app = new App(App.DRIVER + "\n" + App.DFU))
            {
                app.Payload("ld_boot_chn.bin", 10);
                app.Start();
                // REV_0152 is the lowest revision that may be updated, so the flag is set at
                // startup.
                Assert.True(Globals.UPDATABLE_BOOTLOADER);
                Assert.True(app.On(() => app.Get<ToolStripItem>("changeToChineseToolStripMenuItem").Available));

                // REV_0151 is refused with a message, the flag is cleared, and ShowUpdates then
                // stops offering the bootloader update.
                app.Wmi(App.DRIVER + "\n" + App.DFU.Replace("REV_0152", "REV_0151"));   // an older panel plugged in
                app.Click("changeToChineseToolStripMenuItem");
                app.WaitFor("  Bootloader versions prior to REV_0152 cannot be updated", d => "Yes");
                Assert.False(Globals.UPDATABLE_BOOTLOADER);
                app.Call("ShowUpdates", null, EventArgs.Empty);
                Assert.False(app.On(() => app.Get<ToolStripItem>("updateBootloaderToolStripMenuItem").Available));

                app.Wmi(App.MASS_STORAGE);
                // With the panel in mass storage mode no bootloader revision can be read, and this
                // is logged instead.
                app.Call("Bootloader_Version", false);
                Assert.Contains("  Bootloader Version Not Available", app.Log);
            }
        }

        [Fact]
        public void Bootloader_DeclinedAtTheFirstQuestion_IsCancelled()
        {
            using (App app = new App(App.DRIVER + "\n" + App.DFU).Start())
            {
                app.Click("changeToChineseToolStripMenuItem");
                // A No at the first question ends the update before anything is loaded.
                app.WaitFor("  Bootloader Update Cancelled", d => "No");
            }
        }

        [Fact]
        public void FirmwareLoad_TooSoon_FailsAndRetriesUntilThePanelAnswers()
        {
            using (App app = new App(App.DRIVER).Start())
            {
                app.Payload("IOP_Firmware.bin", 2 * 65536);
                File.Copy("STDFUFilesFW.dll", "STDFUFiles.dll", true);
                // Without the device folder the load ends at once as too soon. The first dialog
                // recreates the folder and answers OK, and the retry then completes.
                Directory.Delete(app.Device);   // no panel yet: the loader gives up at once
                Task<object> load = Task.Run(() => app.Work("IOP_FW_Update", "IOP_Firmware.bin", 20000, 1, "FIRMWARE", 90));
                app.Until(() => load.IsCompleted, d =>
                {
                    Directory.CreateDirectory(app.Device);   // reconnected
                    return "OK";
                });
                // The result is still false although the retry logs completion, so the first
                // failure decides what is returned.
                Assert.False((bool)load.Result);
                string log = app.Log;
                Assert.Contains("  Process terminated too soon", log);
                Assert.Contains("  Retry Number", log);
                Assert.Contains("  UPDATING FIRMWARE COMPLETED", log);
                Assert.Equal(241000, Globals.TIMEOUT);
                // The retried load writes the full 131072 bytes into the device folder.
                Assert.Equal(2 * 65536, new FileInfo(Path.Combine(app.Device, "IOP_Firmware.bin")).Length);
            }
        }

        [Fact]
        public void WalkDirectoryTree_CopiesTheChosenLanguagesPoolAndWizardsOnly()
        {
            using (App app = new App(App.DRIVER, App.Host).Start())
            {
                foreach (string file in new[] { "ifs/sd/en/sinamics/a.bin", "ifs/sd/en/gp/units.bin", "efs/sd/de/sinamics/b.bin", "efs/sd/fr/sinamics/c.bin",
                    "efs/wizards/" + WIZARDS.BASIC_COMMISSIONING + "/mgm.bin", "efs/wizards/" + WIZARDS.S110_EXTENDED_SAFETY + "/mgm.bin",
                    "efs/wizards/" + WIZARDS.BOOST + "/mgm.bin", "efs/version.xml", "cps/c.bin" })
                    app.Payload(file, 100);
                // German and Extended Safety are ticked before the copy; every other language and
                // wizard keeps its default state.
                app.On(() => app.Get<CheckBox>("German_Box").Checked = true);
                app.On(() => app.Get<CheckBox>("ExtendedSafetyBox").Checked = true);
                string drive = app.MountDrive(IOP_SIZES.IOPSIZE[0]);

                // The value returned is the count of copies that failed; 0 means every selected
                // file was copied.
                object failed = app.Work("WalkDirectoryTree", new DirectoryInfo(App.Host), 1.0, 0, new IOP_Mass_Store_Info(drive, 0));
                Assert.Equal(0, failed);
                Func<string, bool> copied = file => File.Exists(Path.Combine(drive, file));
                Assert.True(copied("ifs/sd/en/sinamics/a.bin"));
                Assert.True(copied("efs/sd/de/sinamics/b.bin"));
                Assert.True(copied("efs/wizards/" + WIZARDS.BASIC_COMMISSIONING + "/mgm.bin"));
                Assert.True(copied("efs/wizards/" + WIZARDS.S110_EXTENDED_SAFETY + "/mgm.bin"));
                Assert.True(copied("efs/version.xml"));
                Assert.True(copied("cps/c.bin"));
                Assert.False(copied("ifs/sd/en/gp/units.bin"));   // V3.X pool not chosen
                Assert.False(copied("efs/sd/fr/sinamics/c.bin"));
                // Boost is not ticked, so its mgm.bin is skipped although it exists on the host.
                Assert.False(copied("efs/wizards/" + WIZARDS.BOOST + "/mgm.bin"));

                // a copy that fails while the panel stays connected is reported as failed
                App.Run("mount", "-o remount,ro " + drive);
                app.Payload("cps/d.bin", 100);
                Task<object> again = Task.Run(() => app.Work("WalkDirectoryTree", new DirectoryInfo(App.Host), 1.0, 0, new IOP_Mass_Store_Info(drive, 0)));
                // The wait is capped so that a hang fails with a message instead of blocking the
                // run.
                app.Until(() => again.IsCompleted, null, 30, "the failed copy is never reported");
                Assert.Equal(1, again.Result);
                // The failure line gives the file's path relative to the host root.
                Assert.Contains("cps/d.bin - File copy failed - try re-programming with fewer options selected", app.Log);
            }
        }

        [Fact]
        public void FreeSpace_LabelAndContinueButton_FollowTheChosenLanguages()
        {
            using (App app = new App(App.DRIVER).Start())
            {
                app.Payload("ifs/sd/en/sinamics/a.bin", 1000000);
                app.Payload("efs/sd/de/sinamics/b.bin", 500000);
                app.Payload("efs/sd/it/sinamics/c.bin", 200000);
                app.Payload("efs/sd/it/gp/d.bin", 300000);   // V3.X pool not chosen: not counted
                app.On(() => app.Get<CheckBox>("German_Box").Checked = true);
                // The free-space calculation reads the chosen languages from the host, and the
                // drive letter only has to point at an existing folder.
                Globals.CONNECTED_MASS_STORE_DRIVELETTER = Directory.CreateDirectory(Path.Combine(app.Temp, "drive")).FullName;

                // 10 MB: less the 0.959 margins and 1.5 MB of languages
                app.Work("UpdateLabel9", 10000000L);
                // 10,000,000 × 0.959 × 0.959 ≈ 9,196,810 bytes (9.197 MB). Taking 1.5 MB of
                // English and German leaves 7.697, shown as 7.7. Building the expected text from
                // the double keeps the decimal separator of the current culture.
                Assert.Equal(7.7 + " MB", app.On(() => app.Get<Label>("label9").Text));
                Assert.Equal("German (0.5 MB)", app.On(() => app.Get<CheckBox>("German_Box").Text));
                // Italian is not ticked, yet its box still shows its size, 200000 bytes = 0.2 MB,
                // counting the sinamics file only.
                Assert.Equal("Italian (0.2 MB)", app.On(() => app.Get<CheckBox>("Italian_Box").Text));
                Assert.Equal("French - Not Available", app.On(() => app.Get<CheckBox>("French_Box").Text));
                Assert.True(app.On(() => app.Get<Button>("button7").Enabled));

                app.Work("UpdateLabel9", 1400000L);
                // 1,400,000 × 0.959 × 0.959 ≈ 1.288 MB, and 1.288 − 1.5 = −0.21. A negative result
                // disables the Continue button.
                Assert.Equal(-0.21 + " MB", app.On(() => app.Get<Label>("label9").Text));
                Assert.False(app.On(() => app.Get<Button>("button7").Enabled));
            }
        }

        [Fact]
        public void InstalledLanguagesAndWizards_AreReadFromThePanelsDrive()
        {
            using (App app = new App(App.DRIVER).Start())
            {
                string drive = Directory.CreateDirectory(Path.Combine(app.Temp, "drive")).FullName;
                Directory.CreateDirectory(Path.Combine(drive, "ifs/sd/en/gp"));
                Directory.CreateDirectory(Path.Combine(drive, "efs/sd/de"));
                App.Write(Path.Combine(drive, "efs/wizards", WIZARDS.BOOST, "mgm.bin"), 10);
                App.Write(Path.Combine(drive, "efs/wizards", WIZARDS.OPEN_LOOP_PUMP, "mgm.bin"), 10);   // one of three
                Globals.CONNECTED_MASS_STORE_DRIVELETTER = drive;

                IOP_Installed_State state = (IOP_Installed_State)app.Work("CheckLanguagesInstalled");
                // English is seen from ifs/sd/en and the V3.X pool from its gp folder; German
                // comes from efs/sd/de.
                Assert.True(state.English && state.German && state.gp && state.boost);
                // Open loop needs all three of its wizard folders, so a single one leaves it
                // false.
                Assert.False(state.French || state.sinamics || state.openLoop);

                app.Work("CheckInstalledWizards");
                // An installed wizard is ticked and disabled; one only partly present stays
                // unticked and selectable.
                Assert.True(app.On(() => app.Get<CheckBox>("BoostBox").Checked && !app.Get<CheckBox>("BoostBox").Enabled));
                Assert.True(app.On(() => !app.Get<CheckBox>("OpenLoopBox").Checked && app.Get<CheckBox>("OpenLoopBox").Enabled));
            }
        }

        [Fact]
        public void LanguagePanel_SelectAllDefaultClearAndCancel()
        {
            using (App app = new App(App.DRIVER + "\n" + App.MASS_STORAGE))
            {
                app.Payload("ifs/sd/en/sinamics/a.bin", 1000);
                app.Payload("efs/sd/de/sinamics/b.bin", 1000);
                app.Payload("efs/sd/cz/sinamics/c.bin", 1000);
                app.MountDrive(IOP_SIZES.IOPSIZE[0]);
                app.Start();
                app.Click("loadLanguagesToolStripMenuItem");
                app.Until(() => app.Get<Panel>("LanguagePanel").Visible && app.Get<Button>("button7").Enabled, d => d is Reconnect_Mass_Store_IOP_Form ? "OK" : "Yes");
                Func<string, bool> ticked = language => app.On(() => app.Get<CheckBox>(language + "_Box").Checked);

                // Select all ticks only what has a payload, Czech among them, while French, which
                // has none, stays clear.
                app.Click("button5");   // Select all: what is there
                app.Until(() => app.Get<CheckBox>("Czech_Box").Checked);
                Assert.True(ticked("German") && app.On(() => app.Get<CheckBox>("GP_Pool_Box").Checked));
                Assert.False(ticked("French"));

                // Default drops Czech and keeps German ticked.
                app.Click("button6");   // Default
                app.Until(() => !app.Get<CheckBox>("Czech_Box").Checked);
                Assert.True(ticked("German"));

                // Double-clicking the picture clears every box but English.
                app.Post("pictureBox1_DoubleClick", null, EventArgs.Empty);   // clear
                app.Until(() => !app.Get<CheckBox>("German_Box").Checked);
                Assert.True(ticked("English"));

                app.Click("Cancel_Lang_Button");
                // Cancel hides the panel and brings back the log box and the menu.
                app.Until(() => !app.Get<Panel>("LanguagePanel").Visible && app.Get<TextBox>("textBox2").Visible && app.Get<MenuStrip>("menuStrip1").Enabled);
            }
        }

        [Fact]
        public void WizardPanel_SelectAllDefaultAndCancel()
        {
            using (App app = new App(App.DRIVER + "\n" + App.MASS_STORAGE))
            {
                app.MountDrive(IOP_SIZES.IOPSIZE[0]);
                app.Start();
                string[] boxes = { "ExtendedSafetyBox", "OpenLoopBox", "ClosedLoopBox", "RollerConveyorBox", "StagingBox", "BoostBox", "PIDBox" };

                // the second time the panel opens, after Cancel, Select All still works
                for (int open = 0; open < 2; open++)
                {
                    app.Click("addWizardsToolStripMenuItem");
                    app.Until(() => app.Get<Panel>("WizardPanel").Visible, d => "OK");
                    app.Click("WizSelAllButton");
                    // A timeout of 10 with a message makes a Select All that has no effect fail
                    // with a clear reason.
                    app.Until(() => Array.TrueForAll(boxes, b => app.Get<CheckBox>(b).Checked), null, 10, "Select All did nothing");
                    app.Click("WizDefaultButton");
                    app.Until(() => Array.TrueForAll(boxes, b => !app.Get<CheckBox>(b).Checked));
                    app.Click("WizCancelbutton");
                    app.Until(() => !app.Get<Panel>("WizardPanel").Visible && app.Get<TextBox>("textBox2").Visible);
                }
            }
        }
    }
}

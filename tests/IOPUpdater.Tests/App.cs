using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program works on static state and its own folder: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IOPUpdater.Tests
{
    // The main window as the program builds it, on a UI thread of its own, with the
    // stand-ins set up by the test: its own WMI_STANDIN file, IOP_DFU_DEVICE folder,
    // payload beside the exe and, where asked, the panel's drive as a tmpfs
    internal sealed class App : IDisposable
    {
        public const string DRIVER = "Win32_SystemDriver|Name=STTub30";
        public const string DFU = "Win32_PnPEntity|Name=SINAMICS IOP Device in Firmware Update Mode|HardwareID=USB\\VID_0483&PID_DF11&REV_0152,USB\\VID_0483&PID_DF11|DeviceID=USB\\VID_0483&PID_DF11\\0152|PNPDeviceID=USB\\VID_0483&PID_DF11\\0152|ClassGuid={88BAE032-5A81-49F0-BC3D-A4FF138216D6}\n"
            + "Win32_USBHub|Caption=SINAMICS IOP Device in Firmware Update Mode|ConfigManagerErrorCode=0";
        /// <summary>
        /// This is the panel in mass storage mode; tests pair it with a drive from MountDrive.
        /// </summary>
        public const string MASS_STORAGE = "Win32_PnPEntity|Name=SINAMICS IOP USB Device|HardwareID=USBSTOR\\DiskSIEMENS_IOP_____0100,USBSTOR\\DiskSIEMENS_IOP_____|DeviceID=USBSTOR\\DISK&VEN_SIEMENS&PROD_IOP&REV_0100\\7&2F3A1B&0";

        // The test's output folder holds the built programs and stand-ins; under the test host,
        // Application.ExecutablePath (the root the file copy walks) is the host's folder instead
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string Host = Path.GetDirectoryName(Application.ExecutablePath);
        public readonly string Folder;
        /// <summary>
        /// Each App gets a fresh folder, so the WMI file, panel folder and drive of one test never
        /// meet those of another.
        /// </summary>
        public readonly string Temp = Path.Combine(Path.GetTempPath(), "iop-" + Guid.NewGuid().ToString("N"));
        public readonly string Device;
        public string Drive;
        public IOPUpdater Form;
        private readonly List<string> payload = new List<string>();

        // The program's working folder (Bin unless given), the WMI answers and the panel in firmware update mode
        public App(string wmi, string folder = null)
        {
            Folder = folder ?? Bin;
            Device = Directory.CreateDirectory(Path.Combine(Temp, "dfu")).FullName;
            Directory.SetCurrentDirectory(Folder);
            // Environment and working folder are process-wide, so they are set before Start, where
            // the window makes its first queries.
            Wmi(wmi);
            Environment.SetEnvironmentVariable("IOP_DFU_DEVICE", Device);
            // The static Globals outlive a window, so each App starts from the same values.
            ResetGlobals();
        }

        // One UI thread for all the windows, as in the program: a control of its own hands work to it
        private static readonly Control Ui = UiThread();

        /// <summary>
        /// The ready event makes sure the control's handle exists before anyone calls BeginInvoke
        /// on it. WinForms needs an STA thread, and as a background thread it does not keep the
        /// test host alive.
        /// </summary>
        private static Control UiThread()
        {
            Control ui = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                ui = new Control();
                ui.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return ui;
        }

        // Opens the main window and waits until it is shown
        public App Start()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            // Shown is hooked before Show, so the event cannot be missed.
            Ui.BeginInvoke(new MethodInvoker(() =>
            {
                Form = new IOPUpdater();
                Form.Shown += (s, e) => shown.Set();
                Form.Show();
            }));
            Assert.True(shown.WaitOne(60000), "main window not shown");
            return this;
        }

        // What the WMI stand-in answers: editing it plugs the panel in or out
        public void Wmi(string lines)
        {
            string file = Path.Combine(Temp, "wmi.txt");
            File.WriteAllText(file, lines);
            Environment.SetEnvironmentVariable("WMI_STANDIN", file);
        }

        public static void ResetGlobals()
        {
            // These are the values a fresh program starts with; a test that changes a global must
            // not leak it into the next test.
            Globals.CURRENT_IOP_STATE_VALID = false;
            Globals.CURRENTIOP = new IOP_Installed_State();
            Globals.CONNECTED_MASS_STORE_DRIVELETTER = "";
            Globals.CONNECTED_MASS_STORE_CAPACITY = 0;
            Globals.CONNECTED_MASS_STORE_TOTALSIZE = 0;
            Globals.MESSAGE_BOX_CANCEL = false;
            Globals.TIMEOUT = 121000;
            Globals.UPDATABLE_BOOTLOADER = false;
        }

        // A payload file beside the exe, removed again at the end
        public string Payload(string relative, int bytes)
        {
            string file = Write(Path.Combine(Folder, relative), bytes);
            // Paths are split on '/', so they must be given with '/'. Only the first segment is
            // kept: for "efs/wizards/..." Dispose deletes the whole "efs" tree, along with
            // anything else in it.
            string top = relative.Split('/')[0];
            if (!payload.Contains(top))
                payload.Add(top);
            return file;
        }

        public static string Write(string file, int bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[bytes]);
            return file;
        }

        // The panel's drive in mass storage mode: a tmpfs of one of the panels' sizes
        public string MountDrive(long size)
        {
            Drive = Directory.CreateDirectory(Path.Combine(Temp, "drive")).FullName;
            // Mounting a tmpfs needs root. The size is in bytes, so the drive reports one of the
            // panels' capacities; "/dev/iop" is only a name, since tmpfs uses no device.
            Run("mount", "-t tmpfs -o size=" + size + " /dev/iop " + Drive);
            return Drive;
        }

        public static int Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public T Get<T>(string name)
        {
            // A wrong name gives NullReferenceException, because GetField then returns null.
            return (T)typeof(IOPUpdater).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        // Calls a member of the form on the UI thread, as its events do
        public object Call(string method, params object[] args)
        {
            MethodInfo info = typeof(IOPUpdater).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            // Invoke waits for the result, so a member that opens a modal dialog blocks here until
            // that dialog closes.
            return Form.Invoke(new Func<object>(() => info.Invoke(Form, args)));
        }

        // Runs a member of the form on this thread, as a background worker does
        public object Work(string method, params object[] args)
        {
            MethodInfo info = typeof(IOPUpdater).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            try
            {
                return info.Invoke(Form, args);
            }
            catch (TargetInvocationException e)
            {
                // The reflection wrapper is removed, so the test sees the member's own exception
                // type.
                throw e.InnerException;
            }
        }

        // Clicks a menu item, toolbar button or button as the user does
        public void Click(string name)
        {
            object item = Get<object>(name);
            // BeginInvoke does not wait. The click may open a modal dialog, and waiting on it
            // would stop the test from answering.
            Form.BeginInvoke(new MethodInvoker(() =>
            {
                if (item is ToolStripItem)
                    ((ToolStripItem)item).PerformClick();
                else
                    ((Button)item).PerformClick();
            }));
        }

        public string Log
        {
            get { return (string)Form.Invoke(new Func<string>(() => Get<TextBox>("textBox2").Text)); }
        }

        public T On<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        // Calls a member of the form on the UI thread without waiting, as a click does
        public void Post(string method, params object[] args)
        {
            // Only non-public members are found here, unlike Call and Work.
            MethodInfo info = typeof(IOPUpdater).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            Form.BeginInvoke(new MethodInvoker(() => info.Invoke(Form, args)));
        }

        // Waits for a line in the log, answering each dialog that opens with the answer given
        public string WaitFor(string text, Func<Form, string> answer = null, int seconds = 60)
        {
            Until(() => Log.Contains(text), answer, seconds, "no '" + text + "' in the log");
            return Log;
        }

        public void Until(Func<bool> done, Func<Form, string> answer = null, int seconds = 60, string what = "timed out")
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The check runs on the UI thread, which a modal dialog's message loop still serves.
            // One dialog is answered on each pass, and an unexpected dialog fails the test.
            while (!(bool)Form.Invoke(done))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new Xunit.Sdk.XunitException(what + "; log:\n" + Log);
                Form dialog = Dialog();
                if (dialog != null)
                {
                    Assert.True(answer != null, "unexpected dialog " + Texts(dialog));
                    Press(dialog, answer(dialog));
                }
                Thread.Sleep(200);
            }
        }

        // Waits until no background worker runs and the controls are back on
        public void WaitIdle()
        {
            // Every BackgroundWorker field is found by its type, so a new worker is waited for
            // without a change here.
            FieldInfo[] workers = typeof(IOPUpdater).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(BackgroundWorker)).ToArray();
            Until(() => Get<MenuStrip>("menuStrip1").Enabled && workers.All(f => !((BackgroundWorker)f.GetValue(Form)).IsBusy), null, 60, "still busy");
        }

        // The open dialog, if any
        public Form Dialog()
        {
            // Only the first visible form other than the main window counts. InstallingDriverForm
            // is passed over, so that progress window is never answered.
            return (Form)Form.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && !(f is InstallingDriverForm))));
        }

        public Form WaitDialog(int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Form dialog;
            while ((dialog = Dialog()) == null)
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "no dialog opened");
                Thread.Sleep(100);
            }
            return dialog;
        }

        public static string Texts(Form dialog)
        {
            return (string)dialog.Invoke(new Func<string>(() => dialog.Text + " " + string.Join(" ", All(dialog).Select(c => c.Text))));
        }

        // Presses the dialog's button of that caption ("OK", "Cancel", "Yes", "No")
        public static void Press(Form dialog, string caption)
        {
            dialog.BeginInvoke(new MethodInvoker(() =>
                All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == caption).PerformClick()));
            // This gives the dialog time to close, so the next poll does not answer it again.
            Thread.Sleep(300);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        public void Dispose()
        {
            if (Form != null)
            {
                Form dialog;
                // Open dialogs are closed before the window they belong to.
                while ((dialog = Dialog()) != null)
                    dialog.Invoke(new MethodInvoker(dialog.Close));
                Form.Invoke(new MethodInvoker(Form.Close));
            }
            foreach (string top in payload)
            {
                string path = Path.Combine(Folder, top);
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
            }
            if (Drive != null)
                Run("umount", Drive);
            Directory.Delete(Temp, true);
            ResetGlobals();
        }
    }
}

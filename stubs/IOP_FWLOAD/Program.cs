// Stand-in for the vendor's DFU loader IOP_FWLOAD.exe and the panel in firmware-update mode,
// for running under Mono. Called as "IOP_FWLOAD.exe DFUFILEPATH <image>" from IOPUpdater's
// folder. The panel is the folder named by the environment variable IOP_DFU_DEVICE (unset or
// not a folder: no panel). Needs STDFUFiles.dll in the working folder and a non-empty image,
// else exits 1 at once; writes the image into the panel folder under its own name at
// 64 KiB/s, as over the real USB link, then exits 0.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace IOP_FWLOAD
{
    public static class Program
    {
        private const int BytesPerSecond = 64 * 1024;

        public static int Main(string[] args)
        {
            string panel = Environment.GetEnvironmentVariable("IOP_DFU_DEVICE");
            if (args.Length != 2 || args[0] != "DFUFILEPATH" || string.IsNullOrEmpty(panel) || !Directory.Exists(panel))
            {
                return 1;
            }
            if (!File.Exists("STDFUFiles.dll"))
            {
                return 1;
            }
            string image = args[1].Replace('\\', '/');
            if (!File.Exists(image) || new FileInfo(image).Length == 0)
            {
                return 1;
            }

            Stopwatch watch = Stopwatch.StartNew();
            byte[] buffer = new byte[BytesPerSecond];
            long written = 0;
            using (FileStream input = File.OpenRead(image))
            using (FileStream output = File.Create(Path.Combine(panel, Path.GetFileName(image))))
            {
                int count;
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, count);
                    output.Flush();
                    written += count;

                    // Keep to the link's speed
                    long due = written * 1000 / BytesPerSecond;
                    if (due > watch.ElapsedMilliseconds)
                    {
                        Thread.Sleep((int)(due - watch.ElapsedMilliseconds));
                    }
                }
            }
            return 0;
        }
    }
}

/*
 * Installs the driver package whose INF sits in a DFU_Driver folder beside the executable, using
 * DIFxAPI's DriverPackageInstall, and turns its status into the process exit code.
 */
using System;
using System.Runtime.InteropServices;



namespace dpinstiop
{
    class Program
    {
        //function for use with the interface SDK
        [DllImport("DIFxAPI.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int DriverPackageInstall(
        [MarshalAs(UnmanagedType.LPTStr)]string DriverPackageInfPath,
        int Flags,
        IntPtr pInstallerInfo,
        out bool pNeedReboot
        );

        //function for use with the platform SDK
        [DllImport("DIFxAPI.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int DriverPackageInstall(
        ref String DriverPackageInfPath,
        [In] int Flags,
        IntPtr pInstallerInfo,
        out bool pNeedReboot
        );

        static int Main(string[] args) 
        {
            int result;
            bool needReboot;
            // The INF path is built from the application base directory, so it does not depend on
            // the current working directory.
            result = DriverPackageInstall(AppDomain.CurrentDomain.BaseDirectory + @"DFU_Driver\IOPDFU.inf", 0x11, System.IntPtr.Zero, out needReboot);
            // Any nonzero status is reduced to exit code 1, so callers see only success (0) or
            // failure, not the specific error.
            if (result != 0x0)
            {
                return 1;
            }
            return 0;
        }

    }
}

// Stand-in for Windows' device manager (the DisableDevice helper that switches a USB
// device off and on through SetupAPI), compiled into IOPUpdater.exe for running under Mono.
using System;

namespace DisableDevice
{
    public static class DeviceHelper
    {
        public static void SetDeviceEnabled(Guid classGuid, string instanceId, bool enable)
        {
            // Nothing to switch here: there is no device manager outside Windows
        }
    }
}

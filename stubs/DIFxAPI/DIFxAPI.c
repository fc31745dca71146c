// Stand-in for Windows' DIFxAPI (the driver installer) for running under Mono: built by
// DIFxAPI.targets with gcc into libDIFxAPI.so, which Mono finds for DllImport("DIFxAPI.dll").
// DriverPackageInstall succeeds when the INF file exists and never asks for a reboot.
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2

// CharSet.Auto marshals the path as UTF-8 under Mono on Linux; BOOL is 4 bytes
int DriverPackageInstall(const char *infPath, int flags, void *installerInfo, int *needReboot)
{
    (void)flags;
    (void)installerInfo;
    if (needReboot != NULL)
    {
        *needReboot = 0;
    }
    if (infPath == NULL)
    {
        return ERROR_FILE_NOT_FOUND;
    }

    // Windows paths: read backslashes as separators
    char *path = strdup(infPath);
    if (path == NULL)
    {
        return ERROR_FILE_NOT_FOUND;
    }
    for (char *p = path; *p != '\0'; p++)
    {
        if (*p == '\\')
        {
            *p = '/';
        }
    }
    struct stat st;
    int found = stat(path, &st) == 0 && S_ISREG(st.st_mode);
    free(path);
    return found ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND;
}

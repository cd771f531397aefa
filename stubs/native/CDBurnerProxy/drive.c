/* Stands in for CDBurnerProxy.dll's getDriveType, which the DICOM export (DbsP10exporter) imports to tell an optical
   drive (written through the burn folder) from a folder written directly. The codes are those of the Windows
   GetDriveType: 1 (no such root) for a path that is not a folder, 5 (CD-ROM) for a folder on an ISO 9660 or UDF file
   system, 3 (fixed) for any other folder. The path comes as UTF-8 (CharSet.Ansi). */
#include <sys/stat.h>
#include <sys/vfs.h>

int getDriveType(const char *rootPathName)
{
    struct stat st;
    struct statfs fs;
    if (rootPathName == 0 || stat(rootPathName, &st) != 0 || !S_ISDIR(st.st_mode))
        return 1;
    if (statfs(rootPathName, &fs) == 0 && (fs.f_type == 0x9660 || fs.f_type == 0x15013346))
        return 5;
    return 3;
}

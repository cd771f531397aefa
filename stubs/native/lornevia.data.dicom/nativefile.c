/* Stands in for lornevia.data.dicom.dll: the NativeFile_* entry points that
   lornevia.data.dicom.channels.DcmInputNativeFileChannel imports (a file opened read-only,
   read into native memory or an array, sized, positioned). The handle is the file descriptor;
   -1 means the file could not be opened. The name comes as UTF-16 (CharSet.Unicode). */
#define _FILE_OFFSET_BITS 64
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/stat.h>
#include <unistd.h>

static char *utf8(const uint16_t *w)
{
    size_t n = 0, i = 0, o = 0;
    while (w[n])
        n++;
    char *s = malloc(3 * n + 1);
    if (!s)
        return 0;
    while (i < n) {
        uint32_t c = w[i++];
        if (c >= 0xD800 && c < 0xDC00 && i < n && w[i] >= 0xDC00 && w[i] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[i++] - 0xDC00);
        if (c < 0x80)
            s[o++] = (char)c;
        else if (c < 0x800) {
            s[o++] = (char)(0xC0 | (c >> 6));
            s[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            s[o++] = (char)(0xE0 | (c >> 12));
            s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            s[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            s[o++] = (char)(0xF0 | (c >> 18));
            s[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            s[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    s[o] = 0;
    return s;
}

int64_t NativeFile_niopenRO(const uint16_t *file)
{
    char *path = utf8(file);
    if (!path)
        return -1;
    int fd = open(path, O_RDONLY);
    free(path);
    return fd < 0 ? -1 : fd;
}

void NativeFile_niclose(int64_t handle)
{
    close((int)handle);
}

static int readall(int64_t handle, char *p, int length)
{
    int done = 0;
    while (done < length) {
        ssize_t n = read((int)handle, p + done, (size_t)(length - done));
        if (n <= 0)
            break;
        done += (int)n;
    }
    return done;
}

int NativeFile_nireadAddress(int64_t handle, int64_t buffer, int length)
{
    return readall(handle, (char *)(intptr_t)buffer, length);
}

int NativeFile_nireadArray(int64_t handle, signed char *buffer, int offset, int length)
{
    return readall(handle, (char *)buffer + offset, length);
}

int64_t NativeFile_nisize(int64_t handle)
{
    struct stat st;
    return fstat((int)handle, &st) == 0 ? (int64_t)st.st_size : -1;
}

void NativeFile_niseek(int64_t handle, int64_t position)
{
    lseek((int)handle, (off_t)position, SEEK_SET);
}

int64_t NativeFile_nitell(int64_t handle)
{
    return (int64_t)lseek((int)handle, 0, SEEK_CUR);
}

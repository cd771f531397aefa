/*
 * Stands in for ixtevio.dll: helpers of the stand-in (string marshalling, the library's folder,
 * starting the toolkit server stand-ins under the same runtime).
 */
#define _GNU_SOURCE
#include "ixtevio.h"
#include <dlfcn.h>
#include <fcntl.h>
#include <netdb.h>
#include <netinet/in.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>
#include <libgen.h>
#include <limits.h>

char *ix_utf8(const wchar16 *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 63); *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 63); *p++ = 0x80 | ((c >> 6) & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0;
    return out;
}

wchar16 *ix_utf16(const char *s)
{
    if (!s) s = "";
    size_t n = strlen(s);
    wchar16 *out = malloc((n + 1) * 2), *p = out;
    const unsigned char *u = (const unsigned char *)s;
    while (*u) {
        uint32_t c = *u++;
        if (c >= 0xF0 && u[0] && u[1] && u[2]) { c = ((c & 7) << 18) | ((u[0] & 63) << 12) | ((u[1] & 63) << 6) | (u[2] & 63); u += 3; }
        else if (c >= 0xE0 && u[0] && u[1]) { c = ((c & 15) << 12) | ((u[0] & 63) << 6) | (u[1] & 63); u += 2; }
        else if (c >= 0xC0 && u[0]) { c = ((c & 31) << 6) | (u[0] & 63); u += 1; }
        if (c >= 0x10000) { c -= 0x10000; *p++ = 0xD800 + (c >> 10); *p++ = 0xDC00 + (c & 0x3FF); }
        else *p++ = (wchar16)c;
    }
    *p = 0;
    return out;
}

char *ix_strdup(const char *s)
{
    return strdup(s ? s : "");
}

wchar16 *ix_bstr(const char *s)
{
    wchar16 *w = ix_utf16(s);
    size_t n = 0;
    while (w[n]) n++;
    char *b = malloc(4 + n * 2 + 2);
    uint32_t bytes = (uint32_t)(n * 2);
    memcpy(b, &bytes, 4);
    memcpy(b + 4, w, n * 2 + 2);
    free(w);
    return (wchar16 *)(b + 4);
}

const char *ix_libdir(void)
{
    static char dir[PATH_MAX];
    if (!dir[0]) {
        Dl_info info;
        char path[PATH_MAX];
        if (dladdr((void *)ix_libdir, &info) && info.dli_fname && realpath(info.dli_fname, path))
            strcpy(dir, dirname(path));
        else
            strcpy(dir, ".");
    }
    return dir;
}

const char *ix_runtime(void)
{
    static char exe[PATH_MAX];
    if (!exe[0]) {
        ssize_t n = readlink("/proc/self/exe", exe, sizeof exe - 1);
        if (n <= 0 || !strstr(exe, "mono")) strcpy(exe, "mono");
        else exe[n] = 0;
    }
    return exe;
}

int ix_spawn(const char *exe, char *const *args, int quiet)
{
    int n = 0;
    while (args && args[n]) n++;
    char **argv = calloc(n + 3, sizeof(char *));
    argv[0] = (char *)ix_runtime();
    argv[1] = (char *)exe;
    for (int i = 0; i < n; i++) argv[i + 2] = args[i];
    pid_t pid = fork();
    if (pid == 0) {
        /* a session of its own: the server outlives nothing but its clients */
        setsid();
        int nul = open("/dev/null", O_RDWR);
        dup2(nul, 0);
        if (quiet) { dup2(nul, 1); dup2(nul, 2); }
        for (int fd = 3; fd < 1024; fd++) close(fd);
        execvp(argv[0], argv);
        _exit(255);
    }
    free(argv);
    return pid;
}

char **ix_split(const char *options)
{
    size_t cap = 8, n = 0;
    char **v = calloc(cap, sizeof(char *));
    const char *p = options ? options : "";
    for (;;) {
        while (*p == ' ' || *p == '\t') p++;
        if (!*p) break;
        char *word = malloc(strlen(p) + 1), *w = word;
        int quoted = 0;
        while (*p && (quoted || (*p != ' ' && *p != '\t'))) {
            if (*p == '"') { quoted = !quoted; p++; continue; }
            *w++ = *p++;
        }
        *w = 0;
        if (n + 2 > cap) v = realloc(v, (cap *= 2) * sizeof(char *));
        v[n++] = word;
    }
    v[n] = NULL;
    return v;
}

void ix_freev(char **v)
{
    for (char **p = v; p && *p; p++) free(*p);
    free(v);
}

int ix_probe(const char *host, int port)
{
    struct addrinfo hints = {0}, *res;
    char svc[16];
    snprintf(svc, sizeof svc, "%d", port);
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, svc, &hints, &res)) return 0;
    int fd = socket(AF_INET, SOCK_STREAM, 0), ok = fd >= 0 && connect(fd, res->ai_addr, res->ai_addrlen) == 0;
    if (fd >= 0) close(fd);
    freeaddrinfo(res);
    return ok;
}

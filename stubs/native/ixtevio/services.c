/*
 * Stands in for ixtevio.dll: the smaller services it offers the managed code.
 *  - the ELM licence manager (lornevia.util.LicenseElm) and the licence provider of the toolkit
 *    (lornevia.toolkit.licensing.Provider, License): no licence is held and every request is
 *    refused; the provider itself answers (so its owner can ask it and be told no);
 *  - lornevia.net.http.ServicePoint: HTTP range reads (GET with a Range header over a socket);
 *  - lornevia.util.FolderWatcher: waiting for a change under a folder (inotify);
 *  - lornevia.toolkit.imaging.codecs.RleImageCodec: DICOM RLE decoding of one frame;
 *  - lornevia.services.messaging.Bus: a new GUID; lornevia.util.Performance: a fine clock;
 *    lornevia.util.InputEvent: synthetic input through the X test extension when it is there;
 *  - lornevia.imaging.PreprocessingTrafo: the in/out planes of a preprocessing record.
 */
#define _GNU_SOURCE
#include "ixtevio.h"
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/inotify.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

/* ---- LicenseElm: the licence manager refuses -------------------------------------------------- */

#define LICENSE_REFUSED (-1)

EXPORT void LicenseElm_init(void) {}
EXPORT void LicenseElm_close(void) {}
EXPORT void LicenseElm_setDirectory(const wchar16 *directory) { (void)directory; }
EXPORT void LicenseElm_releaseLicense(int license) { (void)license; }
EXPORT int LicenseElm_requestLicenseFile(const wchar16 *file) { (void)file; return LICENSE_REFUSED; }
EXPORT int LicenseElm_requestLicenseKey(const wchar16 *key) { (void)key; return LICENSE_REFUSED; }
EXPORT int LicenseElm_isValid(int license) { (void)license; return 0; }
EXPORT int LicenseElm_hasExpired(int license) { (void)license; return 1; }
EXPORT int LicenseElm_getNumLicenses(int license) { (void)license; return 0; }
EXPORT int LicenseElm_getDaysRemaining(int license) { (void)license; return -1; }
EXPORT wchar16 *LicenseElm_getKey(int license) { (void)license; return ix_utf16(""); }
EXPORT wchar16 *LicenseElm_getFeature(int license) { (void)license; return ix_utf16(""); }
EXPORT wchar16 *LicenseElm_getVersion(int license) { (void)license; return ix_utf16(""); }
EXPORT wchar16 *LicenseElm_generateHostcode(int type, const wchar16 *host) { (void)type; (void)host; return ix_utf16(""); }
EXPORT int LicenseElm_isKeyValid(const wchar16 *key) { (void)key; return 0; }
EXPORT int LicenseElm_doesKeyExpire(const wchar16 *key) { (void)key; return 1; }
EXPORT int LicenseElm_isKeyTrial(const wchar16 *key) { (void)key; return 0; }
EXPORT int LicenseElm_isKeyAnyHost(const wchar16 *key) { (void)key; return 0; }
EXPORT int LicenseElm_getDaysRemainingFromKey(const wchar16 *key) { (void)key; return -1; }
EXPORT int LicenseElm_getNumHostIdsFromKey(const wchar16 *key) { (void)key; return 0; }
EXPORT wchar16 *LicenseElm_getHostIdFromKey(const wchar16 *key, int index) { (void)key; (void)index; return ix_utf16(""); }
EXPORT wchar16 *LicenseElm_getFeatureFromKey(const wchar16 *key) { (void)key; return ix_utf16(""); }
EXPORT wchar16 *LicenseElm_getVersionFromKey(const wchar16 *key) { (void)key; return ix_utf16(""); }

/* ---- the toolkit's licence provider: present, but no feature is available ------------------- */

typedef struct provider { int timeout; } provider;

EXPORT int64_t LicenseProvider_create(void) { return (int64_t)(intptr_t)calloc(1, sizeof(provider)); }
EXPORT int64_t LicenseProvider_delete(int64_t peer) { free((void *)(intptr_t)peer); return 0; }
EXPORT void LicenseProvider_setTimeout(int64_t peer, int timeout) { if (peer) ((provider *)(intptr_t)peer)->timeout = timeout; }
EXPORT void LicenseProvider_heartbeat(int64_t peer) { (void)peer; }
EXPORT void LicenseProvider_setIdentifier(int64_t peer, const char *identifier) { (void)peer; (void)identifier; }
EXPORT void LicenseProvider_setDirectory(int64_t peer, const char *directory) { (void)peer; (void)directory; }
EXPORT int LicenseProvider_setOption(const char *option, const char *value) { (void)option; (void)value; return 0; }
EXPORT void LicenseProvider_setLicKey(const char *feature, const char *key) { (void)feature; (void)key; }
EXPORT void LicenseProvider_niadvise(void) {}
EXPORT void LicenseProvider_niadviseFeature(const char *feature) { (void)feature; }
EXPORT int LicenseProvider_isAvailable(int64_t peer, const char *feature, int major, int minor) { (void)peer; (void)feature; (void)major; (void)minor; return 0; }
EXPORT int LicenseProvider_isPreRelease(int64_t peer) { (void)peer; return 0; }
EXPORT int LicenseProvider_isUnlicensed(void) { return 1; }
EXPORT int LicenseProvider_isAdvisory(const char *feature, int major, int minor) { (void)feature; (void)major; (void)minor; return 0; }
EXPORT int64_t License_create(int64_t provider, const char *feature, int major, int minor, void *advise)
{
    (void)provider; (void)feature; (void)major; (void)minor; (void)advise;
    return 0;
}
EXPORT void License_release(int64_t peer) { (void)peer; }

/* ---- ServicePoint: HTTP range reads ------------------------------------------------------------ */

enum { SESSION = 1, CONNECT, REQUEST };

typedef struct http {
    int kind;
    char *host, *auth, *path;
    int port, fd, status;
    char range[128];
    char *body;              /* bytes of the body read with the headers */
    int bodylen, bodypos;
} http;

static __thread char http_error[256];

static int http_fail(const char *what)
{
    snprintf(http_error, sizeof http_error, "%s: %s", what, errno ? strerror(errno) : "failed");
    return 0;
}

EXPORT int64_t ServicePoint_niopen(void)
{
    http *h = calloc(1, sizeof(http));
    h->kind = SESSION;
    h->fd = -1;
    return (int64_t)(intptr_t)h;
}

static char *base64(const char *in)
{
    static const char *abc = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t n = strlen(in);
    char *out = malloc(n / 3 * 4 + 5), *p = out;
    for (size_t i = 0; i < n; i += 3) {
        unsigned v = (unsigned char)in[i] << 16 | (i + 1 < n ? (unsigned char)in[i + 1] << 8 : 0) | (i + 2 < n ? (unsigned char)in[i + 2] : 0);
        *p++ = abc[v >> 18 & 63];
        *p++ = abc[v >> 12 & 63];
        *p++ = i + 1 < n ? abc[v >> 6 & 63] : '=';
        *p++ = i + 2 < n ? abc[v & 63] : '=';
    }
    *p = 0;
    return out;
}

EXPORT int64_t ServicePoint_niconnect(int64_t session, const wchar16 *server, int port, const wchar16 *usr, const wchar16 *pwd)
{
    (void)session;
    http *h = calloc(1, sizeof(http));
    h->kind = CONNECT;
    h->fd = -1;
    h->host = ix_utf8(server);
    h->port = port > 0 ? port : 80;
    char *u = ix_utf8(usr), *p = ix_utf8(pwd);
    if (u && u[0]) {
        char *pair = malloc(strlen(u) + strlen(p ? p : "") + 2);
        sprintf(pair, "%s:%s", u, p ? p : "");
        h->auth = base64(pair);
        free(pair);
    }
    free(u);
    free(p);
    return (int64_t)(intptr_t)h;
}

EXPORT int64_t ServicePoint_nirequest(int64_t connection, const wchar16 *path)
{
    http *c = (http *)(intptr_t)connection, *h = calloc(1, sizeof(http));
    h->kind = REQUEST;
    h->fd = -1;
    h->host = strdup(c->host ? c->host : "localhost");
    h->port = c->port;
    h->auth = c->auth ? strdup(c->auth) : NULL;
    h->path = ix_utf8(path);
    return (int64_t)(intptr_t)h;
}

EXPORT int ServicePoint_nisend(int64_t request, int offset, int length)
{
    http *h = (http *)(intptr_t)request;
    struct addrinfo hints = {0}, *res;
    char svc[16];
    errno = 0;
    snprintf(svc, sizeof svc, "%d", h->port);
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(h->host, svc, &hints, &res)) return http_fail("unknown host");
    h->fd = socket(res->ai_family, SOCK_STREAM, 0);
    int ok = h->fd >= 0 && connect(h->fd, res->ai_addr, res->ai_addrlen) == 0;
    freeaddrinfo(res);
    if (!ok) return http_fail("connect");
    char *head = malloc(strlen(h->path) + strlen(h->host) + (h->auth ? strlen(h->auth) : 0) + 256);
    int n = sprintf(head, "GET %s HTTP/1.0\r\nHost: %s:%d\r\nRange: bytes=%d-%d\r\n", h->path, h->host, h->port, offset, offset + length - 1);
    if (h->auth) n += sprintf(head + n, "Authorization: Basic %s\r\n", h->auth);
    n += sprintf(head + n, "\r\n");
    ok = send(h->fd, head, n, MSG_NOSIGNAL) == n;
    free(head);
    if (!ok) return http_fail("send");
    /* the status line and the headers */
    size_t cap = 4096, len = 0;
    char *buf = malloc(cap + 1), *end = NULL;
    while (!end) {
        if (len == cap) buf = realloc(buf, (cap *= 2) + 1);
        ssize_t r = recv(h->fd, buf + len, cap - len, 0);
        if (r <= 0) { free(buf); return http_fail("receive"); }
        len += r;
        buf[len] = 0;
        end = strstr(buf, "\r\n\r\n");
    }
    *end = 0;
    sscanf(buf, "HTTP/%*s %d", &h->status);
    for (char *line = strstr(buf, "\r\n"); line; line = strstr(line + 2, "\r\n"))
        if (!strncasecmp(line + 2, "Content-Range:", 14)) {
            char *v = line + 16;
            while (*v == ' ') v++;
            size_t l = strcspn(v, "\r\n");
            if (l >= sizeof h->range) l = sizeof h->range - 1;
            memcpy(h->range, v, l);
            h->range[l] = 0;
        }
    h->bodylen = (int)(len - (end + 4 - buf));
    h->body = malloc(h->bodylen > 0 ? h->bodylen : 1);
    memcpy(h->body, end + 4, h->bodylen);
    free(buf);
    return 1;
}

EXPORT int ServicePoint_nistatus(int64_t request) { return ((http *)(intptr_t)request)->status; }
EXPORT wchar16 *ServicePoint_nirange(int64_t request) { return ix_bstr(((http *)(intptr_t)request)->range); }
EXPORT wchar16 *ServicePoint_nierror(void) { return ix_bstr(http_error); }

EXPORT int ServicePoint_nireceive(int64_t request, int64_t buffer, int length)
{
    http *h = (http *)(intptr_t)request;
    char *dst = (char *)(intptr_t)buffer;
    int got = 0;
    while (got < length && h->bodypos < h->bodylen) dst[got++] = h->body[h->bodypos++];
    while (got < length) {
        ssize_t r = recv(h->fd, dst + got, length - got, 0);
        if (r <= 0) break;
        got += r;
    }
    return got;
}

EXPORT void ServicePoint_nidispose(int64_t handle)
{
    http *h = (http *)(intptr_t)handle;
    if (!h) return;
    if (h->fd >= 0) close(h->fd);
    free(h->host); free(h->auth); free(h->path); free(h->body);
    free(h);
}

/* ---- FolderWatcher ------------------------------------------------------------------------------ */

static void watch_tree(int fd, const char *dir, int recursive)
{
    inotify_add_watch(fd, dir, IN_CREATE | IN_DELETE | IN_MODIFY | IN_MOVED_FROM | IN_MOVED_TO | IN_CLOSE_WRITE);
    if (!recursive) return;
    DIR *d = opendir(dir);
    struct dirent *e;
    while (d && (e = readdir(d))) {
        if (e->d_name[0] == '.' && (!e->d_name[1] || (e->d_name[1] == '.' && !e->d_name[2]))) continue;
        char *sub = malloc(strlen(dir) + strlen(e->d_name) + 2);
        struct stat st;
        sprintf(sub, "%s/%s", dir, e->d_name);
        if (stat(sub, &st) == 0 && S_ISDIR(st.st_mode)) watch_tree(fd, sub, 1);
        free(sub);
    }
    if (d) closedir(d);
}

EXPORT int64_t FolderWatcher_nicreate(const wchar16 *dir, int recursive)
{
    char *path = ix_utf8(dir);
    int fd = inotify_init1(IN_NONBLOCK | IN_CLOEXEC);
    if (fd >= 0 && path) watch_tree(fd, path, recursive);
    free(path);
    return fd < 0 ? 0 : fd + 1;
}

/* true when something changed within msec milliseconds */
EXPORT int FolderWatcher_niwait(int64_t handle, int msec)
{
    struct pollfd p = { (int)handle - 1, POLLIN, 0 };
    if (handle <= 0 || poll(&p, 1, msec) <= 0) return 0;
    char buf[4096];
    while (read(p.fd, buf, sizeof buf) > 0) {}
    return 1;
}

EXPORT void FolderWatcher_nidispose(int64_t handle)
{
    if (handle > 0) close((int)handle - 1);
}

/* ---- RleImageCodec: a DICOM RLE frame (PS3.5 G) to interleaved little-endian samples ------------ */

static int unpack_segment(const int8_t *src, int srclen, uint8_t *dst, int count, int stride)
{
    int i = 0, o = 0;
    while (i < srclen && o < count) {
        int n = src[i++];
        if (n >= 0) {
            for (int k = 0; k <= n && i < srclen && o < count; k++) dst[(o++) * stride] = src[i++];
        } else if (n != -128 && i < srclen) {
            for (int k = 0; k < 1 - n && o < count; k++) dst[(o++) * stride] = src[i];
            i++;
        }
    }
    return o;
}

EXPORT int RleImageCodec_nidecode(int64_t srcadr, int srclen, int64_t dstadr, int dstlen)
{
    const int8_t *src = (const int8_t *)(intptr_t)srcadr;
    uint8_t *dst = (uint8_t *)(intptr_t)dstadr;
    if (srclen < 64) return 0;
    uint32_t head[16];
    memcpy(head, src, 64);
    int segments = (int)head[0];
    if (segments < 1 || segments > 15) return 0;
    /* three segments per colour pixel, or one per byte of a grey sample; the most significant byte first */
    int samples = segments % 3 == 0 ? 3 : 1, bytes = segments / samples;
    int pixels = dstlen / segments;
    for (int s = 0; s < segments; s++) {
        int start = (int)head[1 + s], stop = s + 1 < segments ? (int)head[2 + s] : srclen;
        if (start < 64 || start > srclen || stop > srclen || stop < start) return 0;
        int sample = s / bytes, byte = bytes - 1 - s % bytes;
        unpack_segment(src + start, stop - start, dst + sample * bytes + byte, pixels, segments);
    }
    return pixels * segments;
}

/* ---- Bus, Performance, InputEvent ---------------------------------------------------------------- */

/* 16 random bytes (a version 4 GUID); the C# side hands in the array (Mono has no SAFEARRAY) */
EXPORT void Bus_niNewGuid(int8_t *guid)
{
    int fd = open("/dev/urandom", O_RDONLY);
    if (fd < 0 || read(fd, guid, 16) != 16)
        for (int i = 0; i < 16; i++) guid[i] = (int8_t)rand();
    if (fd >= 0) close(fd);
    guid[6] = (guid[6] & 0x0F) | 0x40;
    guid[8] = (guid[8] & 0x3F) | 0x80;
}

/* seconds, with sub-microsecond resolution */
EXPORT double Performance_elapsedTime(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

typedef void *(*xfn)();
static void *x_display;
static xfn x_fake_button, x_fake_motion, x_fake_relative, x_fake_key, x_keycode, x_flush, x_width, x_height;

static int x_ready(void)
{
    if (x_display) return 1;
    void *xlib = dlopen("libX11.so.6", RTLD_LAZY), *xtst = dlopen("libXtst.so.6", RTLD_LAZY);
    if (!xlib || !xtst) return 0;
    xfn open_display = (xfn)dlsym(xlib, "XOpenDisplay");
    x_keycode = (xfn)dlsym(xlib, "XKeysymToKeycode");
    x_flush = (xfn)dlsym(xlib, "XFlush");
    x_width = (xfn)dlsym(xlib, "XDisplayWidth");
    x_height = (xfn)dlsym(xlib, "XDisplayHeight");
    x_fake_button = (xfn)dlsym(xtst, "XTestFakeButtonEvent");
    x_fake_motion = (xfn)dlsym(xtst, "XTestFakeMotionEvent");
    x_fake_relative = (xfn)dlsym(xtst, "XTestFakeRelativeMotionEvent");
    x_fake_key = (xfn)dlsym(xtst, "XTestFakeKeyEvent");
    if (open_display && x_keycode && x_flush && x_width && x_height && x_fake_button && x_fake_motion && x_fake_relative && x_fake_key)
        x_display = open_display(NULL);
    return x_display != NULL;
}

/* flags as SendInput's MOUSEINPUT: move, buttons down/up, wheel, absolute (0..65535 of the screen) */
EXPORT void InputEvent_sendMouseEvent(int flags, int dx, int dy, int data)
{
    if (!x_ready()) return;
    if (flags & 0x0001) {
        if (flags & 0x8000) {
            int w = (int)(intptr_t)x_width(x_display, 0), h = (int)(intptr_t)x_height(x_display, 0);
            x_fake_motion(x_display, -1, w ? dx * w / 65536 : dx, h ? dy * h / 65536 : dy, 0L);
        } else
            x_fake_relative(x_display, dx, dy, 0L);
    }
    static const int buttons[][2] = { {0x0002, 1}, {0x0004, -1}, {0x0008, 3}, {0x0010, -3}, {0x0020, 2}, {0x0040, -2} };
    for (int i = 0; i < 6; i++)
        if (flags & buttons[i][0]) x_fake_button(x_display, abs(buttons[i][1]), buttons[i][1] > 0, 0L);
    if (flags & 0x0800 && data) {
        int button = data > 0 ? 4 : 5;
        for (int n = abs(data) / 120 ? abs(data) / 120 : 1; n > 0; n--) {
            x_fake_button(x_display, button, 1, 0L);
            x_fake_button(x_display, button, 0, 0L);
        }
    }
    x_flush(x_display);
}

/* flags as SendInput's KEYBDINPUT (2 = key up); vk letters and digits are their X key symbols */
EXPORT void InputEvent_sendKeyEvent(int flags, int vk, int scan)
{
    (void)scan;
    if (!x_ready()) return;
    long sym = vk >= 'A' && vk <= 'Z' ? vk + 32 : vk;
    static const int special[][2] = { {0x08, 0xff08}, {0x09, 0xff09}, {0x0d, 0xff0d}, {0x10, 0xffe1}, {0x11, 0xffe3},
                                      {0x12, 0xffe9}, {0x1b, 0xff1b}, {0x25, 0xff51}, {0x26, 0xff52}, {0x27, 0xff53},
                                      {0x28, 0xff54}, {0x2e, 0xffff}, {0x21, 0xff55}, {0x22, 0xff56}, {0x24, 0xff50}, {0x23, 0xff57} };
    for (int i = 0; i < 16; i++)
        if (special[i][0] == vk) sym = special[i][1];
    long code = (long)(intptr_t)x_keycode(x_display, sym);
    if (code) x_fake_key(x_display, (unsigned)code, !(flags & 2), 0L);
    x_flush(x_display);
}

/* ---- Preprocessing: a record of the server's relay, its planes following it ---------------------- */

typedef struct preprocessing {
    int32_t instance, users, raised, inlen, outlen, reserved;
    int64_t in, out;          /* offsets of the planes from the record */
} preprocessing;

#define RECORD(peer) ((preprocessing *)(intptr_t)(peer))

EXPORT int Preprocessing_acquire(int64_t peer) { return __sync_add_and_fetch(&RECORD(peer)->users, 1); }
EXPORT int Preprocessing_release(int64_t peer) { return __sync_sub_and_fetch(&RECORD(peer)->users, 1); }
EXPORT int Preprocessing_raise(int64_t peer) { return __sync_add_and_fetch(&RECORD(peer)->raised, 1); }
EXPORT int Preprocessing_instance(int64_t peer) { return RECORD(peer)->instance; }
EXPORT int Preprocessing_length(int64_t peer, int input) { return input ? RECORD(peer)->inlen : RECORD(peer)->outlen; }
EXPORT int64_t Preprocessing_address(int64_t peer, int input) { return peer + (input ? RECORD(peer)->in : RECORD(peer)->out); }

/*
 * Stands in for ixtevio.dll: the toolkit's channels to its servers (lornevia.toolkit.Connection,
 * Selector, Client, imaging.ImagingEngine, ImagingEngineCallback, imaging.ScreenWindow's window
 * proxies and imaging.MappedPool's file mappings).
 *
 * A channel is a TCP connection to the server's port (every mode: TCP/IP, shared memory and peer
 * alike). On connecting the client sends a 24-byte request (short 1, short 0, then ints major,
 * minor, mode, process id, 0); the server answers with two messages: (1,2) major, minor, client
 * handle, capacity, and (2,2) the first and last handle of the client's range. Every later message
 * either way starts with a 16-bit type, a 16-bit minor and a 32-bit length in 4-byte words; a
 * type 110 message asks for a further handle range, answered by a type 6 message (first, last).
 *
 * A reader thread per channel queues what the server sends; the selector hands the channel to
 * Connection.available when new messages have come. When the server goes away the channel queues
 * an error of major 7 (channel closing) for the client.
 */
#define _GNU_SOURCE
#include "ixtevio.h"
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <pthread.h>
#include <pwd.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

typedef struct message {
    struct message *next;
    int length;
    char data[];
} message;

typedef struct selector {
    pthread_cond_t ready;
    int destroyed;
} selector;

typedef struct channel {
    struct channel *link;          /* every channel ever made; none is freed, a late call stays safe */
    int fd;
    int alive;
    pthread_mutex_t wlock;
    char *out;
    size_t outlen, outcap;
    message *head, *tail;
    selector *sel;
    int pending;
    int client, capacity, next, last;
    int ranging;
    pthread_cond_t ranged;
    pthread_t reader;
} channel;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static channel *channels;

static int read_full(int fd, void *buf, size_t len)
{
    char *p = buf;
    while (len > 0) {
        ssize_t n = recv(fd, p, len, 0);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) return 0;
        p += n;
        len -= n;
    }
    return 1;
}

static int write_full(int fd, const void *buf, size_t len)
{
    const char *p = buf;
    while (len > 0) {
        ssize_t n = send(fd, p, len, MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) return 0;
        p += n;
        len -= n;
    }
    return 1;
}

static void put_int(char *p, int v) { memcpy(p, &v, 4); }
static int get_int(const char *p) { int v; memcpy(&v, p, 4); return v; }

/* queue one message for the client and tell the selector; lock held */
static void enqueue(channel *ch, message *m)
{
    m->next = NULL;
    if (ch->tail) ch->tail->next = m; else ch->head = m;
    ch->tail = m;
    ch->pending = 1;
    if (ch->sel) pthread_cond_broadcast(&ch->sel->ready);
}

static void *reader(void *arg)
{
    channel *ch = arg;
    char header[8];
    while (read_full(ch->fd, header, 8)) {
        int length = get_int(header + 4) * 4;
        if (length < 8) break;
        message *m = malloc(sizeof(message) + length);
        m->length = length;
        memcpy(m->data, header, 8);
        if (!read_full(ch->fd, m->data + 8, length - 8)) { free(m); break; }
        short type;
        memcpy(&type, m->data, 2);
        pthread_mutex_lock(&lock);
        if (type == 6) {
            ch->next = get_int(m->data + 8);
            ch->last = get_int(m->data + 12);
            ch->ranging = 0;
            pthread_cond_broadcast(&ch->ranged);
            free(m);
        } else
            enqueue(ch, m);
        pthread_mutex_unlock(&lock);
    }
    pthread_mutex_lock(&lock);
    if (ch->alive) {
        /* the server went away: an error of major 7 (closing) on no target */
        message *m = calloc(1, sizeof(message) + 24);
        m->length = 24;
        short type = 3;
        memcpy(m->data, &type, 2);
        put_int(m->data + 4, 6);
        put_int(m->data + 16, 7);
        enqueue(ch, m);
        ch->alive = 0;
    }
    ch->ranging = 0;
    pthread_cond_broadcast(&ch->ranged);
    pthread_mutex_unlock(&lock);
    return NULL;
}

static int connect_to(const char *name)
{
    char host[256];
    const char *colon = strrchr(name, ':');
    int port = colon ? atoi(colon + 1) : 5102;
    size_t n = colon ? (size_t)(colon - name) : strlen(name);
    if (n >= sizeof host) n = sizeof host - 1;
    memcpy(host, name, n);
    host[n] = 0;
    if (!host[0] || !strcasecmp(host, "localhost")) strcpy(host, "127.0.0.1");
    struct addrinfo hints = {0}, *res;
    char svc[16];
    snprintf(svc, sizeof svc, "%d", port);
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, svc, &hints, &res)) return -1;
    int fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd >= 0 && connect(fd, res->ai_addr, res->ai_addrlen) != 0) { close(fd); fd = -1; }
    freeaddrinfo(res);
    if (fd >= 0) {
        int one = 1;
        setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    }
    return fd;
}

EXPORT int64_t Connection_create(const char *service, int major, int minor, int mode)
{
    int fd = connect_to(service ? service : "");
    if (fd < 0) return 0;
    char request[24] = {0}, reply[24], range[24];
    short one = 1;
    memcpy(request, &one, 2);
    put_int(request + 4, major);
    put_int(request + 8, minor);
    put_int(request + 12, mode);
    put_int(request + 16, getpid());
    struct timeval tv = {10, 0};
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
    if (!write_full(fd, request, 24) || !read_full(fd, reply, 24) || !read_full(fd, range, 24)) {
        close(fd);
        return 0;
    }
    tv.tv_sec = 0;
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
    channel *ch = calloc(1, sizeof(channel));
    ch->fd = fd;
    ch->alive = 1;
    ch->client = get_int(reply + 16);
    ch->capacity = get_int(reply + 20);
    ch->next = get_int(range + 8);
    ch->last = get_int(range + 12);
    if (ch->next == ch->client) ch->next++;
    pthread_mutex_init(&ch->wlock, NULL);
    pthread_cond_init(&ch->ranged, NULL);
    pthread_mutex_lock(&lock);
    ch->link = channels;
    channels = ch;
    pthread_mutex_unlock(&lock);
    pthread_create(&ch->reader, NULL, reader, ch);
    pthread_detach(ch->reader);
    return (int64_t)(intptr_t)ch;
}

EXPORT void Connection_attach(int64_t peer, int64_t sel)
{
    channel *ch = (channel *)(intptr_t)peer;
    pthread_mutex_lock(&lock);
    ch->sel = (selector *)(intptr_t)sel;
    if (ch->head) {
        ch->pending = 1;
        pthread_cond_broadcast(&ch->sel->ready);
    }
    pthread_mutex_unlock(&lock);
}

static void append(channel *ch, const void *data, int len)
{
    pthread_mutex_lock(&lock);
    if (ch->outlen + len > ch->outcap) {
        ch->outcap = (ch->outlen + len) * 2;
        ch->out = realloc(ch->out, ch->outcap);
    }
    memcpy(ch->out + ch->outlen, data, len);
    ch->outlen += len;
    pthread_mutex_unlock(&lock);
}

EXPORT void Connection_send(int64_t peer, const int8_t *msg, int ofs, int len)
{
    if (peer && msg && len > 0) append((channel *)(intptr_t)peer, msg + ofs, len);
}

EXPORT void Connection_sendDirect(int64_t peer, int64_t address, int len)
{
    if (peer && address && len > 0) append((channel *)(intptr_t)peer, (const void *)(intptr_t)address, len);
}

EXPORT int Connection_flush(int64_t peer)
{
    channel *ch = (channel *)(intptr_t)peer;
    if (!ch) return 0;
    pthread_mutex_lock(&ch->wlock);
    pthread_mutex_lock(&lock);
    char *data = ch->out;
    size_t len = ch->outlen;
    int fd = ch->fd, ok = ch->alive;
    ch->out = NULL;
    ch->outlen = ch->outcap = 0;
    pthread_mutex_unlock(&lock);
    if (ok && len) ok = write_full(fd, data, len);
    free(data);
    pthread_mutex_unlock(&ch->wlock);
    return ok;
}

/*
 * Mono cannot return a SAFEARRAY, so the C# side asks twice: with no buffer for the length of the
 * next message (0 when none is queued), then with a buffer of that length to take it.
 */
EXPORT int Connection_receive(int64_t peer, int8_t *buffer, int size)
{
    channel *ch = (channel *)(intptr_t)peer;
    int length = 0;
    if (!ch) return 0;
    pthread_mutex_lock(&lock);
    message *m = ch->head;
    if (m) {
        length = m->length;
        if (buffer && size >= length) {
            memcpy(buffer, m->data, length);
            ch->head = m->next;
            if (!ch->head) ch->tail = NULL;
            free(m);
        }
    }
    pthread_mutex_unlock(&lock);
    return length;
}

EXPORT int Connection_getNextHandle(int64_t peer)
{
    channel *ch = (channel *)(intptr_t)peer;
    if (!ch) return 0;
    pthread_mutex_lock(&lock);
    if (ch->next > ch->last && ch->alive) {
        char request[8] = {0};
        put_int(request, 110);
        put_int(request + 4, 2);
        ch->ranging = 1;
        pthread_mutex_unlock(&lock);
        append(ch, request, 8);
        Connection_flush(peer);
        pthread_mutex_lock(&lock);
        struct timespec until;
        clock_gettime(CLOCK_REALTIME, &until);
        until.tv_sec += 10;
        while (ch->ranging && pthread_cond_timedwait(&ch->ranged, &lock, &until) == 0) {}
    }
    int handle = ch->next++;
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int Connection_getCapacity(int64_t peer)
{
    channel *ch = (channel *)(intptr_t)peer;
    return ch ? ch->capacity : 0;
}

EXPORT int Connection_getClientHandle(int64_t peer)
{
    channel *ch = (channel *)(intptr_t)peer;
    return ch ? ch->client : 0;
}

EXPORT void Connection_destroy(int64_t peer)
{
    channel *ch = (channel *)(intptr_t)peer;
    if (!ch || peer == -1) return;
    pthread_mutex_lock(&lock);
    ch->alive = 0;
    shutdown(ch->fd, SHUT_RDWR);
    while (ch->head) {
        message *m = ch->head;
        ch->head = m->next;
        free(m);
    }
    ch->tail = NULL;
    ch->sel = NULL;
    pthread_mutex_unlock(&lock);
}

/* ---- server processes ------------------------------------------------------------------- */

typedef struct process {
    pid_t pid;
    int done, code;
} process;

static int exit_code(process *p)
{
    int status;
    if (!p->done && waitpid(p->pid, &status, WNOHANG) == p->pid) {
        p->done = 1;
        p->code = WIFEXITED(status) ? (int8_t)WEXITSTATUS(status) : -1;
    }
    return p->done ? p->code : 0;
}

/* starts location/provider with the port and the options, and waits until it listens or ends */
EXPORT int64_t Connection_invoke(int port, const wchar16 *location, const wchar16 *provider, const wchar16 *extra, int debug)
{
    char *dir = ix_utf8(location), *exe = ix_utf8(provider), *opts = ix_utf8(extra);
    char *path = malloc(strlen(dir ? dir : ".") + strlen(exe ? exe : "") + 2);
    sprintf(path, "%s/%s", dir && dir[0] ? dir : ".", exe ? exe : "");
    char *line = malloc(strlen(opts ? opts : "") + 32);
    sprintf(line, "-port %d %s", port, opts ? opts : "");
    char **args = ix_split(line);
    process *p = calloc(1, sizeof(process));
    p->pid = ix_spawn(path, args, debug <= 0);
    if (p->pid < 0) { p->done = 1; p->code = -1; }
    for (int waited = 0; !p->done && port > 0 && waited < 400 && !ix_probe("127.0.0.1", port); waited++) {
        usleep(50000);
        exit_code(p);
    }
    ix_freev(args);
    free(line); free(path); free(dir); free(exe); free(opts);
    return (int64_t)(intptr_t)p;
}

EXPORT int Connection_getExitCode(int64_t handle)
{
    return handle ? exit_code((process *)(intptr_t)handle) : -1;
}

EXPORT void Connection_close(int64_t handle)
{
    if (handle) exit_code((process *)(intptr_t)handle);
}

EXPORT int Connection_isProcessRunning(const wchar16 *provider)
{
    char *name = ix_utf8(provider);
    int found = 0;
    DIR *proc = opendir("/proc");
    struct dirent *e;
    while (name && proc && !found && (e = readdir(proc))) {
        if (!isdigit((unsigned char)e->d_name[0]) || atoi(e->d_name) == getpid()) continue;
        char path[300], cmd[4096];
        snprintf(path, sizeof path, "/proc/%s/cmdline", e->d_name);
        int fd = open(path, O_RDONLY);
        if (fd < 0) continue;
        ssize_t n = read(fd, cmd, sizeof cmd - 1);
        close(fd);
        if (n <= 0) continue;
        cmd[n] = 0;
        /* the runtime and its first argument: the program */
        for (char *arg = cmd; arg < cmd + n && !found; arg += strlen(arg) + 1) {
            char *base = strrchr(arg, '/');
            found = !strcasecmp(base ? base + 1 : arg, name);
            if (arg != cmd) break;
        }
    }
    if (proc) closedir(proc);
    free(name);
    return found;
}

EXPORT int Connection_pester(void)
{
    return 0;
}

EXPORT wchar16 *Connection_nigetToolkitPath(void)
{
    return ix_utf16(ix_libdir());
}

EXPORT wchar16 *Connection_getTempPath(void)
{
    const char *tmp = getenv("TMPDIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/", tmp && tmp[0] ? tmp : "/tmp");
    return ix_utf16(path);
}

/* ---- selector ----------------------------------------------------------------------------- */

EXPORT int64_t Selector_create(void)
{
    selector *s = calloc(1, sizeof(selector));
    pthread_cond_init(&s->ready, NULL);
    return (int64_t)(intptr_t)s;
}

EXPORT int64_t Selector_select(int64_t handle)
{
    selector *s = (selector *)(intptr_t)handle;
    pthread_mutex_lock(&lock);
    for (;;) {
        for (channel *ch = channels; ch; ch = ch->link)
            if (ch->sel == s && ch->pending) {
                ch->pending = 0;
                pthread_mutex_unlock(&lock);
                return (int64_t)(intptr_t)ch;
            }
        if (s->destroyed) break;
        pthread_cond_wait(&s->ready, &lock);
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT void Selector_destroy(int64_t handle)
{
    selector *s = (selector *)(intptr_t)handle;
    pthread_mutex_lock(&lock);
    s->destroyed = 1;
    pthread_cond_broadcast(&s->ready);
    pthread_mutex_unlock(&lock);
}

/* ---- client identity ---------------------------------------------------------------------- */

EXPORT wchar16 *Client_getUserName(void)
{
    struct passwd *pw = getpwuid(getuid());
    const char *user = pw ? pw->pw_name : getenv("USER");
    return ix_utf16(user ? user : "");
}

EXPORT wchar16 *Client_getProcessId(void)
{
    char pid[16];
    snprintf(pid, sizeof pid, "%d", (int)getpid());
    return ix_utf16(pid);
}

/* ---- in-process engine: the imaging server stand-in, run for the client's lifetime --------- */

EXPORT int64_t ImagingEngineCallback_create(void (*advise)(void))
{
    return (int64_t)(intptr_t)advise;
}

#define ENGINE_FORK_ERROR ((int)0xffff0bcd)
#define ENGINE_FATAL ((int)0xffff0bd1)

EXPORT int ImagingEngine_nimain(const char *path, const char *args, int64_t callback)
{
    (void)path;
    char exe[4096];
    snprintf(exe, sizeof exe, "%s/prserver.exe", ix_libdir());
    char **argv = ix_split(args);
    int port = 0;
    for (char **a = argv; *a; a++)
        if (!strcmp(*a, "-port") && a[1]) port = atoi(a[1]);
    process p = {0};
    p.pid = ix_spawn(exe, argv, 1);
    ix_freev(argv);
    if (p.pid < 0) return ENGINE_FORK_ERROR;
    while (!p.done && !ix_probe("127.0.0.1", port)) {
        usleep(50000);
        exit_code(&p);
    }
    if (!p.done && callback) ((void (*)(void))(intptr_t)callback)();
    while (!p.done) {
        usleep(200000);
        exit_code(&p);
    }
    return p.code == 0 ? 0 : ENGINE_FATAL;
}

/* ---- window proxies: a server window bound to a client window handle ---------------------- */

typedef struct winproxy {
    int64_t connection;
    int handle, window, updating;
} winproxy;

EXPORT int64_t WinProxy_create(int64_t connection, int handle, int window)
{
    if (!connection || !window) return 0;
    winproxy *w = calloc(1, sizeof(winproxy));
    w->connection = connection;
    w->handle = handle;
    w->window = window;
    return (int64_t)(intptr_t)w;
}

EXPORT void WinProxy_begin_update(int64_t thunk) { if (thunk) ((winproxy *)(intptr_t)thunk)->updating++; }
EXPORT void WinProxy_end_update(int64_t thunk) { if (thunk) ((winproxy *)(intptr_t)thunk)->updating--; }
EXPORT void WinProxy_dispose(int64_t thunk) { if (thunk) ((winproxy *)(intptr_t)thunk)->window = 0; }
EXPORT void WinProxy_destroy(int64_t thunk) { free((void *)(intptr_t)thunk); }

/* ---- file mappings (MappedPool): one mapping per window, never pooled --------------------- */

typedef struct mapping {
    char *base;
    size_t length;
    int64_t delta;
    int64_t size;
} mapping;

EXPORT int64_t Mapping_create(const wchar16 *file, int64_t ofs, int length)
{
    char *name = ix_utf8(file);
    int fd = name ? open(name, O_RDWR) : -1;
    if (fd < 0 && name) fd = open(name, O_RDONLY);
    free(name);
    if (fd < 0) return 0;
    long page = sysconf(_SC_PAGESIZE);
    int64_t aligned = ofs / page * page;
    mapping *m = calloc(1, sizeof(mapping));
    m->delta = ofs - aligned;
    m->size = length;
    m->length = (size_t)(length + m->delta);
    m->base = mmap(NULL, m->length, PROT_READ | PROT_WRITE, MAP_SHARED, fd, aligned);
    if (m->base == MAP_FAILED) m->base = mmap(NULL, m->length, PROT_READ, MAP_SHARED, fd, aligned);
    close(fd);
    if (m->base == MAP_FAILED) { free(m); return 0; }
    return (int64_t)(intptr_t)m;
}

EXPORT int64_t Mapping_address(int64_t peer) { return peer ? (int64_t)(intptr_t)((mapping *)(intptr_t)peer)->base : 0; }
EXPORT int64_t Mapping_size(int64_t peer) { return peer ? ((mapping *)(intptr_t)peer)->size : 0; }
EXPORT int64_t Mapping_offset(int64_t peer) { return peer ? ((mapping *)(intptr_t)peer)->delta : 0; }
EXPORT int Mapping_pooled(int64_t peer) { (void)peer; return 0; }

EXPORT void Mapping_destroy(int64_t peer)
{
    mapping *m = (mapping *)(intptr_t)peer;
    if (!m) return;
    munmap(m->base, m->length);
    free(m);
}

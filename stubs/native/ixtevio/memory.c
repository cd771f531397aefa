/*
 * Stands in for ixtevio.dll: native memory for lornevia.toolkit.utility.LocalMarshal (cursor
 * buffers of C-layout values), lornevia.toolkit.PageFile (named shared memory, kept as files in
 * /dev/shm) and lornevia.toolkit.Postmaster / PostmasterImpl (a short native wait; a window
 * message posted to the postmaster's hidden window through the runtime's own window system).
 */
#define _GNU_SOURCE
#include "ixtevio.h"
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/resource.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include <dlfcn.h>

/* ---- LocalMarshal ------------------------------------------------------------------------- */

/* a value buffer: values are read and written in turn, each at its natural C alignment */
typedef struct lmbuffer {
    char *base;
    int size, pos, owned, grows;
} lmbuffer;

static lmbuffer *lm_new(char *base, int size, int owned, int grows)
{
    lmbuffer *b = calloc(1, sizeof(lmbuffer));
    b->base = base;
    b->size = size;
    b->owned = owned;
    b->grows = grows;
    return b;
}

static int lm_pad(int offset, int align) { return (offset + align - 1) / align * align; }

/* the address of the next value of the given size, growing a write buffer that may grow */
static char *lm_at(int64_t handle, int size)
{
    lmbuffer *b = (lmbuffer *)(intptr_t)handle;
    int at = lm_pad(b->pos, size);
    if (at + size > b->size && b->grows) {
        int cap = (at + size) * 2;
        b->base = realloc(b->base, cap);
        memset(b->base + b->size, 0, cap - b->size);
        b->size = cap;
    }
    b->pos = at + size;
    return b->base + at;
}

EXPORT int64_t LocalMarshal_getReadBuffer(int size) { return (int64_t)(intptr_t)lm_new(calloc(1, size > 0 ? size : 1), size, 1, 0); }
EXPORT int64_t LocalMarshal_wrapReadBuffer(int64_t buffer, int size) { return (int64_t)(intptr_t)lm_new((char *)(intptr_t)buffer, size, 0, 0); }
EXPORT int64_t LocalMarshal_getWriteBuffer(void) { return (int64_t)(intptr_t)lm_new(calloc(1, 64), 64, 1, 1); }
EXPORT int64_t LocalMarshal_wrapWriteBuffer(int64_t buffer, int size) { return (int64_t)(intptr_t)lm_new((char *)(intptr_t)buffer, size, 0, 0); }

EXPORT int64_t LocalMarshal_getReadBufferFromArray(const int8_t *array, int size)
{
    char *copy = malloc(size > 0 ? size : 1);
    if (size > 0) memcpy(copy, array, size);
    return (int64_t)(intptr_t)lm_new(copy, size, 1, 0);
}

EXPORT int64_t LocalMarshal_getReadBufferFromWriteBuffer(int64_t writer)
{
    lmbuffer *w = (lmbuffer *)(intptr_t)writer;
    return (int64_t)(intptr_t)lm_new(w->base, w->pos, 0, 0);
}

EXPORT int64_t LocalMarshal_getReadBufferAddress(int64_t b) { return (int64_t)(intptr_t)((lmbuffer *)(intptr_t)b)->base; }
EXPORT int64_t LocalMarshal_getWriteBufferAddress(int64_t b) { return (int64_t)(intptr_t)((lmbuffer *)(intptr_t)b)->base; }

static void lm_release(int64_t handle)
{
    lmbuffer *b = (lmbuffer *)(intptr_t)handle;
    if (!b) return;
    if (b->owned) free(b->base);
    free(b);
}

EXPORT void LocalMarshal_releaseReadBuffer(int64_t b) { lm_release(b); }
EXPORT void LocalMarshal_releaseWriteBuffer(int64_t b) { lm_release(b); }

#define LM_TYPE(name, ctype, ret)                                                                   \
    EXPORT ret LocalMarshal_get_1##name(int64_t b) { ctype v; memcpy(&v, lm_at(b, sizeof v), sizeof v); return (ret)v; } \
    EXPORT void LocalMarshal_put_1##name(int64_t b, ret v) { ctype c = (ctype)v; memcpy(lm_at(b, sizeof c), &c, sizeof c); } \
    EXPORT int LocalMarshal_getPad_1##name(int offset) { return lm_pad(offset, sizeof(ctype)); } \
    EXPORT int LocalMarshal_size_1##name(void) { return sizeof(ctype); }

LM_TYPE(jchar, uint16_t, uint16_t)
LM_TYPE(jbyte, int8_t, int8_t)
LM_TYPE(jshort, int16_t, int16_t)
LM_TYPE(jint, int32_t, int32_t)
LM_TYPE(jlong, int64_t, int64_t)
LM_TYPE(long_1long, long long, int64_t)
LM_TYPE(jfloat, float, float)
LM_TYPE(jdouble, double, double)
LM_TYPE(pointer, void *, int64_t)

EXPORT void LocalMarshal_moveMemory(int64_t source, int64_t dest, int64_t size)
{
    if (size > 0) memmove((void *)(intptr_t)dest, (const void *)(intptr_t)source, (size_t)size);
}

EXPORT void LocalMarshal_setMemory(int64_t dest, int8_t value, int64_t size)
{
    if (size > 0) memset((void *)(intptr_t)dest, value, (size_t)size);
}

EXPORT int64_t LocalMarshal_searchMemory(int64_t source, int8_t value, int64_t size)
{
    const char *p = size > 0 ? memchr((const void *)(intptr_t)source, value, (size_t)size) : NULL;
    return p ? (int64_t)(intptr_t)p : 0;
}

EXPORT int LocalMarshal_compareMemory(int64_t one, int64_t two, int64_t size)
{
    return size > 0 ? memcmp((const void *)(intptr_t)one, (const void *)(intptr_t)two, (size_t)size) : 0;
}

/* ---- PageFile ------------------------------------------------------------------------------ */

static __thread char pf_error[256];
static pthread_mutex_t views_lock = PTHREAD_MUTEX_INITIALIZER;
typedef struct view { struct view *next; void *address; size_t length; } view;
static view *views;

/* a mapping name as a file of /dev/shm: its separators become '_' */
static char *pf_path(const char *name)
{
    char *path = malloc(strlen(name) + 16), *p;
    sprintf(path, "/dev/shm/ix.%s", name);
    for (p = path + 9; *p; p++)
        if (*p == '/' || *p == '\\' || *p == ':') *p = '_';
    return path;
}

static int64_t pf_handle(int fd, const char *what)
{
    if (fd >= 0) return fd + 1;
    snprintf(pf_error, sizeof pf_error, "%s: %s", what, strerror(errno));
    return 0;
}

EXPORT int64_t PageFile_nicreatemapping(const wchar16 *name, int64_t size)
{
    char *n = ix_utf8(name), *path = pf_path(n ? n : "");
    int fd = open(path, O_RDWR | O_CREAT | O_EXCL, 0600);
    if (fd >= 0 && ftruncate(fd, size) != 0) { close(fd); unlink(path); fd = -1; }
    int64_t h = pf_handle(fd, "create mapping");
    free(path); free(n);
    return h;
}

EXPORT int64_t PageFile_niopenmapping(const wchar16 *name, int access)
{
    char *n = ix_utf8(name), *path = pf_path(n ? n : "");
    int64_t h = pf_handle(open(path, access ? O_RDWR : O_RDONLY), "open mapping");
    free(path); free(n);
    return h;
}

EXPORT void PageFile_niclosehandle(int64_t handle)
{
    if (handle > 0) close((int)handle - 1);
}

EXPORT int64_t PageFile_nimapview(int64_t handle, int64_t offset, int64_t length)
{
    int fd = (int)handle - 1, prot = PROT_READ | PROT_WRITE;
    int flags = fcntl(fd, F_GETFL);
    if (flags >= 0 && (flags & O_ACCMODE) == O_RDONLY) prot = PROT_READ;
    void *address = mmap(NULL, (size_t)length, prot, MAP_SHARED, fd, offset);
    if (address == MAP_FAILED) {
        snprintf(pf_error, sizeof pf_error, "map view: %s", strerror(errno));
        return 0;
    }
    view *v = malloc(sizeof(view));
    v->address = address;
    v->length = (size_t)length;
    pthread_mutex_lock(&views_lock);
    v->next = views;
    views = v;
    pthread_mutex_unlock(&views_lock);
    return (int64_t)(intptr_t)address;
}

EXPORT void PageFile_niunmapview(int64_t address)
{
    pthread_mutex_lock(&views_lock);
    for (view **p = &views; *p; p = &(*p)->next)
        if ((*p)->address == (void *)(intptr_t)address) {
            view *v = *p;
            *p = v->next;
            munmap(v->address, v->length);
            free(v);
            break;
        }
    pthread_mutex_unlock(&views_lock);
}

EXPORT wchar16 *PageFile_niunique(void)
{
    unsigned char b[16];
    int fd = open("/dev/urandom", O_RDONLY);
    if (fd < 0 || read(fd, b, 16) != 16) {
        for (int i = 0; i < 16; i++) b[i] = (unsigned char)(rand() ^ time(NULL) >> i);
    }
    if (fd >= 0) close(fd);
    b[6] = (b[6] & 0x0F) | 0x40;
    b[8] = (b[8] & 0x3F) | 0x80;
    char text[40];
    snprintf(text, sizeof text, "%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x",
             b[0], b[1], b[2], b[3], b[4], b[5], b[6], b[7], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15]);
    return ix_bstr(text);
}

EXPORT wchar16 *PageFile_nierror(void) { return ix_bstr(pf_error); }
EXPORT int PageFile_niaddressing(void) { return (int)(sizeof(void *) * 8); }
EXPORT int PageFile_nigranularity(void) { return 65536; }
EXPORT int PageFile_nipagesize(void) { return (int)sysconf(_SC_PAGESIZE); }
EXPORT int64_t PageFile_niphysmax(void) { return (int64_t)sysconf(_SC_PHYS_PAGES) * sysconf(_SC_PAGESIZE); }

EXPORT int64_t PageFile_nivirtmax(void)
{
    struct rlimit r;
    if (getrlimit(RLIMIT_AS, &r) == 0 && r.rlim_cur != RLIM_INFINITY) return (int64_t)r.rlim_cur;
    return (int64_t)1 << 47;
}

/* the memory the imaging server may budget: physical memory, and the free address space */
EXPORT int64_t ImagingConnection_getPhysicalMemory(void) { return PageFile_niphysmax(); }
EXPORT int64_t ImagingConnection_getVirtualMemory(void) { return PageFile_nivirtmax(); }

/* ---- Postmaster ------------------------------------------------------------------------------ */

EXPORT void Postmaster_milliwait(void)
{
    usleep(1000);
}

/* The notifier of runtimes before version 2: a native post calls the delegate on a thread of its own. */
typedef void (*post_delegate)(void *gch);
typedef struct postwindow { post_delegate poster; } postwindow;
typedef struct posting { post_delegate poster; void *gch; } posting;

static void *post_run(void *arg)
{
    posting *p = arg;
    p->poster(p->gch);
    free(p);
    return NULL;
}

EXPORT int64_t PostWindow_create(post_delegate poster)
{
    postwindow *w = calloc(1, sizeof(postwindow));
    w->poster = poster;
    return (int64_t)(intptr_t)w;
}

EXPORT void PostWindow_post(int64_t peer, void *gch)
{
    postwindow *w = (postwindow *)(intptr_t)peer;
    posting *p = malloc(sizeof(posting));
    pthread_t t;
    p->poster = w->poster;
    p->gch = gch;
    if (pthread_create(&t, NULL, post_run, p) == 0) pthread_detach(t); else free(p);
}

EXPORT void PostWindow_dispose(int64_t peer)
{
    free((void *)(intptr_t)peer);
}

/*
 * Posts a window message to a window of this process. The windows are those of the runtime's
 * System.Windows.Forms, so the message goes through its window system (XplatUI.PostMessage),
 * reached through the runtime's embedding interface.
 */
typedef void *(*fn_ptr)();
EXPORT int PostWindow_postWM(void *hwnd, int msg)
{
    static void *method;
    static fn_ptr attach, domain, current, invoke;
    if (!method) {
        fn_ptr loaded = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_assembly_loaded");
        fn_ptr image_of = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
        fn_ptr class_of = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_class_from_name");
        fn_ptr method_of = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
        attach = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_thread_attach");
        domain = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_get_root_domain");
        current = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_domain_get");
        invoke = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
        if (!loaded || !image_of || !class_of || !method_of || !attach || !domain || !current || !invoke) return 0;
        fn_ptr name_of = (fn_ptr)dlsym(RTLD_DEFAULT, "mono_assembly_name_new");
        void *aname = name_of ? name_of("System.Windows.Forms") : NULL;
        void *assembly = aname ? loaded(aname) : NULL;
        void *klass = assembly ? class_of(image_of(assembly), "System.Windows.Forms", "XplatUI") : NULL;
        method = klass ? method_of(klass, "PostMessage", 4) : NULL;
        if (!method) return 0;
    }
    /* a thread of the runtime keeps its application domain; any other thread joins the root one */
    if (!current()) attach(domain());
    void *wparam = NULL, *lparam = NULL;
    void *args[4] = { &hwnd, &msg, &wparam, &lparam };
    void *exception = NULL;
    invoke(method, NULL, args, &exception);
    return exception == NULL;
}

/*
 * Stands in for ixtevio.dll, the product's native helper library (see the files beside this one).
 * Shared declarations of the stand-in.
 *
 * Marshalling as Mono does it: a C# long is int64_t, a bool is a 4-byte int, an Ansi string is a
 * UTF-8 char*, a Unicode string a NUL-terminated UTF-16 unit array; a returned string is malloc'd
 * (Mono frees it), a returned BSTR is malloc'd with its byte length in the 4 bytes before it.
 */
#ifndef IXTEVIO_H
#define IXTEVIO_H

#include <stdint.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16;

/* strings.c */
char *ix_utf8(const wchar16 *s);                 /* UTF-16 -> malloc'd UTF-8 (NULL for NULL) */
wchar16 *ix_utf16(const char *s);                /* UTF-8 -> malloc'd UTF-16 (Mono frees it) */
char *ix_strdup(const char *s);                  /* malloc'd copy for an Ansi string return */
wchar16 *ix_bstr(const char *s);                 /* UTF-8 -> BSTR */
const char *ix_libdir(void);                     /* folder holding this library (the output folder) */
const char *ix_runtime(void);                    /* the runtime executing this process (mono) */
int ix_spawn(const char *exe, char *const *args, int quiet);  /* starts "runtime exe args", pid or -1 */
char **ix_split(const char *options);            /* command line split on blanks, quotes kept together */
void ix_freev(char **v);
int ix_probe(const char *host, int port);        /* 1 when host:port accepts a TCP connection */

#endif

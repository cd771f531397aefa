/* Stands in for kernel32.dll's GetPrivateProfileString, which the installer's Bootstrap imports to
   read its settings file (an INI file: [section] lines, key=value lines, ';' comments). Section
   and key match without regard to case; the value is trimmed and loses one pair of enclosing
   quotes. The value (or the default when the file, section or key is missing) is copied, cut to
   size - 1 characters, and its length returned. Strings come as UTF-8 (CharSet.Ansi). */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

static int copy(char *out, int size, const char *value)
{
    int n = (int)strlen(value);
    if (size <= 0)
        return 0;
    if (n > size - 1)
        n = size - 1;
    memcpy(out, value, n);
    out[n] = 0;
    return n;
}

int GetPrivateProfileString(const char *app, const char *key, const char *def, char *out, int size, const char *file)
{
    char line[4096];
    int in = 0;
    FILE *f = file ? fopen(file, "r") : 0;
    if (f && app && key) {
        while (fgets(line, sizeof line, f)) {
            char *s = trim(line), *eq;
            if (*s == ';' || *s == 0)
                continue;
            if (*s == '[') {
                char *end = strchr(s, ']');
                if (end)
                    *end = 0;
                in = strcasecmp(trim(s + 1), app) == 0;
                continue;
            }
            eq = strchr(s, '=');
            if (!in || !eq)
                continue;
            *eq = 0;
            if (strcasecmp(trim(s), key) == 0) {
                char *v = trim(eq + 1);
                size_t n = strlen(v);
                if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) {
                    v[n - 1] = 0;
                    v++;
                }
                fclose(f);
                return copy(out, size, v);
            }
        }
    }
    if (f)
        fclose(f);
    return copy(out, size, def ? def : "");
}

/*
 * Stands in for IAGLicense.dll: the licence manager behind
 * Lornevia.Segmentation.Framework.TalvetroLicense (_create_licence, _acquire_license,
 * _is_acquired, _release_license). No licence is held: every acquire is refused, so a
 * handle never becomes acquired.
 */
#include <stdlib.h>

typedef struct { int acquired; } License;

License *_create_licence(void)
{
    return calloc(1, sizeof(License));
}

void _acquire_license(License *license, const char *name, int major, int minor)
{
    (void)name; (void)major; (void)minor;
    license->acquired = 0;
}

unsigned char _is_acquired(License *license)
{
    return license->acquired != 0;
}

void _release_license(License *license)
{
    free(license);
}

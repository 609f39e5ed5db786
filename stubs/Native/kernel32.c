/* Stand-in for Windows' kernel32: LoadLibrary turns the path's backslashes into slashes and opens the
   library with dlopen, giving NULL where it can't. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *fileName)
{
    char *path = strdup(fileName);
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    void *handle = dlopen(path, RTLD_NOW | RTLD_GLOBAL);
    free(path);
    return handle;
}

/* Stand-in for the kernel32 loader calls of the provider (LoadLibrary, GetProcAddress,
 * FreeLibrary) over dlopen, dlsym and dlclose. NVMESelfTest.dll.config maps kernel32.dll here
 * under Mono. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *path)
{
    char *unixPath = strdup(path);
    for (char *c = unixPath; *c; c++)
        if (*c == '\\')
            *c = '/';
    void *module = dlopen(unixPath, RTLD_NOW | RTLD_LOCAL);
    free(unixPath);
    return module;
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}

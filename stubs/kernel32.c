/* Stand-in for kernel32 and ntdll, which these machines lack: the calls OSVersionInfo makes.
   RtlGetVersion reads uname's release; GetSystemDefaultLCID maps LC_ALL, else LANG, to an LCID. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/utsname.h>

/* The head of OSVERSIONINFOEX; the rest is left as the caller gave it. */
typedef struct { int size, major, minor, build; } OSVERSIONINFOEX;

static char ntdll;

static int RtlGetVersion(OSVERSIONINFOEX *info)
{
    struct utsname name;
    if (uname(&name) != 0)
        return -1;
    sscanf(name.release, "%d.%d.%d", &info->major, &info->minor, &info->build);
    return 0;
}

void *LoadLibrary(const char *libraryName)
{
    return strcmp(libraryName, "ntdll") == 0 ? &ntdll : NULL;
}

void *GetProcAddress(void *module, const char *procedureName)
{
    return module == &ntdll && strcmp(procedureName, "RtlGetVersion") == 0 ? (void *) RtlGetVersion : NULL;
}

int FreeLibrary(void *module)
{
    return module == &ntdll;
}

static const struct { const char *name; unsigned int lcid; } locales[] = {
    { "en_US", 0x0409 }, { "en_GB", 0x0809 }, { "de_DE", 0x0407 }, { "de_AT", 0x0C07 }, { "de_CH", 0x0807 },
    { "fr_FR", 0x040C }, { "es_ES", 0x0C0A }, { "it_IT", 0x0410 }, { "nl_NL", 0x0413 }, { "pt_BR", 0x0416 },
    { "pl_PL", 0x0415 }, { "ru_RU", 0x0419 }, { "ja_JP", 0x0411 }, { "zh_CN", 0x0804 },
};

unsigned int GetSystemDefaultLCID(void)
{
    const char *locale = getenv("LC_ALL");
    if (locale == NULL || *locale == '\0')
        locale = getenv("LANG");
    if (locale == NULL)
        return 0;
    for (size_t i = 0; i < sizeof locales / sizeof locales[0]; i++)
    {
        size_t length = strlen(locales[i].name);
        if (strncmp(locale, locales[i].name, length) == 0 && (locale[length] == '\0' || locale[length] == '.' || locale[length] == '@'))
            return locales[i].lcid;
    }
    return 0;
}

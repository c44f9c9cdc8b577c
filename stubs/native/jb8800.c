/* Stand-in for the handset's library JB8800.dll (built as libJB8800.so, where Mono looks for it).
 * The handset's memory is the folder that the environment variable JB8800_HANDSET names:
 * no such folder means no handset is attached. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define NO_HANDSET 119
#define READY 0

static const char *handset(void)
{
    const char *folder = getenv("JB8800_HANDSET");
    struct stat st;
    return folder && stat(folder, &st) == 0 && S_ISDIR(st.st_mode) ? folder : NULL;
}

/* The handset keeps a file under the name that the PC's path ends with ('\' or '/' separated). */
static int memory_path(const char *pfile, char *out, size_t size)
{
    const char *folder = handset();
    const char *name = pfile;
    for (const char *p = pfile; *p; p++)
        if (*p == '\\' || *p == '/')
            name = p + 1;
    return folder && snprintf(out, size, "%s/%s", folder, name) < (int)size;
}

static int copy(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    char buffer[4096];
    size_t n;
    int ok = out != NULL;
    while (ok && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
        ok = fwrite(buffer, 1, n, out) == n;
    ok = ok && !ferror(in);
    if (out && fclose(out) != 0)
        ok = 0;
    if (in)
        fclose(in);
    return ok;
}

int hs_state(int port)
{
    (void)port;
    return handset() ? READY : NO_HANDSET;
}

/* PC -> handset: 1 when the file at pfile now lies in the handset's memory, else 0. */
int downfile(int port, const char *pfile)
{
    char target[4096];
    (void)port;
    return memory_path(pfile, target, sizeof target) && copy(pfile, target);
}

/* Handset -> PC: 1 when the handset's file was written to pfile, 0 when it holds none. */
int upfile(int port, const char *pfile)
{
    char source[4096];
    (void)port;
    return memory_path(pfile, source, sizeof source) && copy(source, pfile);
}

/*
 * Stand-in for Windows' mpr.dll, built to libmpr.so so that Mono's [DllImport("mpr.dll")] finds it.
 * Only the three calls the program makes are here. Mapped drives are kept in a plain text file,
 * one "X:<tab>\\server\share" line a drive, at the path in MPR_DRIVES_FILE (default:
 * mpr_drives.txt in the working folder). Strings cross the boundary as UTF-16, as on Windows.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

#define NO_ERROR 0
#define ERROR_ALREADY_ASSIGNED 85
#define ERROR_MORE_DATA 234
#define ERROR_BAD_DEVICE 1200
#define ERROR_NOT_CONNECTED 2250
#define ERROR_OPEN_FILES 2401
#define MAX_DRIVES 26
#define MAX_TEXT 1024

typedef struct {
    uint32_t dwScope, dwType, dwDisplayType, dwUsage;
    const uint16_t *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCEW;

typedef struct { char local[3]; char remote[MAX_TEXT]; } Mapping;

static const char *drives_file(void)
{
    const char *path = getenv("MPR_DRIVES_FILE");
    return (path && *path) ? path : "mpr_drives.txt";
}

/* UTF-16 to UTF-8, one code unit at a time. */
static void to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        uint16_t c = *in;
        if (c < 0x80) { out[n++] = (char)c; }
        else if (c < 0x800) { out[n++] = (char)(0xC0 | (c >> 6)); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xE0 | (c >> 12)); out[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

/* UTF-8 to UTF-16; returns the number of code units written, without the terminator. */
static size_t to_utf16(const char *in, uint16_t *out, size_t size)
{
    size_t n = 0;
    const unsigned char *s = (const unsigned char *)in;
    while (*s) {
        uint16_t c;
        if (*s < 0x80) { c = *s++; }
        else if (*s < 0xE0) { c = (uint16_t)(((s[0] & 0x1F) << 6) | (s[1] & 0x3F)); s += 2; }
        else { c = (uint16_t)(((s[0] & 0x0F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F)); s += 3; }
        if (out && n + 1 < size) { out[n] = c; }
        n++;
    }
    if (out && size > 0) { out[n < size ? n : size - 1] = 0; }
    return n;
}

/* A drive is a letter and a colon; it is kept upper case, as Windows treats letters alike. */
static int drive_name(const uint16_t *name, char *drive)
{
    if (!name || name[0] > 0x7F || !isalpha(name[0]) || name[1] != ':' || name[2] != 0) { return 0; }
    drive[0] = (char)toupper(name[0]); drive[1] = ':'; drive[2] = 0;
    return 1;
}

static int load(Mapping *maps)
{
    int count = 0;
    char line[MAX_TEXT + 8];
    FILE *f = fopen(drives_file(), "r");
    if (!f) { return 0; }
    while (count < MAX_DRIVES && fgets(line, sizeof line, f)) {
        char *tab = strchr(line, '\t');
        if (!tab || tab - line != 2) { continue; }
        line[strcspn(line, "\r\n")] = 0;
        memcpy(maps[count].local, line, 2); maps[count].local[2] = 0;
        snprintf(maps[count].remote, MAX_TEXT, "%s", tab + 1);
        count++;
    }
    fclose(f);
    return count;
}

static uint32_t save(const Mapping *maps, int count)
{
    FILE *f = fopen(drives_file(), "w");
    if (!f) { return ERROR_OPEN_FILES; }
    for (int i = 0; i < count; i++) { fprintf(f, "%s\t%s\n", maps[i].local, maps[i].remote); }
    fclose(f);
    return NO_ERROR;
}

static int find(const Mapping *maps, int count, const char *drive)
{
    for (int i = 0; i < count; i++) { if (strcmp(maps[i].local, drive) == 0) { return i; } }
    return -1;
}

uint32_t WNetAddConnection2W(const NETRESOURCEW *resource, const uint16_t *password, const uint16_t *user, uint32_t flags)
{
    Mapping maps[MAX_DRIVES + 1];
    char drive[3];
    (void)password; (void)user; (void)flags;
    if (!resource || !drive_name(resource->lpLocalName, drive)) { return ERROR_BAD_DEVICE; }
    int count = load(maps);
    if (find(maps, count, drive) >= 0) { return ERROR_ALREADY_ASSIGNED; }
    memcpy(maps[count].local, drive, 3);
    to_utf8(resource->lpRemoteName, maps[count].remote, MAX_TEXT);
    return save(maps, count + 1);
}

uint32_t WNetCancelConnection2W(const uint16_t *name, uint32_t flags, int force)
{
    Mapping maps[MAX_DRIVES];
    char drive[3];
    (void)flags; (void)force;
    if (!drive_name(name, drive)) { return ERROR_NOT_CONNECTED; }
    int count = load(maps);
    int at = find(maps, count, drive);
    if (at < 0) { return ERROR_NOT_CONNECTED; }
    memmove(&maps[at], &maps[at + 1], (size_t)(count - at - 1) * sizeof(Mapping));
    return save(maps, count - 1);
}

uint32_t WNetGetConnectionW(const uint16_t *localName, uint16_t *remoteName, uint32_t *length)
{
    Mapping maps[MAX_DRIVES];
    char drive[3];
    if (!drive_name(localName, drive)) { return ERROR_BAD_DEVICE; }
    int count = load(maps);
    int at = find(maps, count, drive);
    if (at < 0) { return ERROR_NOT_CONNECTED; }
    size_t needed = to_utf16(maps[at].remote, NULL, 0) + 1;
    if (!length || *length < needed) {
        if (length) { *length = (uint32_t)needed; }
        return ERROR_MORE_DATA;
    }
    to_utf16(maps[at].remote, remoteName, *length);
    return NO_ERROR;
}

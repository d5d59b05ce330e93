/*
 * STAND-IN for the device FTP client SDK (FTPClientSDK.dll) that 016_FTPClientSdkServer imports.
 * There is no device here: the "device" is a local folder.
 *   FTP_STANDIN_ROOT     folder that holds the device's FTP files (required for any file call).
 *   FTP_STANDIN_HOME     device path of that folder as callers may spell it in absolute paths;
 *                        default "/root/vmtempfiles/ftp". "/a/b" and "<home>/a/b" are the same file.
 *   FTP_STANDIN_DEVICES  the devices FTP_Init finds, ';'-separated "address(id)" entries. An
 *                        address with a dot is reached by FTP_ConnectTCPIP, the others (boards)
 *                        by FTP_ConnectPCIE with their index among the boards. No fixed address.
 * User name and password are not checked (no sign-in service is rebuilt).
 * Every call does the real file work in that folder; codes are 0 or one of the FTP_E_* below.
 * StdCall is the platform default on Linux x64/arm64; C# bool arrives as a 4-byte int.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <grp.h>
#include <limits.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_INFO 260

#define FTP_OK          0
#define FTP_E_PARAM     ((int)0x80000001)
#define FTP_E_NOT_INIT  ((int)0x80000002)
#define FTP_E_CONNECT   ((int)0x80000003)
#define FTP_E_HANDLE    ((int)0x80000004)
#define FTP_E_NOT_FOUND ((int)0x80000005)
#define FTP_E_EXISTS    ((int)0x80000006)
#define FTP_E_IO        ((int)0x80000007)
#define FTP_E_BUFFER    ((int)0x80000008)
#define FTP_E_ABORTED   ((int)0x80000009)
#define FTP_E_NOT_EMPTY ((int)0x8000000A)

typedef void (*ProgressCallback)(double totalDown, double nowDown, double totalUp, double nowUp);

typedef struct { int32_t nFileMTime; double dFileSize; } FTP_FILE_INFO;

typedef struct {
    char FilePermission[MAX_INFO];
    int32_t cFileHardLink;
    char FileUser[MAX_INFO];
    char FileGroup[MAX_INFO];
    int32_t FileSize;
    char FileTime[MAX_INFO];
    char FileName[MAX_INFO];
} FTP_REMOTE_FILE_INFO;

typedef struct { FTP_REMOTE_FILE_INFO *FTPFileInfos; int32_t FileNum; } FTP_REMOTE_FILE_LIST_INFO;

typedef struct { int connected; volatile int abort; ProgressCallback cb; } Handle;

#define MAX_HANDLES 64
static Handle handles[MAX_HANDLES];
static int initialized;

/* ---- devices ---- */

/* Finds entry number `want` of the given kind (dotted address or board) or the entry whose
 * address is `addr`; returns 1 when found. */
static int find_device(int boards, unsigned want, const char *addr, unsigned *count)
{
    const char *list = getenv("FTP_STANDIN_DEVICES");
    unsigned n = 0, all = 0;
    int found = 0;
    if (list == NULL) { if (count) *count = 0; return 0; }
    char *copy = strdup(list), *save = NULL;
    for (char *e = strtok_r(copy, ";", &save); e; e = strtok_r(NULL, ";", &save)) {
        while (*e == ' ') e++;
        if (*e == '\0') continue;
        all++;
        char *paren = strchr(e, '(');
        if (paren) *paren = '\0';
        int dotted = strchr(e, '.') != NULL;
        if (addr != NULL) {
            if (dotted && strcmp(e, addr) == 0) found = 1;
        } else if (dotted == !boards) {
            if (n == want) found = 1;
            n++;
        }
    }
    free(copy);
    if (count) *count = all;
    return found;
}

EXPORT int FTP_Init(unsigned int *uDevCount)
{
    if (uDevCount == NULL) return FTP_E_PARAM;
    find_device(0, 0, "", uDevCount);
    initialized = 1;
    return FTP_OK;
}

EXPORT int FTP_DeInit(void)
{
    if (!initialized) return FTP_E_NOT_INIT;
    for (int i = 0; i < MAX_HANDLES; i++) handles[i].connected = 0;
    initialized = 0;
    return FTP_OK;
}

static int new_handle(void **out)
{
    for (int i = 0; i < MAX_HANDLES; i++)
        if (!handles[i].connected) {
            memset(&handles[i], 0, sizeof(Handle));
            handles[i].connected = 1;
            *out = &handles[i];
            return FTP_OK;
        }
    return FTP_E_CONNECT;
}

EXPORT int FTP_ConnectTCPIP(const char *host, unsigned int port, const char *user, const char *pw, void **h)
{
    (void)port; (void)user; (void)pw;
    if (host == NULL || h == NULL) return FTP_E_PARAM;
    if (!initialized) return FTP_E_NOT_INIT;
    if (!find_device(0, 0, host, NULL)) return FTP_E_CONNECT;
    return new_handle(h);
}

EXPORT int FTP_ConnectPCIE(unsigned int index, unsigned int port, const char *user, const char *pw, void **h)
{
    (void)port; (void)user; (void)pw;
    if (h == NULL) return FTP_E_PARAM;
    if (!initialized) return FTP_E_NOT_INIT;
    if (!find_device(1, index, NULL, NULL)) return FTP_E_CONNECT;
    return new_handle(h);
}

static Handle *get(void *h)
{
    Handle *p = (Handle *)h;
    if (p < handles || p >= handles + MAX_HANDLES || !p->connected || !initialized) return NULL;
    return p;
}

EXPORT int FTP_Disconnect(void *h)
{
    Handle *p = get(h);
    if (p == NULL) return FTP_E_HANDLE;
    p->connected = 0;
    return FTP_OK;
}

EXPORT int FTP_Abort(void *h)
{
    Handle *p = get(h);
    if (p == NULL) return FTP_E_HANDLE;
    p->abort = 1;
    return FTP_OK;
}

EXPORT int FTP_SetProgressCallback(void *h, ProgressCallback cb)
{
    Handle *p = get(h);
    if (p == NULL) return FTP_E_HANDLE;
    p->cb = cb;
    return FTP_OK;
}

/* ---- paths ---- */

/* Maps a device path to the local folder; drops a trailing '/'. Returns 0 or an error code. */
static int local_of(const char *remote, char *out)
{
    const char *root = getenv("FTP_STANDIN_ROOT");
    const char *home = getenv("FTP_STANDIN_HOME");
    if (home == NULL) home = "/root/vmtempfiles/ftp";
    if (root == NULL || *root == '\0' || remote == NULL) return FTP_E_PARAM;
    size_t hl = strlen(home);
    if (hl > 0 && strncmp(remote, home, hl) == 0 && (remote[hl] == '/' || remote[hl] == '\0'))
        remote += hl;
    while (*remote == '/') remote++;
    if (snprintf(out, PATH_MAX, "%s/%s", root, remote) >= PATH_MAX) return FTP_E_PARAM;
    size_t n = strlen(out);
    while (n > 1 && out[n - 1] == '/') out[--n] = '\0';
    return FTP_OK;
}

static int err_of(int e)
{
    if (e == ENOENT || e == ENOTDIR) return FTP_E_NOT_FOUND;
    if (e == EEXIST) return FTP_E_EXISTS;
    if (e == ENOTEMPTY) return FTP_E_NOT_EMPTY;
    return FTP_E_IO;
}

static int is_dir(const char *p)
{
    struct stat st;
    return stat(p, &st) == 0 && S_ISDIR(st.st_mode);
}

static int mkdirs(const char *path)
{
    char tmp[PATH_MAX];
    snprintf(tmp, sizeof tmp, "%s", path);
    for (char *s = tmp + 1; *s; s++)
        if (*s == '/') { *s = '\0'; mkdir(tmp, 0755); *s = '/'; }
    return (mkdir(tmp, 0755) == 0 || (errno == EEXIST && is_dir(tmp))) ? FTP_OK : err_of(errno);
}

/* ---- copying ---- */

static int copy_file(Handle *p, const char *from, const char *to, int cover, int upload)
{
    struct stat st;
    if (stat(from, &st) != 0) return err_of(errno);
    if (S_ISDIR(st.st_mode)) return FTP_E_PARAM;
    if (!cover && access(to, F_OK) == 0) return FTP_E_EXISTS;
    FILE *in = fopen(from, "rb");
    if (in == NULL) return err_of(errno);
    FILE *out = fopen(to, "wb");
    if (out == NULL) { int e = err_of(errno); fclose(in); return e; }
    char buf[65536];
    double total = (double)st.st_size, done = 0;
    int ret = FTP_OK;
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) {
        if (p->abort) { ret = FTP_E_ABORTED; break; }
        if (fwrite(buf, 1, n, out) != n) { ret = FTP_E_IO; break; }
        done += (double)n;
        if (p->cb) {
            if (upload) p->cb(0, 0, total, done);
            else p->cb(total, done, 0, 0);
        }
    }
    if (ferror(in)) ret = FTP_E_IO;
    fclose(in);
    if (fclose(out) != 0 && ret == FTP_OK) ret = FTP_E_IO;
    return ret;
}

static int copy_dir(Handle *p, const char *from, const char *to, int cover, int upload)
{
    if (!is_dir(from)) return FTP_E_NOT_FOUND;
    int ret = mkdirs(to);
    if (ret != FTP_OK) return ret;
    DIR *d = opendir(from);
    if (d == NULL) return err_of(errno);
    struct dirent *e;
    char a[PATH_MAX], b[PATH_MAX];
    while (ret == FTP_OK && (e = readdir(d)) != NULL) {
        if (strcmp(e->d_name, ".") == 0 || strcmp(e->d_name, "..") == 0) continue;
        snprintf(a, sizeof a, "%s/%s", from, e->d_name);
        snprintf(b, sizeof b, "%s/%s", to, e->d_name);
        ret = is_dir(a) ? copy_dir(p, a, b, cover, upload) : copy_file(p, a, b, cover, upload);
    }
    closedir(d);
    return ret;
}

static void strip_slash(char *s)
{
    size_t n = strlen(s);
    while (n > 1 && s[n - 1] == '/') s[--n] = '\0';
}

EXPORT int FTP_DownloadFile(void *h, const char *local, const char *remote, int bCover)
{
    Handle *p = get(h);
    char r[PATH_MAX];
    if (p == NULL) return FTP_E_HANDLE;
    if (local == NULL || local_of(remote, r) != FTP_OK) return FTP_E_PARAM;
    p->abort = 0;
    return copy_file(p, r, local, bCover, 0);
}

EXPORT int FTP_DownloadDir(void *h, const char *local, const char *remote, int bCover)
{
    Handle *p = get(h);
    char r[PATH_MAX], l[PATH_MAX];
    if (p == NULL) return FTP_E_HANDLE;
    if (local == NULL || local_of(remote, r) != FTP_OK) return FTP_E_PARAM;
    snprintf(l, sizeof l, "%s", local);
    strip_slash(l);
    p->abort = 0;
    return copy_dir(p, r, l, bCover, 0);
}

EXPORT int FTP_UploadFile(void *h, const char *local, const char *remote, int bCreatDir, int bCover)
{
    Handle *p = get(h);
    char r[PATH_MAX], parent[PATH_MAX];
    if (p == NULL) return FTP_E_HANDLE;
    if (local == NULL || local_of(remote, r) != FTP_OK) return FTP_E_PARAM;
    snprintf(parent, sizeof parent, "%s", r);
    char *slash = strrchr(parent, '/');
    if (slash != NULL && slash != parent) *slash = '\0';
    if (!is_dir(parent)) {
        if (!bCreatDir) return FTP_E_NOT_FOUND;
        int ret = mkdirs(parent);
        if (ret != FTP_OK) return ret;
    }
    p->abort = 0;
    return copy_file(p, local, r, bCover, 1);
}

EXPORT int FTP_UploadDir(void *h, const char *local, const char *remote, int bCover)
{
    Handle *p = get(h);
    char r[PATH_MAX], l[PATH_MAX];
    if (p == NULL) return FTP_E_HANDLE;
    if (local == NULL || local_of(remote, r) != FTP_OK) return FTP_E_PARAM;
    snprintf(l, sizeof l, "%s", local);
    strip_slash(l);
    p->abort = 0;
    return copy_dir(p, l, r, bCover, 1);
}

/* ---- single entries ---- */

EXPORT int FTP_CheckFileName(void *h, const char *remote, int *bExist)
{
    char r[PATH_MAX];
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (bExist == NULL || local_of(remote, r) != FTP_OK) return FTP_E_PARAM;
    *bExist = access(r, F_OK) == 0;
    return FTP_OK;
}

EXPORT int FTP_CreateDir(void *h, const char *dir)
{
    char r[PATH_MAX];
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (local_of(dir, r) != FTP_OK) return FTP_E_PARAM;
    return mkdir(r, 0755) == 0 ? FTP_OK : err_of(errno);
}

EXPORT int FTP_RemoveFile(void *h, const char *file)
{
    char r[PATH_MAX];
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (local_of(file, r) != FTP_OK) return FTP_E_PARAM;
    if (is_dir(r)) return FTP_E_PARAM;
    return unlink(r) == 0 ? FTP_OK : err_of(errno);
}

static int remove_tree(const char *path)
{
    if (!is_dir(path)) return unlink(path) == 0 ? FTP_OK : err_of(errno);
    DIR *d = opendir(path);
    if (d == NULL) return err_of(errno);
    struct dirent *e;
    char a[PATH_MAX];
    int ret = FTP_OK;
    while (ret == FTP_OK && (e = readdir(d)) != NULL) {
        if (strcmp(e->d_name, ".") == 0 || strcmp(e->d_name, "..") == 0) continue;
        snprintf(a, sizeof a, "%s/%s", path, e->d_name);
        ret = remove_tree(a);
    }
    closedir(d);
    if (ret != FTP_OK) return ret;
    return rmdir(path) == 0 ? FTP_OK : err_of(errno);
}

EXPORT int FTP_RemoveDir(void *h, const char *dir, int bOnlyEmptyDir)
{
    char r[PATH_MAX];
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (local_of(dir, r) != FTP_OK) return FTP_E_PARAM;
    if (!is_dir(r)) return FTP_E_NOT_FOUND;
    if (bOnlyEmptyDir) return rmdir(r) == 0 ? FTP_OK : err_of(errno);
    return remove_tree(r);
}

EXPORT int FTP_Rename(void *h, const char *oldName, const char *newName)
{
    char a[PATH_MAX], b[PATH_MAX];
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (local_of(oldName, a) != FTP_OK || local_of(newName, b) != FTP_OK) return FTP_E_PARAM;
    if (access(a, F_OK) != 0) return FTP_E_NOT_FOUND;
    if (access(b, F_OK) == 0) return FTP_E_EXISTS;
    return rename(a, b) == 0 ? FTP_OK : err_of(errno);
}

EXPORT int FTP_FileInfo(void *h, const char *file, FTP_FILE_INFO *info)
{
    char r[PATH_MAX];
    struct stat st;
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (info == NULL || local_of(file, r) != FTP_OK) return FTP_E_PARAM;
    if (stat(r, &st) != 0) return err_of(errno);
    info->nFileMTime = (int32_t)st.st_mtime;
    info->dFileSize = (double)st.st_size;
    return FTP_OK;
}

/* ---- listings ---- */

static int not_dots(const struct dirent *e)
{
    return strcmp(e->d_name, ".") != 0 && strcmp(e->d_name, "..") != 0;
}

/* Sorted entries of a device folder; returns the count or a negative error code. */
static int scan(const char *remote, char *dir, struct dirent ***list)
{
    if (local_of(remote, dir) != FTP_OK) return FTP_E_PARAM;
    if (!is_dir(dir)) return FTP_E_NOT_FOUND;
    int n = scandir(dir, list, not_dots, alphasort);
    return n < 0 ? err_of(errno) : n;
}

static void fill_info(const char *dir, const char *name, FTP_REMOTE_FILE_INFO *fi, int onlyName)
{
    char path[PATH_MAX];
    struct stat st;
    memset(fi, 0, sizeof *fi);
    snprintf(fi->FileName, MAX_INFO, "%s", name);
    snprintf(path, sizeof path, "%s/%s", dir, name);
    if (onlyName || lstat(path, &st) != 0) return;
    const char *kinds = "-rwxrwxrwx";
    fi->FilePermission[0] = S_ISDIR(st.st_mode) ? 'd' : S_ISLNK(st.st_mode) ? 'l' : '-';
    for (int i = 1; i < 10; i++)
        fi->FilePermission[i] = (st.st_mode & (1u << (9 - i))) ? kinds[i] : '-';
    fi->cFileHardLink = (int32_t)st.st_nlink;
    struct passwd *pw = getpwuid(st.st_uid);
    struct group *gr = getgrgid(st.st_gid);
    if (pw) snprintf(fi->FileUser, MAX_INFO, "%s", pw->pw_name);
    else snprintf(fi->FileUser, MAX_INFO, "%u", (unsigned)st.st_uid);
    if (gr) snprintf(fi->FileGroup, MAX_INFO, "%s", gr->gr_name);
    else snprintf(fi->FileGroup, MAX_INFO, "%u", (unsigned)st.st_gid);
    fi->FileSize = st.st_size > INT32_MAX ? INT32_MAX : (int32_t)st.st_size;
    struct tm tm;
    gmtime_r(&st.st_mtime, &tm);
    static const char *months[] = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
    snprintf(fi->FileTime, MAX_INFO, "%s %2d %02d:%02d", months[tm.tm_mon], tm.tm_mday, tm.tm_hour, tm.tm_min);
}

EXPORT int FTP_RemoteFileCount(void *h, const char *dir, int *nCount)
{
    char d[PATH_MAX];
    struct dirent **list;
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (nCount == NULL) return FTP_E_PARAM;
    int n = scan(dir, d, &list);
    if (n < 0) return n;
    for (int i = 0; i < n; i++) free(list[i]);
    free(list);
    *nCount = n;
    return FTP_OK;
}

EXPORT int FTP_RemoteFileList(void *h, const char *dir, FTP_REMOTE_FILE_LIST_INFO *info, int bOnlyName)
{
    char d[PATH_MAX];
    struct dirent **list;
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (info == NULL || (info->FileNum > 0 && info->FTPFileInfos == NULL)) return FTP_E_PARAM;
    int n = scan(dir, d, &list);
    if (n < 0) return n;
    int filled = 0;
    for (int i = 0; i < n; i++) {
        if (filled < info->FileNum) fill_info(d, list[i]->d_name, &info->FTPFileInfos[filled++], bOnlyName);
        free(list[i]);
    }
    free(list);
    info->FileNum = filled;
    return filled < n ? FTP_E_BUFFER : FTP_OK;
}

/* The listing as text, one "permissions links user group size time name" line (or the name
 * alone) per entry, each ending in "\r\n". A null buffer or a short length asks for the length. */
EXPORT int FTP_RemoteList(void *h, const char *dir, int *nDataLength, char *pData, int bOnlyName)
{
    char d[PATH_MAX];
    struct dirent **list;
    if (get(h) == NULL) return FTP_E_HANDLE;
    if (nDataLength == NULL) return FTP_E_PARAM;
    int n = scan(dir, d, &list);
    if (n < 0) return n;
    size_t cap = 256, len = 0;
    char *text = malloc(cap);
    FTP_REMOTE_FILE_INFO fi;
    for (int i = 0; i < n; i++) {
        char line[4 * MAX_INFO];
        fill_info(d, list[i]->d_name, &fi, bOnlyName);
        int k = bOnlyName ? snprintf(line, sizeof line, "%s\r\n", fi.FileName)
                          : snprintf(line, sizeof line, "%s %d %s %s %d %s %s\r\n", fi.FilePermission, fi.cFileHardLink,
                                     fi.FileUser, fi.FileGroup, fi.FileSize, fi.FileTime, fi.FileName);
        if (len + (size_t)k + 1 > cap) { while (len + (size_t)k + 1 > cap) cap *= 2; text = realloc(text, cap); }
        memcpy(text + len, line, (size_t)k);
        len += (size_t)k;
        free(list[i]);
    }
    free(list);
    int ret = FTP_OK;
    if (pData == NULL || *nDataLength < (int)len) ret = pData == NULL ? FTP_OK : FTP_E_BUFFER;
    else memcpy(pData, text, len);
    *nDataLength = (int)len;
    free(text);
    return ret;
}

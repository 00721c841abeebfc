/*
 * Stand-in for Windows paths, loaded with LD_PRELOAD (not part of the program).
 * The control builds its paths the Windows way, with a backslash between folder and name,
 * and Linux reads a backslash as part of a file name. This library turns each backslash
 * into '/' in the path arguments of the libc calls that Mono makes, so "C:\Test\a.txt"
 * is the file C:/Test/a.txt below the folder the program starts in.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <dirent.h>
#include <sys/stat.h>
#include <sys/statfs.h>
#include <sys/statvfs.h>
#include <sys/time.h>
#include <utime.h>

/* Returns the path with '/' for '\', in a buffer of the calling thread (one for each argument). */
static const char *slashes(const char *path, int slot)
{
	static __thread char buffers[2][PATH_MAX];
	if (path == NULL || strchr(path, '\\') == NULL || strlen(path) >= PATH_MAX)
		return path;
	char *out = buffers[slot];
	for (int i = 0; ; i++)
	{
		out[i] = path[i] == '\\' ? '/' : path[i];
		if (path[i] == '\0')
			return out;
	}
}

#define NEXT(name) static __typeof__(name) *next; if (!next) next = dlsym(RTLD_NEXT, #name)

#define ONE_PATH(ret, name, params, args) \
	ret name params { NEXT(name); path = slashes(path, 0); return next args; }
#define TWO_PATHS(ret, name, params, args) \
	ret name params { NEXT(name); from = slashes(from, 0); to = slashes(to, 1); return next args; }

/* open and open64 take a mode only when they may create the file. */
#define OPEN(name) \
	int name(const char *path, int flags, ...) \
	{ \
		NEXT(name); \
		va_list ap; \
		va_start(ap, flags); \
		mode_t mode = (flags & (O_CREAT | O_TMPFILE)) ? va_arg(ap, mode_t) : 0; \
		va_end(ap); \
		return next(slashes(path, 0), flags, mode); \
	}

OPEN(open)
OPEN(open64)
ONE_PATH(int, stat, (const char *path, struct stat *buf), (path, buf))
ONE_PATH(int, stat64, (const char *path, struct stat64 *buf), (path, buf))
ONE_PATH(int, lstat, (const char *path, struct stat *buf), (path, buf))
ONE_PATH(int, lstat64, (const char *path, struct stat64 *buf), (path, buf))
ONE_PATH(int, access, (const char *path, int mode), (path, mode))
ONE_PATH(int, mkdir, (const char *path, mode_t mode), (path, mode))
ONE_PATH(int, rmdir, (const char *path), (path))
ONE_PATH(int, unlink, (const char *path), (path))
ONE_PATH(DIR *, opendir, (const char *path), (path))
ONE_PATH(int, chmod, (const char *path, mode_t mode), (path, mode))
ONE_PATH(int, chdir, (const char *path), (path))
ONE_PATH(int, utime, (const char *path, const struct utimbuf *times), (path, times))
ONE_PATH(int, utimes, (const char *path, const struct timeval times[2]), (path, times))
ONE_PATH(char *, realpath, (const char *path, char *resolved), (path, resolved))
ONE_PATH(ssize_t, readlink, (const char *path, char *buf, size_t size), (path, buf, size))
ONE_PATH(FILE *, fopen, (const char *path, const char *mode), (path, mode))
ONE_PATH(FILE *, fopen64, (const char *path, const char *mode), (path, mode))
ONE_PATH(int, statfs, (const char *path, struct statfs *buf), (path, buf))
ONE_PATH(int, statfs64, (const char *path, struct statfs64 *buf), (path, buf))
ONE_PATH(int, statvfs, (const char *path, struct statvfs *buf), (path, buf))
ONE_PATH(int, statvfs64, (const char *path, struct statvfs64 *buf), (path, buf))
TWO_PATHS(int, rename, (const char *from, const char *to), (from, to))
TWO_PATHS(int, link, (const char *from, const char *to), (from, to))
TWO_PATHS(int, symlink, (const char *from, const char *to), (from, to))

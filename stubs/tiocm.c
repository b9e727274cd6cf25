/* Stand-in for the modem-control lines: a pseudo-terminal has no DTR or RTS, so a TIOCMGET
   or TIOCMSET that fails with ENOTTY succeeds. */
#define _GNU_SOURCE
#include <asm/ioctls.h>
#include <dlfcn.h>
#include <errno.h>

int ioctl(int fd, unsigned long request, void *arg)
{
    static int (*real)(int, unsigned long, void *);
    if (!real)
        real = dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, arg);
    if (result < 0 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET))
        return 0;
    return result;
}

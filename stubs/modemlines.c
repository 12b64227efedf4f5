/*
 * Stand-in for a real serial port's modem lines, preloaded with LD_PRELOAD.
 * Mono's SerialPort sets DTR and RTS with the TIOCMGET/TIOCMSET ioctls on Open and around
 * every write; a pseudo-terminal refuses those with ENOTTY. Only those modem-line ioctls are
 * made to succeed where they fail with ENOTTY (TIOCMGET reports no lines); every other call
 * passes through untouched. A real serial port needs none of this.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}

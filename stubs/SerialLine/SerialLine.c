/* Stand-in for the balance board's USB serial line, for the tests on Linux: a pseudo-terminal
 * takes the port's place, and this library, preloaded into the test host (LD_PRELOAD), answers
 * the serial-port controls that a pseudo-terminal refuses (modem lines, a custom baud rate such
 * as the board's 512000) as a serial port does, so that Mono's SerialPort opens it. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <unistd.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL) && isatty(fd)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC
            || request == TIOCGSERIAL || request == TIOCSSERIAL))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        if (request == TIOCGSERIAL)
        {
            memset(arg, 0, sizeof(struct serial_struct));
            ((struct serial_struct *)arg)->baud_base = 24000000; /* a USB serial chip's clock */
        }
        return 0;
    }
    return result;
}

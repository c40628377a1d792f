/* Stand-in helper shared by the C stand-ins for the native libraries: appends one line,
   "KIND VALUE", to the log file named by JALTETOR_STUB_LOG. Returns 0 when no log is set or it
   cannot be written, else 1. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static int stub_log(const char *kind, int64_t value)
{
    const char *path = getenv("JALTETOR_STUB_LOG");
    FILE *log = path ? fopen(path, "a") : NULL;
    if (!log)
        return 0;
    int written = fprintf(log, "%s %lld\n", kind, (long long)value) > 0;
    return fclose(log) == 0 && written;
}

/* Stand-in helper: writes one line to the log file named by ZENROLIO_STUB_LOG, or to stderr. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void stub_log(const char *format, ...)
{
	const char *path = getenv("ZENROLIO_STUB_LOG");
	FILE *f = path ? fopen(path, "a") : stderr;
	va_list args;
	if (!f)
		return;
	va_start(args, format);
	vfprintf(f, format, args);
	va_end(args);
	fputc('\n', f);
	if (path)
		fclose(f);
}

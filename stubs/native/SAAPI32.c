/* Stand-in for the screen reader's speech API SAAPI32.dll: each spoken text goes to the stand-in log. */
#include "stublog.h"

int SA_SayEx(const char *text, int forced, int urgent)
{
	stub_log("SA_SayEx %d %d %s", forced, urgent, text);
	return 1;
}

int SA_IsRunning(void)
{
	return 1;
}

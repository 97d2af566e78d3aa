/*
 * Stand-in for the native licence library MBPSecurity12.dll (the Security_* imports of
 * 005_NormeZo/src/NormeZo/License/Security.cs). It is not available here. This stand-in refuses
 * every key: no key is equal to the base and no key carries features, so the program runs
 * unlicensed. It only builds the request code the user sends to the vendor: the requested
 * feature flags and an identifier of this machine.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

static char base[64];

static unsigned int machine_id(void)
{
    char host[256] = "";
    unsigned int h = 2166136261u; /* FNV-1a over the host name */
    gethostname(host, sizeof host - 1);
    for (const char *p = host; *p; p++)
        h = (h ^ (unsigned char)*p) * 16777619u;
    return h;
}

void Security_Init(void)
{
}

char *Security_CreateBaseString(int data)
{
    snprintf(base, sizeof base, "%08X-%05X", machine_id(), (unsigned int)data & 0xFFFFF);
    return base;
}

int Security_IsEqualBase(const char *input)
{
    (void)input;
    return 0; /* every key is refused */
}

int Security_GetDataFromCode(const char *code)
{
    (void)code;
    return 0; /* no features */
}

int Security_GetSubscriptionEndDateDataFromCode(const char *code)
{
    (void)code;
    return 0; /* no subscription */
}

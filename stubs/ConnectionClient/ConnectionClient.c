/* Stand-in for ConnectionClient.dll, the WELDEZO host program's native connection-instrument client
 * (not available here). Built as libConnectionClient.so; NormeZo's .config maps the decorated
 * names (_cxcInitialize@4, ...) onto these functions for Mono.
 * cxcConnectA connects by TCP to the host at the given address, port CXC_PORT; with no host there
 * the client reports not connected. The host's own wire protocol is not known, so this client reads
 * a small one of its own, little-endian records sent by the host:
 *   'F' int n, n x 28-byte channel formats      'S' int session state    'B' start   'R' resume
 *   'D' int channel, int n, n floats (samples)
 * Success is returned as 1 (the C# side declares bool); cxcGetStates, cxcGetActionData and
 * cxcGetClientId return a CXC_RESULT, negative on failure. */
#include <string.h>
#include <unistd.h>
#include <fcntl.h>
#include <errno.h>
#include <arpa/inet.h>
#include <sys/socket.h>
#include <sys/select.h>

#define CXC_PORT 21480
#define MAX_CHANNELS 64
#define MAX_SAMPLES 7500
enum { E_ERROR = -1, E_NOT_INITIALIZED = -2, E_NOT_CONNECTED = -3, E_CONNECTION_LOST = -5 };
enum { GOT_NEW_STATE = 1, GOT_FORMAT = 4, GOT_START = 0x80, GOT_RESUME = 0x100, GOT_SESSION_STATE = 0x200 };

static int initialized, sock = -1, nbChannels, sessionState, nbPending;
static unsigned char formats[MAX_CHANNELS][28], pending[65536];
static float samples[MAX_CHANNELS][MAX_SAMPLES];
static int nbSamples[MAX_CHANNELS], nbLost[MAX_CHANNELS];

int cxcInitialize(unsigned long version) { (void)version; initialized = 1; return 1; }

int cxcDisconnect(void)
{
    if (sock >= 0) close(sock);
    sock = -1;
    return 1;
}

int cxcTerminate(void) { cxcDisconnect(); initialized = 0; return 1; }

int cxcConnectA(const char *host)
{
    struct sockaddr_in addr = { .sin_family = AF_INET, .sin_port = htons(CXC_PORT) };
    if (!initialized || inet_pton(AF_INET, host, &addr.sin_addr) != 1) return 0;
    cxcDisconnect();
    int s = socket(AF_INET, SOCK_STREAM, 0);
    fcntl(s, F_SETFL, O_NONBLOCK);
    if (connect(s, (struct sockaddr *)&addr, sizeof addr) != 0 && errno != EINPROGRESS) { close(s); return 0; }
    fd_set w; FD_ZERO(&w); FD_SET(s, &w);
    struct timeval timeout = { 0, 500000 };
    int err = 0; socklen_t len = sizeof err;
    if (select(s + 1, NULL, &w, NULL, &timeout) != 1 || getsockopt(s, SOL_SOCKET, SO_ERROR, &err, &len) != 0 || err) { close(s); return 0; }
    sock = s;
    nbChannels = sessionState = nbPending = 0;
    memset(nbSamples, 0, sizeof nbSamples);
    memset(nbLost, 0, sizeof nbLost);
    return 1;
}

static int readInt(const unsigned char *p) { int v; memcpy(&v, p, 4); return v; }

/* Takes the complete records from the received bytes; returns the flags they set. */
static int parseRecords(void)
{
    int flags = 0, used = 0;
    for (;;) {
        unsigned char *r = pending + used;
        int left = nbPending - used, size = 1;
        if (left < 1) break;
        if (r[0] == 'B') flags |= GOT_START;
        else if (r[0] == 'R') flags |= GOT_RESUME;
        else if (r[0] == 'S') { if (left < 5) break; size = 5; sessionState = readInt(r + 1); flags |= GOT_SESSION_STATE; }
        else if (r[0] == 'F') {
            if (left < 5) break;
            int n = readInt(r + 1);
            size = 5 + 28 * n;
            if (n < 0 || n > MAX_CHANNELS) return E_ERROR;
            if (left < size) break;
            memcpy(formats, r + 5, 28 * n);
            nbChannels = n;
            flags |= GOT_FORMAT;
        }
        else if (r[0] == 'D') {
            if (left < 9) break;
            int ix = readInt(r + 1), n = readInt(r + 5);
            size = 9 + 4 * n;
            if (ix < 0 || ix >= MAX_CHANNELS || n < 0 || size > (int)sizeof pending) return E_ERROR;
            if (left < size) break;
            for (int i = 0; i < n; i++)
                if (nbSamples[ix] < MAX_SAMPLES) memcpy(&samples[ix][nbSamples[ix]++], r + 9 + 4 * i, 4);
                else nbLost[ix]++;
        }
        else return E_ERROR;
        used += size;
    }
    memmove(pending, pending + used, nbPending - used);
    nbPending -= used;
    return flags;
}

int cxcGetStates(unsigned char *buffer, short *n, short ixStart)
{
    *n = 0;
    if (!initialized) return E_NOT_INITIALIZED;
    if (sock < 0) return E_NOT_CONNECTED;
    for (;;) {
        ssize_t got = recv(sock, pending + nbPending, sizeof pending - nbPending, MSG_DONTWAIT);
        if (got == 0 || (got < 0 && errno != EAGAIN && errno != EWOULDBLOCK)) { cxcDisconnect(); return E_CONNECTION_LOST; }
        if (got < 0) break;
        nbPending += got;
        if (nbPending == (int)sizeof pending) break;
    }
    int flags = parseRecords();
    if (flags < 0) return flags;
    /* samples that came before their channel's format are announced once the format is there */
    for (int ix = 0; ix < nbChannels; ix++) if (nbSamples[ix] > 0) flags |= GOT_NEW_STATE;
    for (int ix = ixStart; ix < nbChannels; ix++, buffer += 16) {
        float last = 0, min = 0, max = 0;
        for (int i = 0; i < nbSamples[ix]; i++) {
            float v = samples[ix][i];
            if (i == 0 || v < min) min = v;
            if (i == 0 || v > max) max = v;
            last = v;
        }
        int span = nbSamples[ix] + nbLost[ix];
        memcpy(buffer, &last, 4); memcpy(buffer + 4, &min, 4); memcpy(buffer + 8, &max, 4); memcpy(buffer + 12, &span, 4);
        (*n)++;
    }
    return flags;
}

int cxcGetFormats(unsigned char *buffer, short *n, short ixStart)
{
    *n = 0;
    if (sock < 0) return 0;
    for (int ix = ixStart; ix < nbChannels; ix++, (*n)++) memcpy(buffer + 28 * (ix - ixStart), formats[ix], 28);
    return 1;
}

int cxcGetActionData(short ixChannel, short maxBuffer, unsigned char *buffer, short *nRead, short *nLostOut)
{
    *nRead = *nLostOut = 0;
    if (sock < 0) return E_NOT_CONNECTED;
    if (ixChannel < 0 || ixChannel >= nbChannels) return E_ERROR;
    int n = nbSamples[ixChannel] < maxBuffer / 4 ? nbSamples[ixChannel] : maxBuffer / 4;
    memcpy(buffer, samples[ixChannel], 4 * n);
    *nRead = n;
    *nLostOut = nbLost[ixChannel] + nbSamples[ixChannel] - n;
    nbSamples[ixChannel] = nbLost[ixChannel] = 0;
    return 1;
}

int cxcGetSessionState(int *state) { if (sock < 0) return 0; *state = sessionState; return 1; }

int cxcGetSessionMode(int *mode) { if (sock < 0) return 0; *mode = 0; return 1; }

int cxcGetClientId(int *clientId) { if (sock < 0) return E_NOT_CONNECTED; *clientId = 0; return 1; }

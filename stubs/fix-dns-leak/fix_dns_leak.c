/* Stand-in for the native packet filter fix-dns-leak-32.dll on this machine, with the three entry
 * points Protector declares. It filters nothing: while protection is on, $STUB_STATE/dns-leak
 * holds one line per adapter it was asked to protect, its name and its DNS addresses. */
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

typedef struct { int started; } packet_filter;

static void state_path(char *path, size_t size)
{
    const char *dir = getenv("STUB_STATE");
    dir = dir ? dir : "/tmp/stub-state";
    mkdir(dir, 0755);
    snprintf(path, size, "%s/dns-leak", dir);
}

void *PacketFilterCreate(void)
{
    return calloc(1, sizeof(packet_filter));
}

unsigned int StartDNSLeakProtection(void *obj, const char *adapterName, const char *dnsIps)
{
    packet_filter *filter = obj;
    char path[4096];
    FILE *file;
    if (!filter || !adapterName)
        return 1;
    state_path(path, sizeof path);
    if (!(file = fopen(path, filter->started ? "a" : "w")))
        return 2;
    fprintf(file, "%s %s\n", adapterName, dnsIps ? dnsIps : "");
    fclose(file);
    filter->started = 1;
    return 0;
}

unsigned int StopDNSLeakProtection(void *obj)
{
    packet_filter *filter = obj;
    char path[4096];
    if (!filter)
        return 1;
    state_path(path, sizeof path);
    remove(path);
    filter->started = 0;
    return 0;
}

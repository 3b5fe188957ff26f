/*
 * Stand-in for setupapi.dll (Windows SetupAPI), used by 002 DisableHardware to restart a SiUSBXp
 * device that keeps failing: it lists the stand-in devices of libSiUSBXp.so by their instance ids
 * (USB\VID_xxxx&PID_xxxx\SERIAL) and disables/enables them there. Built by the build as
 * libsetupapi.so next to the programs; errors go through errno, which Mono reports as the last
 * Win32 error for SetLastError imports.
 */
#include <errno.h>
#include <stdint.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_DATA 13
#define DICS_ENABLE 1
#define DICS_DISABLE 2

int standin_device_count(void);
void standin_instance_id(int i, char *out, int size);
void standin_set_enabled(int i, int enabled);

typedef struct { uint32_t cbSize; uint8_t classGuid[16]; uint32_t devInst; void *reserved; } SP_DEVINFO_DATA;
typedef struct { uint32_t cbSize, InstallFunction, StateChange, Scope, HwProfile; } SP_PROPCHANGE_PARAMS;

/* One device info set: the devices present when it was made, and the state change to apply. */
static struct { int count; uint32_t change[64]; } info_set;

void *SetupDiGetClassDevsW(const void *classGuid, const void *enumerator, void *parent, uint32_t flags)
{
    (void)classGuid; (void)enumerator; (void)parent; (void)flags;
    info_set.count = standin_device_count();
    memset(info_set.change, 0, sizeof info_set.change);
    errno = 0;
    return &info_set;
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    errno = 0;
    return set == &info_set;
}

int SetupDiEnumDeviceInfo(void *set, uint32_t index, SP_DEVINFO_DATA *data)
{
    if (set != &info_set || index >= (uint32_t)info_set.count) { errno = ERROR_NO_MORE_ITEMS; return 0; }
    memset(data->classGuid, 0, sizeof data->classGuid);
    data->devInst = index;
    data->reserved = NULL;
    errno = 0;
    return 1;
}

int SetupDiGetDeviceInstanceId(void *set, const SP_DEVINFO_DATA *data, char *id, uint32_t size, uint32_t *required)
{
    char buffer[256];
    standin_instance_id((int)data->devInst, buffer, sizeof buffer);
    *required = (uint32_t)strlen(buffer) + 1;
    if (size < *required) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    strcpy(id, buffer);
    errno = 0;
    return set == &info_set;
}

int SetupDiSetClassInstallParams(void *set, const SP_DEVINFO_DATA *data, const SP_PROPCHANGE_PARAMS *params, uint32_t size)
{
    if (set != &info_set || data->devInst >= (uint32_t)info_set.count || size < sizeof *params) { errno = ERROR_INVALID_DATA; return 0; }
    info_set.change[data->devInst] = params->StateChange;
    errno = 0;
    return 1;
}

int SetupDiChangeState(void *set, const SP_DEVINFO_DATA *data)
{
    uint32_t change = set == &info_set && data->devInst < (uint32_t)info_set.count ? info_set.change[data->devInst] : 0;
    if (change != DICS_ENABLE && change != DICS_DISABLE) { errno = ERROR_INVALID_DATA; return 0; }
    standin_set_enabled((int)data->devInst, change == DICS_ENABLE);
    errno = 0;
    return 1;
}

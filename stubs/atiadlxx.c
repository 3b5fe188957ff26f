/*
 * Stand-in for AMD's display library (ADL, atiadlxx.dll), which is not on these machines.
 * Built by 022_CyvaVanModuleDisplayAdapter's project as libatiadlxx.so next to the programs,
 * where Mono resolves DllImport("atiadlxx.dll") to it.
 *
 * It holds the ADL calls that AmdDisplayAdapterComponent makes, for one adapter. Its state
 * follows time: the load goes up and down over a minute, the temperature follows the load with
 * a lag, the fan follows the temperature and the clocks follow the load.
 */
#include <math.h>
#include <string.h>
#include <time.h>

#define ADL_OK 0
#define ADL_ERR -1
#define ADL_ERR_NOT_INIT -2
#define ADL_ERR_INVALID_PARAM -3
#define ADL_MAX_PATH 256
#define ADL_DL_FANCTRL_SPEED_TYPE_PERCENT 1
#define ADL_DL_FANCTRL_SPEED_TYPE_RPM 2

typedef void *(*ADL_MAIN_MALLOC_CALLBACK)(int);

typedef struct AdapterInfo {
    int iSize;
    int iAdapterIndex;
    char strUDID[ADL_MAX_PATH];
    int iBusNumber;
    int iDeviceNumber;
    int iFunctionNumber;
    int iVendorID;
    char strAdapterName[ADL_MAX_PATH];
    char strDisplayName[ADL_MAX_PATH];
    int iPresent;
    int iExist;
    char strDriverPath[ADL_MAX_PATH];
    char strDriverPathExt[ADL_MAX_PATH];
    char strPNPString[ADL_MAX_PATH];
    int iOSDisplayIndex;
} AdapterInfo;

typedef struct ADLTemperature {
    int iSize;
    int iTemperature; /* millidegrees Celsius */
} ADLTemperature;

typedef struct ADLFanSpeedValue {
    int iSize;
    int iSpeedType;
    int iFanSpeed;
    int iFlags;
} ADLFanSpeedValue;

typedef struct ADLPMActivity {
    int iSize;
    int iEngineClock; /* 10 kHz */
    int iMemoryClock; /* 10 kHz */
    int iVddc;
    int iActivityPercent;
    int iCurrentPerformanceLevel;
    int iCurrentBusSpeed;
    int iCurrentBusLanes;
    int iMaximumBusLanes;
    int iReserved;
} ADLPMActivity;

static int initialized;
static double temperature = 35.0;
static double last_update;
static double start_time;

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* Load in 0..1: a wave over 60 s. */
static double load(void)
{
    double t = now_seconds() - start_time;
    return 0.5 - 0.45 * cos(2.0 * M_PI * t / 60.0);
}

/* Moves the temperature toward 35 C at no load and 80 C at full load, 10 s time constant. */
static void update(void)
{
    double now = now_seconds();
    double target = 35.0 + 45.0 * load();
    temperature += (target - temperature) * (1.0 - exp(-(now - last_update) / 10.0));
    last_update = now;
}

static int fan_percent(void)
{
    double p = 20.0 + (temperature - 35.0) * 80.0 / 45.0;
    return (int)(p < 20.0 ? 20.0 : (p > 100.0 ? 100.0 : p));
}

int ADL_Main_Control_Create(ADL_MAIN_MALLOC_CALLBACK callback, int iEnumConnectedAdapters)
{
    if (!initialized) {
        start_time = last_update = now_seconds();
        temperature = 35.0;
    }
    initialized = 1;
    return ADL_OK;
}

int ADL_Main_Control_Destroy(void)
{
    initialized = 0;
    return ADL_OK;
}

int ADL_Adapter_NumberOfAdapters_Get(int *lpNumAdapters)
{
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    *lpNumAdapters = 1;
    return ADL_OK;
}

int ADL_Adapter_AdapterInfo_Get(AdapterInfo *lpInfo, int iInputSize)
{
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    /* The caller passes room for as many entries as ADL_Adapter_NumberOfAdapters_Get gave. */
    if (lpInfo == NULL || iInputSize < (int)sizeof(AdapterInfo))
        return ADL_ERR_INVALID_PARAM;
    memset(lpInfo, 0, sizeof(AdapterInfo));
    lpInfo->iSize = sizeof(AdapterInfo);
    lpInfo->iAdapterIndex = 0;
    lpInfo->iBusNumber = 1;
    lpInfo->iVendorID = 1002;
    lpInfo->iPresent = 1;
    lpInfo->iExist = 1;
    strcpy(lpInfo->strAdapterName, "AMD Radeon (stand-in)");
    strcpy(lpInfo->strDisplayName, "\\\\.\\DISPLAY1");
    return ADL_OK;
}

int ADL_Overdrive5_Temperature_Get(int iAdapterIndex, int iThermalControllerIndex, ADLTemperature *lpTemperature)
{
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    if (iAdapterIndex != 0 || iThermalControllerIndex != 0)
        return ADL_ERR_INVALID_PARAM;
    update();
    lpTemperature->iTemperature = (int)(temperature * 1000.0);
    return ADL_OK;
}

int ADL_Overdrive5_FanSpeed_Get(int iAdapterIndex, int iThermalControllerIndex, ADLFanSpeedValue *lpFanSpeedValue)
{
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    if (iAdapterIndex != 0 || iThermalControllerIndex != 0)
        return ADL_ERR_INVALID_PARAM;
    update();
    if (lpFanSpeedValue->iSpeedType == ADL_DL_FANCTRL_SPEED_TYPE_RPM)
        lpFanSpeedValue->iFanSpeed = fan_percent() * 32; /* 3200 RPM at 100 % */
    else if (lpFanSpeedValue->iSpeedType == ADL_DL_FANCTRL_SPEED_TYPE_PERCENT)
        lpFanSpeedValue->iFanSpeed = fan_percent();
    else
        return ADL_ERR_INVALID_PARAM;
    return ADL_OK;
}

int ADL_Overdrive5_CurrentActivity_Get(int iAdapterIndex, ADLPMActivity *lpActivity)
{
    double l;
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    if (iAdapterIndex != 0)
        return ADL_ERR_INVALID_PARAM;
    l = load();
    lpActivity->iActivityPercent = (int)(l * 100.0 + 0.5);
    lpActivity->iEngineClock = (int)((300.0 + 1100.0 * l) * 100.0);
    lpActivity->iMemoryClock = l > 0.1 ? 200000 : 30000;
    lpActivity->iCurrentPerformanceLevel = l > 0.5 ? 2 : (l > 0.1 ? 1 : 0);
    return ADL_OK;
}

/*
 * Stand-in for CpuIdWrapper64.dll, the vendor CPUID SDK wrapper that 004 (Elmetec.Service.CpuIdRemote64)
 * loads through NativeAPIx64 (exports #666 init, #453 release, #51 isInitialized, #52 invoke).
 * Built by 004's project with gcc as libCpuIdWrapper64.so next to the helper (Mono maps the DLL name).
 *
 * It answers the invoke ids that 004's NativeSdk sends (xor-encoded decimal ids, NativeControl layout)
 * with values computed here: the processor's name, vendor and load from /proc, temperatures, fans and
 * voltages that follow load, drives from /sys/block with temperatures that follow disk traffic,
 * memory modules with SPD data and timings, and an SMBus register file per controller and address
 * in which writes land and read back (the memory-module LED controllers at 0x58 + slot).
 */
#include <ctype.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <time.h>

typedef struct {
    int32_t i_control1, i_control2, i_control3, i_control4, i_control5, i_control6;
    uint8_t ui8_control1, ui8_control2;
    uint32_t ui32_control1;
    float f_control1, f_control2, f_control3;
    void *s_control1, *s_control2, *s_control3;
    char *sw_control1, *sw_control2, *sw_control3;
    float f_res;
    int32_t i_res;
    int64_t l_res;
    uint8_t b_res;
    void *s_res;
    char *sw_res;
    uint32_t ui_res;
    uint8_t *buffer;
} NativeControl;

/* SDK class codes (the values 004's NativeSdkDefaults uses) */
enum { DEV_PROCESSOR = 0x4, DEV_DRIVE = 0x10, DEV_BATTERY = 0x80, DEV_MAINBOARD = 0x400, DEV_MEMORY = 0x800 };
enum { S_VOLTAGE = 0x1000, S_TEMPERATURE = 0x2000, S_FAN = 0x3000, S_FANPWM = 0x6000, S_LEVEL = 0xC000, S_UTIL = 0xE000 };

#define MAX_CPUS 64
#define MAX_DEVICES 24
#define MAX_SENSORS 80
#define SLOTS 4

typedef struct { int cls; int id; char name[48]; float value, min, max; } Sensor;
typedef struct { int cls; char name[128]; char block[32]; int slot; int nsensors; Sensor sensors[MAX_SENSORS]; } Device;
typedef struct { const char *part; const char *maker; int present; } Module;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int initialized, drives_disabled, ncpu, ndev;
static char cpu_name[128] = "Processor", cpu_vendor[32];
static int cpu_family, cpu_model, cpu_stepping;
static double last_time, load, core_load[MAX_CPUS], pkg_temp, core_temp[MAX_CPUS], fan_rpm[2], dimm_temp[SLOTS];
static unsigned long long prev_total[MAX_CPUS + 1], prev_idle[MAX_CPUS + 1];
static Device devices[MAX_DEVICES];
static double drive_temp[MAX_DEVICES];
static unsigned long long drive_sectors[MAX_DEVICES];
/* two modules of one kit in slots 0 and 2 of four (dual channel) */
static Module modules[SLOTS] = { { "CMR16GX4M2C3200C16", "Elmetec", 1 }, { 0 }, { "CMR16GX4M2C3200C16", "Elmetec", 1 }, { 0 } };
static uint8_t smbus[3][128][256];
static uint8_t smbus_present_at[3][128];

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* A BSTR as Mono's Marshal.FreeBSTR frees it: a 4-byte length prefix before the characters. */
static char *bstr(const char *s)
{
    if (!s) return NULL;
    size_t n = strlen(s);
    char *p = malloc(4 + n + 2);
    *(uint32_t *)p = (uint32_t)n;
    memcpy(p + 4, s, n);
    p[4 + n] = p[5 + n] = 0;
    return p + 4;
}

static void read_cpuinfo(void)
{
    FILE *f = fopen("/proc/cpuinfo", "r");
    char line[512];
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char *v = strchr(line, ':');
        if (!v) continue;
        v += 2;
        v[strcspn(v, "\n")] = 0;
        if (!strncmp(line, "model name", 10)) { snprintf(cpu_name, sizeof cpu_name, "%s", v); break; }
        if (!strncmp(line, "vendor_id", 9)) snprintf(cpu_vendor, sizeof cpu_vendor, "%s", v);
        else if (!strncmp(line, "cpu family", 10)) cpu_family = atoi(v);
        else if (!strncmp(line, "model\t", 6)) cpu_model = atoi(v);
        else if (!strncmp(line, "stepping", 8)) cpu_stepping = atoi(v);
    }
    fclose(f);
}

/* Reads /proc/stat; returns the busy share since the last call per cpu (index 0 = all). */
static void sample_load(void)
{
    FILE *f = fopen("/proc/stat", "r");
    char line[512];
    int n = 0;
    if (!f) return;
    while (fgets(line, sizeof line, f) && !strncmp(line, "cpu", 3) && n <= MAX_CPUS) {
        unsigned long long v[10] = { 0 }, total = 0, idle;
        char *p = line + 3;
        while (*p && !isspace((unsigned char)*p)) p++;
        sscanf(p, "%llu %llu %llu %llu %llu %llu %llu %llu", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5], &v[6], &v[7]);
        for (int i = 0; i < 8; i++) total += v[i];
        idle = v[3] + v[4];
        double busy = total > prev_total[n] ? 100.0 * (1.0 - (double)(idle - prev_idle[n]) / (double)(total - prev_total[n])) : 0;
        if (n == 0) load = busy; else core_load[n - 1] = busy;
        prev_total[n] = total;
        prev_idle[n] = idle;
        n++;
    }
    fclose(f);
    if (n > 1) ncpu = n - 1;
}

static unsigned long long disk_sectors(const char *block)
{
    FILE *f = fopen("/proc/diskstats", "r");
    char line[512], name[64];
    unsigned long long rd = 0, wr = 0, a, b, c, d, e, g;
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "%*u %*u %63s %llu %llu %llu %llu %llu %llu %llu", name, &a, &b, &c, &d, &e, &g, &wr) == 8 && !strcmp(name, block)) {
            rd = c;
            break;
        }
        wr = 0;
    }
    fclose(f);
    return rd + wr;
}

/* moves a temperature toward its target with a time constant of tau seconds */
static double follow(double current, double target, double dt, double tau)
{
    if (current == 0) return target;
    return current + (target - current) * (1.0 - exp(-dt / tau));
}

static void add_sensor(Device *d, int cls, int id, const char *name, double value, double min, double max)
{
    if (d->nsensors >= MAX_SENSORS) return;
    Sensor *s = &d->sensors[d->nsensors++];
    s->cls = cls;
    s->id = id;
    snprintf(s->name, sizeof s->name, "%s", name);
    s->value = (float)value;
    s->min = (float)min;
    s->max = (float)max;
}

static int access_battery(char *name);

static void build_devices(void)
{
    char name[64];
    ndev = 0;
    Device *cpu = &devices[ndev++];
    memset(cpu, 0, sizeof *cpu);
    cpu->cls = DEV_PROCESSOR;
    snprintf(cpu->name, sizeof cpu->name, "%s", cpu_name);

    Device *board = &devices[ndev++];
    memset(board, 0, sizeof *board);
    board->cls = DEV_MAINBOARD;
    snprintf(board->name, sizeof board->name, "Stand-in %s board", !strcmp(cpu_vendor, "AuthenticAMD") ? "X470" : "Z370");

    if (!drives_disabled) {
        DIR *dir = opendir("/sys/block");
        struct dirent *e;
        while (dir && (e = readdir(dir)) && ndev < MAX_DEVICES - SLOTS - 1) {
            if (e->d_name[0] == '.' || !strncmp(e->d_name, "loop", 4) || !strncmp(e->d_name, "ram", 3) || !strncmp(e->d_name, "zram", 4) ||
                !strncmp(e->d_name, "dm-", 3) || !strncmp(e->d_name, "sr", 2))
                continue;
            Device *d = &devices[ndev];
            memset(d, 0, sizeof *d);
            d->cls = DEV_DRIVE;
            snprintf(d->block, sizeof d->block, "%s", e->d_name);
            char path[300], model[96] = "";
            snprintf(path, sizeof path, "/sys/block/%s/device/model", e->d_name);
            FILE *f = fopen(path, "r");
            if (f) { if (fgets(model, sizeof model, f)) model[strcspn(model, "\n")] = 0; fclose(f); }
            snprintf(d->name, sizeof d->name, "%s", model[0] ? model : e->d_name);
            drive_sectors[ndev] = disk_sectors(d->block);
            ndev++;
        }
        if (dir) closedir(dir);
    }

    for (int slot = 0; slot < SLOTS; slot++) {
        if (!modules[slot].present) continue;
        Device *m = &devices[ndev++];
        memset(m, 0, sizeof *m);
        m->cls = DEV_MEMORY;
        m->slot = slot;
        snprintf(m->name, sizeof m->name, "%s %s", modules[slot].maker, modules[slot].part);
        /* the LED controller of the module answers at 0x58 + slot on controller 0 */
        smbus_present_at[0][0x58 + slot] = 1;
    }

    if (access_battery(name)) {
        Device *b = &devices[ndev++];
        memset(b, 0, sizeof *b);
        b->cls = DEV_BATTERY;
        snprintf(b->name, sizeof b->name, "%s", name);
    }
}

/* finds a battery under /sys/class/power_supply; fills its name */
static int access_battery(char *name)
{
    DIR *dir = opendir("/sys/class/power_supply");
    struct dirent *e;
    int found = 0;
    while (dir && (e = readdir(dir))) {
        if (!strncmp(e->d_name, "BAT", 3)) {
            snprintf(name, 64, "%s", e->d_name);
            found = 1;
            break;
        }
    }
    if (dir) closedir(dir);
    return found;
}

static int battery_capacity(const char *name)
{
    char path[128];
    int value = -1;
    snprintf(path, sizeof path, "/sys/class/power_supply/%s/capacity", name);
    FILE *f = fopen(path, "r");
    if (f) { if (fscanf(f, "%d", &value) != 1) value = -1; fclose(f); }
    return value;
}

/* RefreshInformation: new load sample, then every sensor follows it */
static void refresh(void)
{
    double t = now_seconds(), dt = last_time ? t - last_time : 0;
    char name[48];
    last_time = t;
    sample_load();

    pkg_temp = follow(pkg_temp, 32 + 0.55 * load, dt, 4);
    for (int i = 0; i < ncpu; i++) core_temp[i] = follow(core_temp[i], 31 + 0.6 * core_load[i], dt, 3);
    fan_rpm[0] = follow(fan_rpm[0], 700 + 14 * load, dt, 2);
    fan_rpm[1] = follow(fan_rpm[1], 550 + 6 * load, dt, 6);

    for (int k = 0; k < ndev; k++) {
        Device *d = &devices[k];
        d->nsensors = 0;
        switch (d->cls) {
        case DEV_PROCESSOR:
            for (int i = 0; i < ncpu; i++) {
                snprintf(name, sizeof name, "Core #%d", i);
                add_sensor(d, S_TEMPERATURE, 0x2402000 + (i << 16), name, core_temp[i], 20, 100);
            }
            add_sensor(d, S_TEMPERATURE, 0x1802000, "Package", pkg_temp, 20, 100);
            add_sensor(d, S_UTIL, 0x40E000, "Processor", load, 0, 100);
            for (int i = 0; i < ncpu; i++) {
                snprintf(name, sizeof name, "CPU #%d", i);
                add_sensor(d, S_UTIL, 0x80E000 + (i << 16), name, core_load[i], 0, 100);
            }
            break;
        case DEV_MAINBOARD:
            add_sensor(d, S_FAN, 0x3000, "CPU", fan_rpm[0], 0, 3000);
            add_sensor(d, S_FAN, 0x13000, "SYS1", fan_rpm[1], 0, 3000);
            add_sensor(d, S_FANPWM, 0x6000, "CPU", 30 + 0.7 * load, 0, 100);
            add_sensor(d, S_TEMPERATURE, 0x12000, "SYSTIN", 27 + 0.12 * load + (pkg_temp - 32) * 0.1, 0, 100);
            add_sensor(d, S_TEMPERATURE, 0x22000, "CPUTIN", pkg_temp - 3, 0, 100);
            add_sensor(d, S_VOLTAGE, 0x1000, "CPU VCORE", 0.80 + 0.0045 * load, 0.6, 1.5);
            add_sensor(d, S_VOLTAGE, 0x11000, "VBAT", 3.06, 2.8, 3.3);
            add_sensor(d, S_VOLTAGE, 0x21000, "+12V", 12.10 - 0.003 * load, 11.4, 12.6);
            break;
        case DEV_DRIVE: {
            unsigned long long s = disk_sectors(d->block);
            double rate = dt > 0 ? (double)(s - drive_sectors[k]) / dt / 2048.0 : 0; /* MB/s */
            drive_sectors[k] = s;
            drive_temp[k] = follow(drive_temp[k], 30 + (rate > 200 ? 200 : rate) * 0.06 + 0.03 * load, dt, 20);
            add_sensor(d, S_TEMPERATURE, 0x32000, "Assembly", drive_temp[k], 0, 70);
            break;
        }
        case DEV_MEMORY:
            dimm_temp[d->slot] = follow(dimm_temp[d->slot], 29 + 0.08 * load + d->slot * 0.5, dt, 10);
            add_sensor(d, S_TEMPERATURE, 0x42000 + (d->slot << 16), "Temperature", dimm_temp[d->slot], 0, 85);
            add_sensor(d, S_VOLTAGE, 0x41000, "VDD", 1.35, 1.2, 1.5);
            break;
        case DEV_BATTERY: {
            int capacity = battery_capacity(d->name);
            if (capacity >= 0) add_sensor(d, S_LEVEL, 0xC000, "Charge Level", capacity, 0, 100);
            break;
        }
        }
    }
}

static Device *device_at(int index) { return index >= 0 && index < ndev ? &devices[index] : NULL; }

/* the SPD modules, in slot order */
static const Module *spd(int index)
{
    for (int slot = 0; slot < SLOTS; slot++)
        if (modules[slot].present && index-- == 0) return &modules[slot];
    return NULL;
}

static int spd_count(void)
{
    int n = 0;
    for (int slot = 0; slot < SLOTS; slot++) n += modules[slot].present;
    return n;
}

static int smbus_present(int controller, int address)
{
    return controller >= 0 && controller < 3 && address >= 0 && address < 128 && smbus_present_at[controller][address];
}

static int smbus_write(int controller, int address, unsigned reg, uint8_t value)
{
    if (!smbus_present(controller, address) || reg > 255) return 0;
    smbus[controller][address][reg] = value;
    return 1;
}

static int smbus_read(int controller, int address, unsigned reg, uint8_t *value)
{
    if (!smbus_present(controller, address) || reg > 255) return 0;
    *value = smbus[controller][address][reg];
    return 1;
}

static int decode(const uint8_t *selector, long size, char *out)
{
    static const char v1[] = "CpuidWrapper", v2[] = "cpuidsdk";
    time_t t = time(NULL);
    struct tm tm;
    localtime_r(&t, &tm);
    /* the caller encodes with its local hour; accept the neighbouring hour across a boundary */
    for (int delta = 0; delta < 3; delta++) {
        int hour = (tm.tm_hour + (delta == 2 ? 23 : delta)) % 24, ok = size > 0 && size < 16;
        for (long i = 0; ok && i < size; i++) {
            out[i] = (char)(selector[i] ^ hour ^ v2[i % 8] ^ v1[i % 12]);
            ok = isdigit((unsigned char)out[i]);
        }
        if (ok) { out[size] = 0; return 1; }
    }
    return 0;
}

static void dispatch(long id, NativeControl *c)
{
    Device *d;
    const Module *m;
    switch (id) {
    case 15345: refresh(); break;
    case 424213: c->i_res = smbus_read(c->i_control1, c->ui8_control1, (unsigned)c->i_control2, c->buffer); break;
    case 142434: c->i_res = smbus_write(c->i_control1, c->ui8_control1, (unsigned)c->i_control2, c->ui8_control2); break;
    case 5723: /* register/value pairs */
        c->i_res = 1;
        for (int i = 0; i < c->i_control2; i++)
            c->i_res &= smbus_write(c->i_control1, c->ui8_control1, c->buffer[2 * i], c->buffer[2 * i + 1]);
        break;
    case 746:
        d = device_at(c->i_control1);
        c->l_res = 0;
        for (int i = 0; d && i < d->nsensors; i++) c->l_res += d->sensors[i].cls == c->i_control2;
        break;
    case 45623:
        d = device_at(c->i_control1);
        c->b_res = 0;
        for (int i = 0, n = 0; d && i < d->nsensors; i++) {
            Sensor *s = &d->sensors[i];
            if (s->cls != c->i_control3 || n++ != c->i_control2) continue;
            c->i_control4 = s->id;
            c->i_control5 = (int)lroundf(s->value * 1000);
            c->f_control1 = s->value;
            c->f_control2 = s->min;
            c->f_control3 = s->max;
            c->sw_control1 = bstr(s->name);
            c->b_res = 1;
            break;
        }
        break;
    case 778334: c->sw_res = bstr(!strcmp(cpu_vendor, "AuthenticAMD") ? "X470" : "Z370"); break;
    case 543935: c->sw_res = bstr(!strcmp(cpu_vendor, "AuthenticAMD") ? "Pinnacle Ridge" : "Coffee Lake"); break;
    case 174089: {
        long long map = 0;
        for (int slot = 0; slot < SLOTS; slot++) map |= (long long)modules[slot].present << slot;
        c->i_control1 = SLOTS;
        c->i_control2 = spd_count();
        c->i_control3 = (int32_t)(map & 0xffffffff);
        c->i_control4 = (int32_t)(map >> 32);
        c->i_control5 = 32768; /* MB */
        break;
    }
    case 918271: d = device_at(c->i_control1); c->i_res = d ? d->cls : -1; break;
    case 129451: d = device_at(c->i_control1); c->sw_res = d ? bstr(d->name) : NULL; break;
    case 2057892: c->i_res = spd_count(); break;
    case 722385: c->i_res = ndev; break;
    case 323478: m = spd(c->i_control1); c->sw_res = m ? bstr(m->part) : NULL; break;
    case 423837: m = spd(c->i_control1); c->sw_res = m ? bstr(m->maker) : NULL; break;
    case 329546: {
        char serial[16];
        m = spd(c->i_control1);
        snprintf(serial, sizeof serial, "%08X", 0x5A000000u + (unsigned)c->i_control1 * 0x1111);
        c->sw_res = m ? bstr(serial) : NULL;
        break;
    }
    case 723812: c->i_res = 0; break;
    case 478439: c->i_res = -1; break;
    case 348641: c->sw_res = NULL; break;
    case 586790: {
        char code[64];
        snprintf(code, sizeof code, "Family %Xh Model %Xh", cpu_family, cpu_model);
        c->sw_res = c->i_control1 == 0 ? bstr(code) : NULL;
        break;
    }
    case 567593: {
        uint32_t maker = !strcmp(cpu_vendor, "GenuineIntel") ? 0x01000000u : !strcmp(cpu_vendor, "AuthenticAMD") ? 0x02000000u : 0;
        c->ui_res = c->i_control1 == 0 ? maker | (cpu_family & 0xff) << 16 | (cpu_model & 0xff) << 8 | (cpu_stepping & 0xff) : 0xffffffffu;
        break;
    }
    /* timings of the kit in the SPD (DDR4-3200 16-18-18-36 2T) */
    case 123331: c->f_res = spd_count() ? 1600.0f : -1; break;
    case 572128: c->f_res = spd_count() ? 16.0f : -1; break;
    case 633486: c->i_res = spd_count() ? 18 : -1; break;
    case 913742: c->i_res = spd_count() ? 18 : -1; break;
    case 275892: c->i_res = spd_count() ? 36 : -1; break;
    case 493752: c->i_res = spd_count() ? 2 : -1; break;
    }
}

int cw_init(int disable_monitoring) __asm__("\"#666\"");
void cw_release(void) __asm__("\"#453\"");
int cw_is_initialized(void) __asm__("\"#51\"");
void cw_invoke(const uint8_t *selector, long size, NativeControl *ctrl) __asm__("\"#52\"");

int cw_init(int disable_monitoring)
{
    pthread_mutex_lock(&lock);
    drives_disabled = disable_monitoring & 0xff;
    read_cpuinfo();
    sample_load();
    build_devices();
    last_time = 0;
    refresh();
    initialized = 1;
    pthread_mutex_unlock(&lock);
    return 1;
}

void cw_release(void)
{
    pthread_mutex_lock(&lock);
    initialized = 0;
    ndev = 0;
    pthread_mutex_unlock(&lock);
}

int cw_is_initialized(void) { return initialized; }

void cw_invoke(const uint8_t *selector, long size, NativeControl *ctrl)
{
    char id[16];
    if (!initialized || !decode(selector, size, id)) return;
    pthread_mutex_lock(&lock);
    dispatch(atol(id), ctrl);
    pthread_mutex_unlock(&lock);
}

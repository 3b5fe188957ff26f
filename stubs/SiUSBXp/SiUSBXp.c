/*
 * Stand-in for SiUSBXp.dll, the Silicon Labs USBXpress library through which 002 SIUSBXpWrapper
 * reaches the Asetek coolers (019) and the USB dongle of the Zalvivo AXi power supplies (011).
 * Built by the build as libSiUSBXp.so next to the programs (Mono maps DllImport "SiUSBXp.dll" to it).
 *
 * It lists stand-in devices and answers what the modules write with state computed from it:
 *  - Asetek v1/v2 coolers (0c02/03/07, 0c08/09/0a): 32-byte runtime readings; fan speed follows the
 *    fan profile at the liquid (or external) temperature, pump speed follows the pump setting, the
 *    liquid temperature falls as fan and pump speed up; LUID read/write; store settings.
 *  - Asetek Pro coolers (0c12/13/15/16): frames [cmd, LUID hi, LUID lo, data...]; LUID handshake,
 *    pump modes, fan curve/PWM/RPM/zero-RPM, fan safety profile (CRC checked), LEDs, external
 *    temperature, store to EEPROM, bootloader mode and firmware download; NACK (0x8F) otherwise.
 *  - AXi power supply dongle (1c00/1c02/1c0e-1c11): frames encoded as 011's EncodingHelper encodes
 *    them, SMB actions acknowledged OK/BUSY/FAIL, PMBus registers whose values follow the load and
 *    the fan settings; the 12 V monitor index is refused (FAIL) past the model's outputs.
 *
 * Devices: SIUSBXP_DEVICES="vid:pid:serial[:model],..." (read once); a default list otherwise.
 * standin_* functions serve the setupapi stand-in (device instance ids, disable/enable).
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { SI_SUCCESS = 0, SI_INVALID_HANDLE = 1, SI_READ_ERROR = 2, SI_WRITE_ERROR = 4,
       SI_INVALID_PARAMETER = 6, SI_READ_TIMED_OUT = 0x0D, SI_DEVICE_NOT_FOUND = 0xFF };
enum { KIND_V1, KIND_V2, KIND_PRO, KIND_PSU };
enum { MAX_DEVICES = 16 };

typedef struct {
    /* A handle points here. Kept zero: Mono's SafeFileHandle hands the handle to its own close,
       which reads the first word as a handle type and leaves a zero (unused) one alone. */
    uint8_t zero[64];
    int index;
} handle_t;

typedef struct {
    int kind, enabled, present;
    char vid[8], pid[8], serial[64], name[64], model[16];
    handle_t handle;
    uint8_t rx[512];
    uint32_t rx_len;
    double born;
    uint16_t luid;
    /* Asetek v1/v2 */
    uint8_t prof_temp[6], prof_fan[6], pump_pct, runtime[19], ext_on, ext_temp, ext_dec, stored;
    /* Asetek Pro */
    uint8_t pump_mode, fan_mode[3], fan_pwm[3], curve_t[3][7], curve_s[3][7], led_on, led_mode;
    uint16_t fan_rpm_set[3];
    uint8_t safety[32], safety_len, use_ext, boot, fw[4], eeprom_stores;
    double pro_ext_temp;
    uint32_t image_size, image_got;
    uint16_t image_crc;
    uint8_t image_head[4];
    /* PSU */
    uint8_t page, mon_index, fan_cmd, fan_index, ocp_mode, ocp_on[13], limit_pending[13], status, busy;
    double ocp_limit[13], ov_limit[5], uv_limit[5];
    uint8_t memory[16];
} device_t;

static device_t devices[MAX_DEVICES];
static int device_count = -1;
static uint32_t read_timeout = 0, write_timeout = 0;

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static int kind_of(const char *pid)
{
    if (!strcmp(pid, "0c02") || !strcmp(pid, "0c03") || !strcmp(pid, "0c07")) return KIND_V1;
    if (!strcmp(pid, "0c08") || !strcmp(pid, "0c09") || !strcmp(pid, "0c0a")) return KIND_V2;
    if (!strcmp(pid, "0c12") || !strcmp(pid, "0c13") || !strcmp(pid, "0c15") || !strcmp(pid, "0c16")) return KIND_PRO;
    return KIND_PSU;
}

static int pro_fans(const device_t *d)
{
    return !strcmp(d->pid, "0c12") ? 3 : 2;
}

static int psu_channels(const device_t *d)
{
    if (!strcmp(d->model, "AX760i") || !strcmp(d->model, "AX860i")) return 6;
    if (!strcmp(d->model, "AX1200i")) return 8;
    return 10;
}

static void add_device(const char *vid, const char *pid, const char *serial, const char *model)
{
    if (device_count >= MAX_DEVICES) return;
    device_t *d = &devices[device_count];
    memset(d, 0, sizeof(*d));
    d->handle.index = device_count++;
    d->enabled = d->present = 1;
    snprintf(d->vid, sizeof d->vid, "%s", vid);
    snprintf(d->pid, sizeof d->pid, "%s", pid);
    snprintf(d->serial, sizeof d->serial, "%s", serial);
    d->kind = kind_of(pid);
    d->born = now_seconds();
    static const uint8_t temps[6] = { 20, 30, 40, 50, 60, 70 }, fans[6] = { 30, 40, 55, 70, 85, 100 };
    switch (d->kind) {
    case KIND_V1:
    case KIND_V2:
        snprintf(d->name, sizeof d->name, d->kind == KIND_V1 ? "Asetek Cooler" : "Asetek Cooler V2");
        memcpy(d->prof_temp, temps, 6);
        memcpy(d->prof_fan, fans, 6);
        d->pump_pct = 40;
        break;
    case KIND_PRO:
        snprintf(d->name, sizeof d->name, "Asetek Pro Cooler");
        d->pump_mode = 1;
        d->led_on = 1;
        d->fw[0] = 1; d->fw[1] = 0; d->fw[2] = 6; d->fw[3] = 0;
        for (int f = 0; f < 3; f++) {
            d->fan_mode[f] = 0x40;
            for (int i = 0; i < 7; i++) { d->curve_t[f][i] = 20 + 5 * i; d->curve_s[f][i] = 25 + 12 * i; }
        }
        break;
    default:
        snprintf(d->name, sizeof d->name, "Elmetec Link(TM) USB Dongle");
        snprintf(d->model, sizeof d->model, "%s", model && *model ? model : "AX1500i");
        d->mon_index = 1;
        d->fan_cmd = 40;
        for (int i = 0; i < 13; i++) { d->ocp_on[i] = 0xFE; d->ocp_limit[i] = 40; }
        for (int p = 0; p < 5; p++) { d->ov_limit[p] = 0; d->uv_limit[p] = 0; }
        break;
    }
}

static void init_devices(void)
{
    if (device_count >= 0) return;
    device_count = 0;
    const char *env = getenv("SIUSBXP_DEVICES");
    if (!env)
        env = "1b1c:0c02:ASV1001,1b1c:0c08:ASV2001,1b1c:0c12:ASPRO01,1b1c:1c02:AXI1500,1b1c:1c00:AXI0860:AX860i";
    char *list = strdup(env), *save = NULL;
    for (char *item = strtok_r(list, ",", &save); item; item = strtok_r(NULL, ",", &save)) {
        char *f[4] = { 0 };
        int n = 0;
        for (char *p = item, *s2 = NULL, *tok = strtok_r(p, ":", &s2); tok && n < 4; tok = strtok_r(NULL, ":", &s2)) f[n++] = tok;
        if (n >= 3) add_device(f[0], f[1], f[2], f[3]);
    }
    free(list);
}

/* Index among the enabled devices -> device. */
static device_t *listed(uint32_t index)
{
    init_devices();
    for (int i = 0; i < device_count; i++)
        if (devices[i].enabled && index-- == 0) return &devices[i];
    return NULL;
}

static device_t *from_handle(void *h)
{
    init_devices();
    for (int i = 0; i < device_count; i++)
        if (h == &devices[i].handle) return devices[i].enabled ? &devices[i] : NULL;
    return NULL;
}

static void reply(device_t *d, const uint8_t *data, uint32_t len)
{
    if (len > sizeof d->rx) len = sizeof d->rx;
    memcpy(d->rx, data, len);
    d->rx_len = len;
}

/* ---------- Asetek v1/v2 ---------- */

static double interpolate(const uint8_t *xs, const uint8_t *ys, int n, double x)
{
    if (x <= xs[0]) return ys[0];
    for (int i = 1; i < n; i++)
        if (x <= xs[i]) return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (double)(xs[i] - xs[i - 1] ? xs[i] - xs[i - 1] : 1);
    return ys[n - 1];
}

static double classic_liquid(const device_t *d, double fan_pct)
{
    double drift = 0.3 * sin((now_seconds() - d->born) / 7.0);
    return 27.0 + 12.0 * (1.0 - 0.5 * fan_pct / 100.0 - 0.4 * d->pump_pct / 100.0) + drift;
}

static void classic_readings(device_t *d, uint8_t cmd)
{
    double control = d->ext_on ? d->ext_temp + d->ext_dec / 10.0 : classic_liquid(d, 50);
    double fan_pct = interpolate(d->prof_temp, d->prof_fan, 6, control);
    double liquid = classic_liquid(d, fan_pct);
    uint16_t fan_rpm = (uint16_t)(fan_pct * 20), pump_rpm = (uint16_t)(d->pump_pct * 45);
    uint8_t r[32] = { 0 };
    r[0] = fan_rpm >> 8; r[1] = fan_rpm & 0xFF;
    r[8] = pump_rpm >> 8; r[9] = pump_rpm & 0xFF;
    r[10] = (uint8_t)liquid;
    r[11] = cmd;
    r[12] = d->ext_temp; r[13] = d->ext_dec;
    r[14] = (uint8_t)((liquid - (int)liquid) * 10);
    r[18] = d->prof_temp[5];
    r[22] = d->stored;
    r[23] = d->kind == KIND_V1 ? 1 : 2; r[24] = 0; r[25] = 1; r[26] = 5;
    r[27] = d->luid >> 8; r[28] = d->luid & 0xFF;
    reply(d, r, sizeof r);
}

static void classic_write(device_t *d, const uint8_t *b, uint32_t n)
{
    switch (b[0]) {
    case 0x10: if (n >= 19) memcpy(d->runtime, b, 19); break;
    case 0x11: if (n >= 14) { memcpy(d->prof_temp, b + 2, 6); memcpy(d->prof_fan, b + 8, 6); } break;
    case 0x13: if (n >= 2) d->pump_pct = b[1] > 100 ? 100 : b[1]; break;
    case 0x14: if (n >= 4 && b[1] == 1) d->luid = (uint16_t)(b[2] << 8 | b[3]); break;
    case 0x20: break;
    case 0x21: if (d->kind == KIND_V2) d->stored++; break;
    case 0x22: if (n >= 4 && d->kind == KIND_V2) { d->ext_on = b[1]; d->ext_temp = b[2]; d->ext_dec = b[3]; } break;
    default: return; /* no reply: the read times out */
    }
    classic_readings(d, b[0]);
}

/* ---------- Asetek Pro ---------- */

static uint16_t crc16(const uint8_t *data, uint32_t n)
{
    uint16_t crc = 0;
    for (uint32_t i = 0; i < n; i++) {
        crc ^= data[i];
        for (int b = 0; b < 8; b++) crc = (crc & 1) ? (crc >> 1) ^ 0x8408 : crc >> 1;
    }
    return crc;
}

static double pro_fan_pct(const device_t *d, int f, double temp)
{
    switch (d->fan_mode[f]) {
    case 0x42: return d->fan_pwm[f];
    case 0x43: return d->fan_rpm_set[f] / 24.0;
    case 0x44: return temp < 40 ? 0 : d->curve_s[f][0];
    default: return interpolate(d->curve_t[f], d->curve_s[f], 7, temp);
    }
}

static double pro_liquid(const device_t *d)
{
    double fans = 0;
    for (int f = 0; f < pro_fans(d); f++) fans += pro_fan_pct(d, f, 32) / pro_fans(d);
    double drift = 0.3 * sin((now_seconds() - d->born) / 7.0);
    return 26.0 + 12.0 * (1.0 - 0.5 * fans / 100.0 - 0.2 * d->pump_mode) + drift;
}

static void pro_reply(device_t *d, uint8_t cmd, const uint8_t *data, uint32_t n)
{
    uint8_t r[64] = { cmd, d->luid >> 8, d->luid & 0xFF };
    if (n > sizeof r - 3) n = sizeof r - 3;
    memcpy(r + 3, data, n);
    reply(d, r, 3 + n);
}

static void pro_temp(uint8_t *out, double t)
{
    out[0] = (uint8_t)(int8_t)t;
    out[1] = (uint8_t)lround(fabs(t - trunc(t)) * 10) % 10;
}

static void pro_write(device_t *d, const uint8_t *b, uint32_t n)
{
    uint8_t out[32] = { 0 }, cmd = b[0];
    int fans = pro_fans(d), f = n > 1 ? b[1] : 0, nack = 0;
    double liquid = pro_liquid(d), control = d->use_ext ? d->pro_ext_temp : liquid;
    if (d->boot) {
        /* Bootloader: 0xB0 size, 0xB1 seq + block, 0xB2 crc. */
        if (cmd == 0xB0 && n >= 5) { d->image_size = (uint32_t)b[1] << 24 | b[2] << 16 | b[3] << 8 | b[4]; d->image_got = 0; d->image_crc = 0; }
        else if (cmd == 0xB1 && n > 3 && d->image_got < d->image_size) {
            for (uint32_t i = 3; i < n && d->image_got < d->image_size; i++, d->image_got++) {
                if (d->image_got < 4) d->image_head[d->image_got] = b[i];
                d->image_crc ^= b[i];
                for (int k = 0; k < 8; k++) d->image_crc = (d->image_crc & 1) ? (d->image_crc >> 1) ^ 0x8408 : d->image_crc >> 1;
            }
        } else if (cmd == 0xB2 && n >= 3 && d->image_got == d->image_size && d->image_size >= 4
                   && d->image_crc == (uint16_t)(b[1] << 8 | b[2])) {
            memcpy(d->fw, d->image_head, 4);
            d->boot = 0;
            snprintf(d->name, sizeof d->name, "Asetek Pro Cooler");
        } else nack = 1;
        out[0] = (uint8_t)(d->image_got * 100 / (d->image_size ? d->image_size : 1));
        pro_reply(d, nack ? 0x8F : cmd, out, 1);
        return;
    }
    switch (cmd) {
    case 0xA1: pro_reply(d, cmd, out, 0); return;
    case 0xA0: if (n < 3) { nack = 1; break; } d->luid = (uint16_t)(b[1] << 8 | b[2]); pro_reply(d, cmd, out, 0); return;
    case 0x31: { uint16_t rpm = (uint16_t)(1500 + 600 * d->pump_mode + 10 * sin(now_seconds())); out[0] = rpm >> 8; out[1] = rpm & 0xFF; pro_reply(d, cmd, out, 2); return; }
    case 0x41: {
        if (f >= fans) { nack = 1; break; }
        uint16_t rpm = (uint16_t)(pro_fan_pct(d, f, control) * 24);
        out[0] = (uint8_t)f; out[1] = rpm >> 8; out[2] = rpm & 0xFF;
        pro_reply(d, cmd, out, 3); return;
    }
    case 0xA9: pro_temp(out, liquid); pro_reply(d, cmd, out, 2); return;
    case 0xAA: pro_reply(d, cmd, d->fw, 4); return;
    case 0x6F: out[0] = d->led_on; pro_reply(d, cmd, out, 1); return;
    case 0x6E: if (n < 2) { nack = 1; break; } d->led_on = b[1]; break;
    case 0x52: case 0x55: case 0x58: case 0x5E: if (n < 2) { nack = 1; break; } if (b[1]) d->led_mode = cmd; break;
    case 0x53: case 0x56: case 0x5F: case 0x61: case 0x62: break;
    case 0x32: if (n < 2 || b[1] > 2) { nack = 1; break; } d->pump_mode = b[1]; break;
    case 0x40: if (n < 16 || f >= fans) { nack = 1; break; } d->fan_mode[f] = cmd; memcpy(d->curve_t[f], b + 2, 7); memcpy(d->curve_s[f], b + 9, 7); break;
    case 0x42: if (n < 3 || f >= fans) { nack = 1; break; } d->fan_mode[f] = cmd; d->fan_pwm[f] = b[2] > 100 ? 100 : b[2]; break;
    case 0x43: if (n < 4 || f >= fans) { nack = 1; break; } d->fan_mode[f] = cmd; d->fan_rpm_set[f] = (uint16_t)(b[2] << 8 | b[3]); break;
    case 0x44: if (n < 2 || f >= fans) { nack = 1; break; } d->fan_mode[f] = cmd; break;
    case 0x4A:
        if (n < 4 || crc16(b + 1, n - 3) != (uint16_t)(b[n - 2] << 8 | b[n - 1]) || n - 3 > sizeof d->safety) { nack = 1; break; }
        d->safety_len = (uint8_t)(n - 3); memcpy(d->safety, b + 1, d->safety_len); break;
    case 0x4B: pro_reply(d, cmd, d->safety, d->safety_len); return;
    case 0xA4: if (n < 2) { nack = 1; break; } d->use_ext = b[1]; break;
    case 0xA5: if (n < 3) { nack = 1; break; } d->pro_ext_temp = (int8_t)b[1] + b[2] / 10.0; out[0] = d->use_ext; pro_reply(d, cmd, out, 1); return;
    case 0xA2: d->eeprom_stores++; break;
    case 0xAC:
        if (n < 5 || b[1] != 0 || b[2] != 0xA5 || b[3] != 0 || b[4] != 0x3C) { nack = 1; break; }
        d->boot = 1;
        snprintf(d->name, sizeof d->name, "Asetek Pro Cooler Bootloader");
        break;
    default: nack = 1; break;
    }
    if (nack) { out[0] = cmd; pro_reply(d, 0x8F, out, 1); return; }
    pro_reply(d, cmd, out, 0);
}

/* ---------- AXi power supply behind the dongle ---------- */

static void linear11(double v, uint8_t *out)
{
    int e = -16;
    while (e < 15 && fabs(round(v / ldexp(1, e))) > 1023) e++;
    int m = (int)round(v / ldexp(1, e));
    int w = ((e & 0x1F) << 11) | (m & 0x7FF);
    out[0] = w & 0xFF; out[1] = (uint8_t)(w >> 8);
}

static double from_linear11(const uint8_t *b)
{
    int w = b[0] | b[1] << 8, e = w >> 11, m = w & 0x7FF;
    if (e > 15) e -= 32;
    if (m > 1023) m -= 2048;
    return m * ldexp(1, e);
}

static double psu_load(const device_t *d)
{
    return 320.0 + 60.0 * sin((now_seconds() - d->born) / 11.0);
}

static double psu_fan_rpm(const device_t *d)
{
    if (d->fan_index == 1) return d->fan_cmd * 20.0;
    double load = psu_load(d);
    return load < 400 ? 0 : (load - 400) * 4;
}

static double psu_temp(const device_t *d, int sensor)
{
    return 30.0 + 4 * sensor + psu_load(d) / 40.0 - psu_fan_rpm(d) / 400.0;
}

static const double page_volts[5] = { 12.05, 5.02, 3.34, -12.0, 5.0 };
static const double page_share[5] = { 0.85, 0.08, 0.06, 0.0, 0.01 };

/* 12 V output index (1-12) -> share of the 12 V load. */
static double output_share(const device_t *d, int index)
{
    if (index == 11) return 0.3;
    if (index == 12) return 0.1;
    return 0.6 / psu_channels(d);
}

/* Reads a PMBus register into out; returns its length or -1 when the supply refuses it. */
static int psu_read(device_t *d, int reg, uint8_t *out)
{
    double load = psu_load(d), v;
    int p = d->page;
    switch (reg) {
    case 0x00: out[0] = d->page; return 1;
    case 0x3B: out[0] = d->fan_cmd; return 1;
    case 0xF0: out[0] = d->fan_index; return 1;
    case 0xE7: out[0] = d->mon_index; return 1;
    case 0xD8: out[0] = d->ocp_mode; return 1;
    case 0xEC: out[0] = d->ocp_on[d->mon_index]; return 1;
    case 0x9A: memset(out, 0, 7); memcpy(out, d->model, strlen(d->model) > 7 ? 7 : strlen(d->model)); return 7;
    case 0x9B: out[0] = 1; out[1] = 4; out[2] = 12; return 3;
    case 0x88: v = 230.0; break;
    case 0x8A: v = 390.0; break;
    case 0x97: v = load / 0.92; break;
    case 0x89: v = load / 0.92 / 230.0; break;
    case 0x8B: v = page_volts[p]; break;
    case 0x8C: v = p == 3 ? 0.1 : load * page_share[p] / page_volts[p]; break;
    case 0x96: v = p == 3 ? 1.2 : load * page_share[p]; break;
    case 0x8D: case 0x8E: case 0x8F: v = psu_temp(d, reg - 0x8D); break;
    case 0x90: v = psu_fan_rpm(d); break;
    case 0xEE: v = load; break;
    case 0x40: v = d->ov_limit[p] ? d->ov_limit[p] : fabs(page_volts[p]) * 1.2; break;
    case 0x44: v = d->uv_limit[p] ? d->uv_limit[p] : fabs(page_volts[p]) * 0.8; break;
    case 0xE8: v = load * page_share[0] * output_share(d, d->mon_index) / 12.0; break;
    case 0xE9: v = load * page_share[0] * output_share(d, d->mon_index); break;
    case 0xEA:
        if (d->limit_pending[d->mon_index]) { d->limit_pending[d->mon_index] = 0; out[0] = out[1] = 0xFF; return 2; }
        v = d->ocp_limit[d->mon_index];
        break;
    default: return -1;
    }
    linear11(v, out);
    return 2;
}

static int psu_write(device_t *d, int reg, const uint8_t *b, int n)
{
    if (n < 1) return -1;
    switch (reg) {
    case 0x00: if (b[0] > 4) return -1; d->page = b[0]; return 0;
    case 0x3B: d->fan_cmd = b[0] > 100 ? 100 : b[0]; return 0;
    case 0xF0: if (b[0] > 1) return -1; d->fan_index = b[0]; return 0;
    case 0xE7: if (b[0] < 1 || b[0] > 12 || (b[0] <= 10 && b[0] > psu_channels(d))) return -1; d->mon_index = b[0]; return 0;
    case 0xD8: if (b[0] < 1 || b[0] > 2) return -1; d->ocp_mode = b[0]; return 0;
    case 0xEC: d->ocp_on[d->mon_index] = b[0]; return 0;
    case 0xEA: {
        if (n < 2) return -1;
        double a = from_linear11(b);
        if (a < 20 || a > 40) return -1;
        d->ocp_limit[d->mon_index] = a;
        d->limit_pending[d->mon_index] = 1;
        return 0;
    }
    case 0x40: if (n < 2) return -1; d->ov_limit[d->page] = from_linear11(b); return 0;
    default: return -1;
    }
}

static void psu_reply(device_t *d, const uint8_t *data, int n)
{
    uint8_t r[64];
    r[0] = 0x3C;
    for (int i = 0; i < n && i < 31; i++) { r[1 + 2 * i] = 0x50 | data[i] >> 4; r[2 + 2 * i] = 0xA0 | (data[i] & 0x0F); }
    reply(d, r, 1 + 2 * (uint32_t)(n < 31 ? n : 31));
}

static void psu_frame(device_t *d, const uint8_t *raw, uint32_t n)
{
    uint8_t b[256];
    uint32_t len = (n - 1) / 2;
    int bad = n < 3 || raw[0] != 0x3C || n % 2 == 0 || len > sizeof b;
    for (uint32_t i = 0; !bad && i < len; i++) {
        if ((raw[1 + 2 * i] & 0xF0) != 0x50 || (raw[2 + 2 * i] & 0xF0) != 0xA0) bad = 1;
        b[i] = (uint8_t)((raw[1 + 2 * i] & 0x0F) << 4 | (raw[2 + 2 * i] & 0x0F));
    }
    if (bad) { uint8_t e = 0xFE; reply(d, &e, 1); return; }
    uint8_t ack;
    switch (b[0]) {
    case 0: { uint8_t v[2] = { 1, 2 }; psu_reply(d, v, 2); return; }
    case 17: ack = 0; break;
    case 19: {
        int ok;
        if (len >= 4 && b[2] == 0) {
            ok = psu_read(d, b[1], d->memory) >= 0;
        } else {
            ok = len >= 4 && len >= 4u + b[3] && psu_write(d, b[1], b + 4, b[3]) == 0;
        }
        d->status = ok ? 0x00 : 0xFF;
        d->busy = 1;
        ack = d->status;
        break;
    }
    case 18: ack = d->busy ? 0x80 : d->status; d->busy = 0; break;
    case 8: psu_reply(d, d->memory, len >= 2 && b[1] <= 16 ? b[1] : 0); return;
    default: ack = 0xFF; break;
    }
    psu_reply(d, &ack, 1);
}

/* ---------- SiUSBXp API ---------- */

int SI_GetNumDevices(uint32_t *count)
{
    init_devices();
    uint32_t n = 0;
    for (int i = 0; i < device_count; i++) n += devices[i].enabled;
    *count = n;
    return SI_SUCCESS;
}

int SI_GetProductString(uint32_t index, char *buffer, uint32_t flags)
{
    device_t *d = listed(index);
    if (!d) return SI_DEVICE_NOT_FOUND;
    const char *s = flags == 0 ? d->serial : flags == 1 ? d->name : flags == 3 ? d->vid : flags == 4 ? d->pid : "";
    strcpy(buffer, s);
    return SI_SUCCESS;
}

int SI_Open(uint32_t index, void **handle)
{
    device_t *d = listed(index);
    if (!d) return SI_DEVICE_NOT_FOUND;
    d->rx_len = 0;
    *handle = &d->handle;
    return SI_SUCCESS;
}

int SI_Close(void *handle)
{
    return from_handle(handle) ? SI_SUCCESS : SI_INVALID_HANDLE;
}

int SI_Write(void *handle, const uint8_t *buffer, uint32_t n, uint32_t *written, void *overlapped)
{
    device_t *d = from_handle(handle);
    (void)overlapped;
    if (!d) return SI_INVALID_HANDLE;
    if (n == 0) return SI_INVALID_PARAMETER;
    d->rx_len = 0;
    switch (d->kind) {
    case KIND_V1: case KIND_V2: classic_write(d, buffer, n); break;
    case KIND_PRO: pro_write(d, buffer, n); break;
    default: psu_frame(d, buffer, n); break;
    }
    *written = n;
    return SI_SUCCESS;
}

int SI_Read(void *handle, uint8_t *buffer, uint32_t n, uint32_t *read, void *overlapped)
{
    device_t *d = from_handle(handle);
    (void)overlapped;
    if (!d) return SI_INVALID_HANDLE;
    *read = n < d->rx_len ? n : d->rx_len;
    memcpy(buffer, d->rx, *read);
    memmove(d->rx, d->rx + *read, d->rx_len - *read);
    d->rx_len -= *read;
    return *read ? SI_SUCCESS : SI_READ_TIMED_OUT;
}

int SI_FlushBuffers(void *handle, uint8_t transmit, uint8_t receive)
{
    device_t *d = from_handle(handle);
    (void)transmit;
    if (!d) return SI_INVALID_HANDLE;
    if (receive) d->rx_len = 0;
    return SI_SUCCESS;
}

int SI_SetTimeouts(uint32_t read, uint32_t write)
{
    read_timeout = read;
    write_timeout = write;
    return SI_SUCCESS;
}

int SI_GetTimeouts(uint32_t *read, uint32_t *write)
{
    *read = read_timeout;
    *write = write_timeout;
    return SI_SUCCESS;
}

int SI_CheckRXQueue(void *handle, uint32_t *bytes, uint32_t *status)
{
    device_t *d = from_handle(handle);
    if (!d) return SI_INVALID_HANDLE;
    *bytes = d->rx_len;
    *status = d->rx_len ? 2 : 0;
    return SI_SUCCESS;
}

int SI_SetBaudRate(void *handle, uint32_t baud)
{
    (void)baud;
    return from_handle(handle) ? SI_SUCCESS : SI_INVALID_HANDLE;
}

/* ---------- for the setupapi stand-in ---------- */

int standin_device_count(void)
{
    init_devices();
    return device_count;
}

/* USB\VID_1B1C&PID_0C12\SERIAL, as SI_DeviceRestartHandler builds it. */
void standin_instance_id(int i, char *out, int size)
{
    char id[160];
    snprintf(id, sizeof id, "USB\\VID_%s&PID_%s\\%s", devices[i].vid, devices[i].pid, devices[i].serial);
    for (char *c = id; *c; c++) if (*c >= 'a' && *c <= 'z') *c -= 32;
    snprintf(out, size, "%s", id);
}

/* Disabling drops the device from the list; enabling brings it back with its link reset. */
void standin_set_enabled(int i, int enabled)
{
    devices[i].enabled = enabled;
    devices[i].rx_len = 0;
    devices[i].busy = 0;
}

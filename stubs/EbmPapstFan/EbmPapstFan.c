/* Stand-in for EbmPapstFan.dll, the fan maker's native calculation library, which cannot be had here.
 * Exports the six functions CALRITIX declares; the build compiles this file into CALRITIX's output folder as EbmPapstFan.dll.
 * Fan data: the small table below (curves at nominal speed and 1.2 kg/m3); it is served once SET_XML_PATH_PC has named an
 * existing folder (the folder the real fan data would be in), else every fan is unknown.
 * Operating point by the fan laws: the system parabola p = k*Q^2 through the duty point meets the nominal curve at (Q0, p0);
 * speed = n_nom * Q / Q0 (at most the fan's maximum); fan efficiency that of Q0; shaft power = Q * p / efficiency;
 * motor efficiency = rated * (1 - 0.15 * (1 - load)^2); current from the electric power at cos phi 0.9 (3 phases from 300 V).
 *
 * int SET_XML_PATH_PC(folder): 0 when the folder exists, else 1.
 * int GET_PRODUCTS_PC(char** buffer): writes "id;code;" for each fan, returns their count (0 without data).
 * int GET_CALCULATION_FANMOTOR(s1, s2, INPUT, KEY, z1, z2, OUTPUT), KEY the fan's id or code:
 *   INPUT[0] air flow m3/h, [1] static pressure Pa, [2] air density kg/m3 (0: 1.2), [3] supply voltage V (0: 400);
 *   OUTPUT[0] air flow m3/h, [1] pressure Pa, [2] speed rpm, [3] shaft power kW, [4] electric power kW, [5] overall efficiency %,
 *   [6] current A, [7] fan efficiency %, [8] motor efficiency %, [9] speed in % of the maximum, [10] SFP kW/(m3/s).
 *   Returns 0, 1 unknown fan, 2 point out of the fan's range or motor overloaded, 3 no air flow or pressure.
 * int GET_STANDARDS_FANMOTOR(KEY, SIZE, TYP, ISOCLASS, PROTECTION, z1, z2, OUTPUT): the fan's size, type, insulation class and
 *   protection (15 chars at most); OUTPUT[0] rated power kW, [1] nominal speed, [2] maximum speed, [3] rated motor efficiency %,
 *   [4] best fan efficiency %, [5] air flow at best efficiency m3/h. Returns 0 or 1 (unknown fan).
 * int GET_TECHNICAL_DATA_PC(fan, char** buffer): "ID=..;CODE=..;SIZE=..;TYPE=..;NOMINAL_SPEED=..;MAX_SPEED=..;RATED_POWER_KW=..;
 *   ISOCLASS=..;PROTECTION=..;CURVE=Q:p:eta,..". Returns 0 or 1.
 * int CALCULATE_FANGRID(input, char** buffer), input "FAN=<id or code>;COUNT=<n>;AIRFLOW=<m3/h>;PRESSURE=<Pa>": each fan takes
 *   AIRFLOW / COUNT; writes "COUNT=..;AIRFLOW_PER_FAN=..;PRESSURE=..;SPEED=..;SHAFT_POWER_KW=..;ELECTRIC_POWER_KW=..;
 *   EFFICIENCY=..;CURRENT_A=..". Returns as GET_CALCULATION_FANMOTOR, 3 also for a COUNT below 1.
 * GET_PRODUCTS_PC's buffer is the caller's ANSI BSTR: its length stands in the 4 bytes before the text. The buffers of
 * GET_TECHNICAL_DATA_PC and CALCULATE_FANGRID are plain ANSI copies of the caller's 4,000 and 1,000,000 chars.
 * Writes stay within these lengths. */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define POINTS 5
#define TECHNICAL_DATA_ROOM 4000
#define FANGRID_ROOM 1000000

typedef struct {
    const char *id, *code, *size, *type, *isoclass, *protection;
    double nominal_speed, max_speed, rated_power, rated_motor_eff;
    double flow[POINTS], pressure[POINTS], eff[POINTS];
} Fan;

static const Fan FANS[] = {
    { "1001", "K3G250-AT", "250", "RadiCal", "B", "IP54", 3200, 3600, 0.5, 0.86,
      { 0, 400, 800, 1200, 1600 }, { 700, 650, 540, 360, 120 }, { 0, 0.50, 0.64, 0.58, 0.30 } },
    { "1002", "K3G355-AY", "355", "RadiCal", "F", "IP54", 2400, 2700, 1.35, 0.88,
      { 0, 1200, 2400, 3600, 4800 }, { 850, 800, 680, 460, 160 }, { 0, 0.56, 0.71, 0.65, 0.36 } },
    { "1003", "K3G450-PA", "450", "RadiPac", "F", "IP55", 1800, 2050, 3.0, 0.90,
      { 0, 2500, 5000, 7500, 10000 }, { 950, 900, 770, 520, 190 }, { 0, 0.59, 0.75, 0.69, 0.39 } },
};

static int data_loaded = 0;

static const Fan *find_fan(const char *key)
{
    if (!data_loaded || key == NULL)
        return NULL;
    for (size_t i = 0; i < sizeof FANS / sizeof FANS[0]; i++)
        if (strcmp(key, FANS[i].id) == 0 || strcmp(key, FANS[i].code) == 0)
            return &FANS[i];
    return NULL;
}

static double interpolate(const double *x, const double *y, double at)
{
    int i = 1;
    while (i < POINTS - 1 && at > x[i])
        i++;
    return y[i - 1] + (y[i] - y[i - 1]) * (at - x[i - 1]) / (x[i] - x[i - 1]);
}

/* out: air flow, pressure, speed, shaft kW, electric kW, overall %, current A, fan %, motor %, speed % of max, SFP */
static int operating_point(const Fan *fan, double flow, double pressure, double density, double voltage, double *out)
{
    if (fan == NULL)
        return 1;
    if (flow <= 0 || pressure <= 0)
        return 3;
    if (density <= 0) density = 1.2;
    if (voltage <= 0) voltage = 400;
    double p_curve = pressure * 1.2 / density;       /* the curve holds at 1.2 kg/m3 */
    double k = p_curve / (flow * flow), low = 0, high = fan->flow[POINTS - 1];
    if (interpolate(fan->flow, fan->pressure, high) - k * high * high > 0)
        return 2;
    for (int i = 0; i < 60; i++) {
        double mid = (low + high) / 2;
        if (interpolate(fan->flow, fan->pressure, mid) - k * mid * mid > 0) low = mid; else high = mid;
    }
    double speed = fan->nominal_speed * flow / low;
    double fan_eff = interpolate(fan->flow, fan->eff, low);
    double shaft = flow / 3600.0 * pressure / fan_eff / 1000.0;
    double load = shaft / fan->rated_power;
    if (speed > fan->max_speed || fan_eff <= 0 || load > 1.0)
        return 2;
    double motor_eff = fan->rated_motor_eff * (1 - 0.15 * (1 - load) * (1 - load));
    double electric = shaft / motor_eff;
    double current = voltage >= 300 ? electric * 1000 / (sqrt(3.0) * voltage * 0.9) : electric * 1000 / (voltage * 0.9);
    double values[] = { flow, pressure, speed, shaft, electric, fan_eff * motor_eff * 100, current, fan_eff * 100,
                        motor_eff * 100, speed / fan->max_speed * 100, electric / (flow / 3600.0) };
    memcpy(out, values, sizeof values);
    return 0;
}

static size_t bstr_room(char **buffer)
{
    return (buffer == NULL || *buffer == NULL) ? 0 : ((uint32_t *)*buffer)[-1];
}

static void copy16(char *target, const char *text)
{
    if (target != NULL) {
        strncpy(target, text, 15);
        target[15] = '\0';
    }
}

int SET_XML_PATH_PC(const char *folder)
{
    struct stat info;
    data_loaded = folder != NULL && stat(folder, &info) == 0 && S_ISDIR(info.st_mode);
    return data_loaded ? 0 : 1;
}

int GET_PRODUCTS_PC(char **buffer)
{
    if (!data_loaded)
        return 0;
    size_t room = bstr_room(buffer), used = 0;
    int count = 0;
    for (size_t i = 0; i < sizeof FANS / sizeof FANS[0]; i++) {
        int n = snprintf(*buffer + used, room - used, "%s;%s;", FANS[i].id, FANS[i].code);
        if (n < 0 || (size_t)n >= room - used)
            break;
        used += n;
        count++;
    }
    return count;
}

int GET_CALCULATION_FANMOTOR(int s1, int s2, const double *input, const char *key, int z1, int z2, double *output)
{
    double values[11];
    int status = operating_point(find_fan(key), input[0], input[1], input[2], input[3], values);
    if (status == 0)
        memcpy(output, values, sizeof values);
    return status;
}

int GET_STANDARDS_FANMOTOR(const char *key, char *size, char *typ, char *isoclass, char *protection, int z1, int z2, double *output)
{
    const Fan *fan = find_fan(key);
    if (fan == NULL)
        return 1;
    copy16(size, fan->size);
    copy16(typ, fan->type);
    copy16(isoclass, fan->isoclass);
    copy16(protection, fan->protection);
    int best = 0;
    for (int i = 1; i < POINTS; i++)
        if (fan->eff[i] > fan->eff[best]) best = i;
    double values[] = { fan->rated_power, fan->nominal_speed, fan->max_speed, fan->rated_motor_eff * 100, fan->eff[best] * 100, fan->flow[best] };
    memcpy(output, values, sizeof values);
    return 0;
}

int GET_TECHNICAL_DATA_PC(const char *description, char **buffer)
{
    const Fan *fan = find_fan(description);
    size_t room = TECHNICAL_DATA_ROOM;
    if (fan == NULL)
        return 1;
    int used = snprintf(*buffer, room, "ID=%s;CODE=%s;SIZE=%s;TYPE=%s;NOMINAL_SPEED=%.0f;MAX_SPEED=%.0f;RATED_POWER_KW=%.2f;ISOCLASS=%s;PROTECTION=%s;CURVE=",
                        fan->id, fan->code, fan->size, fan->type, fan->nominal_speed, fan->max_speed, fan->rated_power, fan->isoclass, fan->protection);
    for (int i = 0; i < POINTS && used > 0 && (size_t)used < room; i++)
        used += snprintf(*buffer + used, room - used, "%s%.0f:%.0f:%.2f", i ? "," : "", fan->flow[i], fan->pressure[i], fan->eff[i]);
    return 0;
}

static const char *field(const char *text, const char *name, char *value, size_t room)
{
    size_t length = strlen(name);
    for (const char *at = text; at != NULL && *at; at = strchr(at, ';') ? strchr(at, ';') + 1 : NULL) {
        if (strncmp(at, name, length) == 0 && at[length] == '=') {
            size_t n = strcspn(at + length + 1, ";");
            if (n >= room) n = room - 1;
            memcpy(value, at + length + 1, n);
            value[n] = '\0';
            return value;
        }
    }
    value[0] = '\0';
    return value;
}

int CALCULATE_FANGRID(const char *input, char **buffer)
{
    char fan_key[64], count_text[32], flow_text[32], pressure_text[32];
    if (input == NULL)
        return 3;
    field(input, "FAN", fan_key, sizeof fan_key);
    int count = atoi(field(input, "COUNT", count_text, sizeof count_text));
    double flow = strtod(field(input, "AIRFLOW", flow_text, sizeof flow_text), NULL);
    double pressure = strtod(field(input, "PRESSURE", pressure_text, sizeof pressure_text), NULL);
    const Fan *fan = find_fan(fan_key);
    if (fan == NULL)
        return 1;
    if (count < 1)
        return 3;
    double values[11];
    int status = operating_point(fan, flow / count, pressure, 1.2, 400, values);
    if (status == 0)
        snprintf(*buffer, FANGRID_ROOM, "COUNT=%d;AIRFLOW_PER_FAN=%.1f;PRESSURE=%.1f;SPEED=%.0f;SHAFT_POWER_KW=%.3f;ELECTRIC_POWER_KW=%.3f;EFFICIENCY=%.1f;CURRENT_A=%.2f",
                 count, values[0], values[1], values[2], values[3] * count, values[4] * count, values[5], values[6] * count);
    return status;
}

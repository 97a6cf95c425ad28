/*
 * Stand-in for the native driver library PM100D_Drv_32.dll and for the optical power meter it drives over USB.
 * Neither can be had here. This file is written from the calls and doc comments of the C# wrapper
 * (src/PM100D_Drv.cs) and is not the maker's driver: it keeps a table of sessions, checks every argument the
 * way the wrapper's comments describe, answers with its own status codes and texts, and puts a plain simulated
 * meter behind each session. The light on the sensor is read from the environment at each measurement:
 * PM100D_STANDIN_POWER (optical power in W) and PM100D_STANDIN_FREQ (pulse rate in Hz); either unset is 0.
 * Build: gcc -shared -fPIC -o PM100D_Drv_32.dll PM100D_Drv_32.c -lm
 */
#include <ctype.h>
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

/* Status codes */
#define PM100D_SUCCESS					0
#define PM100D_ERR_INVALID_SESSION		(-1001)
#define PM100D_ERR_RSRC_NOT_FOUND		(-1002)
#define PM100D_ERR_NOT_SUPPORTED		(-1003)
#define PM100D_ERR_PARAM_RANGE			(-1004)
#define PM100D_ERR_INVALID_ATTR			(-1005)
#define PM100D_ERR_INVALID_REGISTER		(-1006)
#define PM100D_ERR_TIMEOUT				(-1007)
#define PM100D_ERR_INSTRUMENT			(-1008)
#define PM100D_ERR_NO_FREE_SESSION		(-1009)

static const struct { int code; const char *text; } statusTexts[] = {
	{ PM100D_SUCCESS,				"Operation completed successfully" },
	{ PM100D_ERR_INVALID_SESSION,	"Invalid session handle: the session is not open" },
	{ PM100D_ERR_RSRC_NOT_FOUND,	"Resource not found: expected USB<n>::<vendor>::<product>::<serial>::INSTR" },
	{ PM100D_ERR_NOT_SUPPORTED,		"Instrument not supported: the ID query found an unknown product code" },
	{ PM100D_ERR_PARAM_RANGE,		"Parameter out of range" },
	{ PM100D_ERR_INVALID_ATTR,		"Invalid attribute: use 0 (set value), 1 (minimum), 2 (maximum) or 3 (default)" },
	{ PM100D_ERR_INVALID_REGISTER,	"Invalid register for this operation" },
	{ PM100D_ERR_TIMEOUT,			"Timeout: no data available from the instrument" },
	{ PM100D_ERR_INSTRUMENT,		"Instrument error: read the error queue with errorQuery" },
	{ PM100D_ERR_NO_FREE_SESSION,	"Too many open sessions" },
};

#define MANUFACTURER		"Thorlabs"
#define DEVICE_NAME			"PM100D"
#define FIRMWARE_REVISION	"0.9.0.0"
#define DRIVER_REVISION		"PM100D_Drv_32 stand-in, version 1.0.0"
#define SENSOR_NAME			"STANDIN-PD"
#define SENSOR_SERIAL		"SPD0000001"
#define CALIBRATION_MSG		"Stand-in photodiode, not calibrated"

#define MAX_SESSIONS		64
#define MAX_ERRORS			10
#define TEXT_SIZE			256
#define DARK_ADJUST_SECONDS	0.5

/* Settings. Those up to ACCEL_TAU are read with an attribute; the rest are read as their value alone. */
enum {
	ATTENUATION, BEAM_DIA, WAVELENGTH, PD_RESPONSIVITY, THERMO_RESPONSIVITY, PYRO_RESPONSIVITY,
	ENERGY_RANGE, ENERGY_REF, POWER_RANGE, POWER_REF, PEAK_THRESHOLD, ACCEL_TAU,
	AVG_CNT, LINE_FREQ, BRIGHTNESS, CONTRAST, POWER_UNIT, INPUT_ADAPTER,
	ENERGY_REF_STATE, POWER_AUTORANGE, POWER_REF_STATE, INPUT_FILTER_STATE, ACCEL_STATE, ACCEL_MODE,
	SETTING_COUNT
};

static const struct { double min, max, dflt; } settingRange[SETTING_COUNT] = {
	[ATTENUATION]			= { -100, 999.999999, 0 },
	[BEAM_DIA]				= { 1e-4, 1e-2, 1e-3 },
	[WAVELENGTH]			= { 1.18e-10, 1.5e-5, 6.35e-7 },
	[PD_RESPONSIVITY]		= { 1e-4, 2, 0.5 },
	[THERMO_RESPONSIVITY]	= { 0.01, 1000, 1 },
	[PYRO_RESPONSIVITY]		= { 0.001, 1000, 1 },
	[ENERGY_RANGE]			= { 0, 10, 1 },
	[ENERGY_REF]			= { -50, 50, 0 },
	[POWER_RANGE]			= { 0, 10, 10 },
	[POWER_REF]				= { -150, 150, 0 },
	[PEAK_THRESHOLD]		= { 0, 1200, 0 },
	[ACCEL_TAU]				= { 0.07, 0.2, 0.1 },
	[AVG_CNT]				= { 1, 1000, 1 },
	[LINE_FREQ]				= { 0, 60, 50 },
	[BRIGHTNESS]			= { 0, 1, 1 },
	[CONTRAST]				= { 0, 1, 1 },
	[POWER_UNIT]			= { 0, 1, 0 },
	[INPUT_ADAPTER]			= { 0, 3, 0 },
	[ENERGY_REF_STATE]		= { 0, 1, 0 },
	[POWER_AUTORANGE]		= { 0, 1, 1 },
	[POWER_REF_STATE]		= { 0, 1, 0 },
	[INPUT_FILTER_STATE]	= { 0, 1, 0 },
	[ACCEL_STATE]			= { 0, 1, 0 },
	[ACCEL_MODE]			= { 0, 1, 0 },
};

/* Registers 0 to 23 as PM100D_DrvConstants numbers them; these bits are the writable ones. */
#define REGISTER_COUNT	24
#define REG_STB			0
static const uint32_t writableRegisters = (1u << 1) | (1u << 3) | (1u << 6) | (1u << 7) | (1u << 8) | (1u << 11)
	| (1u << 12) | (1u << 13) | (1u << 16) | (1u << 17) | (1u << 18) | (1u << 21) | (1u << 22) | (1u << 23);

typedef struct {
	int open;						/* 1 while the session is open, -1 while it is being opened */
	char serial[TEXT_SIZE];
	double setting[SETTING_COUNT];
	int16_t reg[REGISTER_COUNT];
	time_t clockOffset;				/* meter's clock minus the machine's UTC time, in seconds */
	double darkOffset;
	int darkRunning;
	double darkStart;
	uint16_t errorQueryMode;
	int errorCount;
	int32_t errorNumber[MAX_ERRORS];
	const char *errorText[MAX_ERRORS];
	char reply[TEXT_SIZE];
	size_t replyLen, replyPos;
} Meter;

static Meter sessions[MAX_SESSIONS];

/* The meter of an open session, or NULL; the handle is the slot's number plus one. */
static Meter *meterOf(intptr_t handle)
{
	if (handle < 1 || handle > MAX_SESSIONS || __atomic_load_n(&sessions[handle - 1].open, __ATOMIC_ACQUIRE) != 1)
		return NULL;
	return &sessions[handle - 1];
}

#define METER_OR_FAIL(m, handle) Meter *m = meterOf(handle); if (!m) return PM100D_ERR_INVALID_SESSION

static double monotonicSeconds(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return ts.tv_sec + ts.tv_nsec / 1e9;
}

static double environmentValue(const char *name)
{
	const char *text = getenv(name);
	return text ? strtod(text, NULL) : 0;
}

static void copyText(char *target, const char *text)
{
	if (target)
		snprintf(target, TEXT_SIZE, "%s", text);
}

static void pushError(Meter *m, int32_t number, const char *text)
{
	if (m->errorCount == MAX_ERRORS)
		return;
	m->errorNumber[m->errorCount] = number;
	m->errorText[m->errorCount++] = text;
}

/* Completes a running dark adjustment once its time is up: the offset becomes the light on the sensor. */
static void updateDarkAdjust(Meter *m)
{
	if (m->darkRunning && monotonicSeconds() - m->darkStart >= DARK_ADJUST_SECONDS) {
		m->darkOffset = environmentValue("PM100D_STANDIN_POWER");
		m->darkRunning = 0;
	}
}

static void resetMeter(Meter *m)
{
	for (int i = 0; i < SETTING_COUNT; i++)
		m->setting[i] = settingRange[i].dflt;
	m->darkOffset = 0;
	m->darkRunning = 0;
}

/* ---- Sessions ---- */

int PM100D_errorMessage(intptr_t handle, int statusCode, char *description)
{
	(void)handle;
	for (size_t i = 0; i < sizeof statusTexts / sizeof statusTexts[0]; i++)
		if (statusTexts[i].code == statusCode) {
			copyText(description, statusTexts[i].text);
			return PM100D_SUCCESS;
		}
	if (description)
		snprintf(description, TEXT_SIZE, "Unknown status code %d", statusCode);
	return PM100D_SUCCESS;
}

int PM100D_reset(intptr_t handle)
{
	METER_OR_FAIL(m, handle);
	resetMeter(m);
	return PM100D_SUCCESS;
}

/* Resource name: USB<n>::<vendor>::<product>::<serial>::INSTR */
int PM100D_init(const char *resourceName, uint16_t idQuery, uint16_t resetDevice, intptr_t *handle)
{
	static const char *const products[] = { "0x100B", "0x100C", "0x100E", "0x100F" };
	char field[5][TEXT_SIZE];
	int count = 0;
	const char *p = resourceName;
	*handle = 0;
	while (p && count < 5) {
		const char *end = strstr(p, "::");
		size_t len = end ? (size_t)(end - p) : strlen(p);
		if (len == 0 || len >= TEXT_SIZE)
			return PM100D_ERR_RSRC_NOT_FOUND;
		memcpy(field[count], p, len);
		field[count++][len] = '\0';
		p = end ? end + 2 : NULL;
	}
	if (p || count != 5 || strncmp(field[0], "USB", 3) != 0 || strcmp(field[4], "INSTR") != 0)
		return PM100D_ERR_RSRC_NOT_FOUND;
	if (idQuery) {
		size_t i = 0;
		while (i < sizeof products / sizeof products[0] && strcasecmp(field[2], products[i]) != 0)
			i++;
		if (i == sizeof products / sizeof products[0])
			return PM100D_ERR_NOT_SUPPORTED;
	}
	for (int slot = 0; slot < MAX_SESSIONS; slot++) {
		int expected = 0;
		if (!__atomic_compare_exchange_n(&sessions[slot].open, &expected, -1, 0, __ATOMIC_ACQ_REL, __ATOMIC_ACQUIRE))
			continue;
		Meter *m = &sessions[slot];
		*m = (Meter){ .open = -1, .errorQueryMode = 1 };
		copyText(m->serial, field[3]);
		resetMeter(m);
		if (resetDevice)
			resetMeter(m);
		__atomic_store_n(&m->open, 1, __ATOMIC_RELEASE);
		*handle = slot + 1;
		return PM100D_SUCCESS;
	}
	return PM100D_ERR_NO_FREE_SESSION;
}

int PM100D_close(intptr_t handle)
{
	METER_OR_FAIL(m, handle);
	__atomic_store_n(&m->open, 0, __ATOMIC_RELEASE);
	return PM100D_SUCCESS;
}

/* ---- Identity, errors, raw commands ---- */

int PM100D_identificationQuery(intptr_t handle, char *manufacturer, char *device, char *serial, char *firmware)
{
	METER_OR_FAIL(m, handle);
	copyText(manufacturer, MANUFACTURER);
	copyText(device, DEVICE_NAME);
	copyText(serial, m->serial);
	copyText(firmware, FIRMWARE_REVISION);
	return PM100D_SUCCESS;
}

int PM100D_revisionQuery(intptr_t handle, char *driverRevision, char *firmwareRevision)
{
	if (!meterOf(handle))
		return PM100D_ERR_INVALID_SESSION;
	copyText(driverRevision, DRIVER_REVISION);
	copyText(firmwareRevision, FIRMWARE_REVISION);
	return PM100D_SUCCESS;
}

int PM100D_getCalibrationMsg(intptr_t handle, char *message)
{
	if (!meterOf(handle))
		return PM100D_ERR_INVALID_SESSION;
	copyText(message, CALIBRATION_MSG);
	return PM100D_SUCCESS;
}

int PM100D_getSensorInfo(intptr_t handle, char *name, char *serial, char *calibration, int16_t *type, int16_t *subtype, int16_t *flags)
{
	if (!meterOf(handle))
		return PM100D_ERR_INVALID_SESSION;
	copyText(name, SENSOR_NAME);
	copyText(serial, SENSOR_SERIAL);
	copyText(calibration, CALIBRATION_MSG);
	*type = 1;			/* photodiode */
	*subtype = 1;		/* diode disk sensor */
	*flags = 1 | 4 | 8;	/* power sensor, response settable, wavelength settable */
	return PM100D_SUCCESS;
}

int PM100D_selfTest(intptr_t handle, int16_t *result)
{
	if (!meterOf(handle))
		return PM100D_ERR_INVALID_SESSION;
	*result = 0;
	return PM100D_SUCCESS;
}

int PM100D_errorQueryMode(intptr_t handle, uint16_t mode)
{
	METER_OR_FAIL(m, handle);
	m->errorQueryMode = mode;
	return PM100D_SUCCESS;
}

int PM100D_errorQuery(intptr_t handle, int32_t *number, char *message)
{
	METER_OR_FAIL(m, handle);
	if (m->errorCount == 0) {
		*number = 0;
		copyText(message, "No error");
		return PM100D_SUCCESS;
	}
	*number = m->errorNumber[0];
	copyText(message, m->errorText[0]);
	m->errorCount--;
	memmove(m->errorNumber, m->errorNumber + 1, m->errorCount * sizeof m->errorNumber[0]);
	memmove(m->errorText, m->errorText + 1, m->errorCount * sizeof m->errorText[0]);
	return PM100D_SUCCESS;
}

int PM100D_writeRaw(intptr_t handle, const char *command)
{
	METER_OR_FAIL(m, handle);
	size_t len = strlen(command);
	while (len > 0 && isspace((unsigned char)command[len - 1]))
		len--;
	if (len == 5 && strncasecmp(command, "*IDN?", 5) == 0) {
		int n = snprintf(m->reply, TEXT_SIZE, "%s,%s,%s,%s\n", MANUFACTURER, DEVICE_NAME, m->serial, FIRMWARE_REVISION);
		m->replyLen = n < TEXT_SIZE ? (size_t)n : TEXT_SIZE - 1;
		m->replyPos = 0;
		return PM100D_SUCCESS;
	}
	if (len == 4 && strncasecmp(command, "*RST", 4) == 0) {
		resetMeter(m);
		return PM100D_SUCCESS;
	}
	pushError(m, -113, "Undefined header");
	return m->errorQueryMode ? PM100D_ERR_INSTRUMENT : PM100D_SUCCESS;
}

int PM100D_readRaw(intptr_t handle, char *buffer, uint32_t size, uint32_t *count)
{
	METER_OR_FAIL(m, handle);
	*count = 0;
	if (m->replyPos == m->replyLen)
		return PM100D_ERR_TIMEOUT;
	size_t n = m->replyLen - m->replyPos;
	if (n > size)
		n = size;
	memcpy(buffer, m->reply + m->replyPos, n);
	if (n < size)
		buffer[n] = '\0';
	m->replyPos += n;
	*count = (uint32_t)n;
	return PM100D_SUCCESS;
}

/* ---- Clock and registers ---- */

int PM100D_setTime(intptr_t handle, int16_t year, int16_t month, int16_t day, int16_t hour, int16_t minute, int16_t second)
{
	static const int daysInMonth[] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
	METER_OR_FAIL(m, handle);
	int leap = (year % 4 == 0 && year % 100 != 0) || year % 400 == 0;
	if (year < 1 || month < 1 || month > 12 || day < 1 || day > daysInMonth[month - 1] + (month == 2 && leap)
		|| hour < 0 || hour > 23 || minute < 0 || minute > 59 || second < 0 || second > 59)
		return PM100D_ERR_PARAM_RANGE;
	struct tm t = { .tm_year = year - 1900, .tm_mon = month - 1, .tm_mday = day, .tm_hour = hour, .tm_min = minute, .tm_sec = second };
	m->clockOffset = timegm(&t) - time(NULL);
	return PM100D_SUCCESS;
}

int PM100D_getTime(intptr_t handle, int16_t *year, int16_t *month, int16_t *day, int16_t *hour, int16_t *minute, int16_t *second)
{
	METER_OR_FAIL(m, handle);
	time_t now = time(NULL) + m->clockOffset;
	struct tm t;
	gmtime_r(&now, &t);
	*year = (int16_t)(t.tm_year + 1900);
	*month = (int16_t)(t.tm_mon + 1);
	*day = (int16_t)t.tm_mday;
	*hour = (int16_t)t.tm_hour;
	*minute = (int16_t)t.tm_min;
	*second = (int16_t)t.tm_sec;
	return PM100D_SUCCESS;
}

int PM100D_writeRegister(intptr_t handle, int16_t registerId, int16_t value)
{
	METER_OR_FAIL(m, handle);
	if (registerId < 0 || registerId >= REGISTER_COUNT || !(writableRegisters & (1u << registerId)))
		return PM100D_ERR_INVALID_REGISTER;
	m->reg[registerId] = value;
	return PM100D_SUCCESS;
}

int PM100D_readRegister(intptr_t handle, int16_t registerId, int16_t *value)
{
	METER_OR_FAIL(m, handle);
	if (registerId < 0 || registerId >= REGISTER_COUNT)
		return PM100D_ERR_INVALID_REGISTER;
	if (registerId == REG_STB)
		*value = m->errorCount ? 4 : 0;
	else
		*value = writableRegisters & (1u << registerId) ? m->reg[registerId] : 0;
	return PM100D_SUCCESS;
}

/* ---- Settings ---- */

static int setSetting(intptr_t handle, int which, double value)
{
	METER_OR_FAIL(m, handle);
	if (value < settingRange[which].min || value > settingRange[which].max
		|| (which == LINE_FREQ && value != 0 && value != 50 && value != 60)
		|| (which == ACCEL_TAU && value != 0.07 && value != 0.1 && value != 0.2))
		return PM100D_ERR_PARAM_RANGE;
	m->setting[which] = value;
	return PM100D_SUCCESS;
}

static int getSetting(intptr_t handle, int which, int16_t attribute, double *value)
{
	METER_OR_FAIL(m, handle);
	switch (attribute) {
	case 0: *value = m->setting[which]; break;
	case 1: *value = settingRange[which].min; break;
	case 2: *value = settingRange[which].max; break;
	case 3: *value = settingRange[which].dflt; break;
	default: return PM100D_ERR_INVALID_ATTR;
	}
	return PM100D_SUCCESS;
}

/* A setter, a getter with an attribute, and a getter of the value alone, converted to the wrapper's type. */
#define SETTER(name, type, which) \
	int PM100D_set##name(intptr_t handle, type value) { return setSetting(handle, which, value); }
#define GETTER_ATTR(name, which) \
	int PM100D_get##name(intptr_t handle, int16_t attribute, double *value) { return getSetting(handle, which, attribute, value); }
#define GETTER(name, type, which) \
	int PM100D_get##name(intptr_t handle, type *value) \
	{ double v; int status = getSetting(handle, which, 0, &v); if (status == PM100D_SUCCESS) *value = (type)v; return status; }

SETTER(Attenuation, double, ATTENUATION)					GETTER_ATTR(Attenuation, ATTENUATION)
SETTER(BeamDia, double, BEAM_DIA)							GETTER_ATTR(BeamDia, BEAM_DIA)
SETTER(Wavelength, double, WAVELENGTH)						GETTER_ATTR(Wavelength, WAVELENGTH)
SETTER(PhotodiodeResponsivity, double, PD_RESPONSIVITY)		GETTER_ATTR(PhotodiodeResponsivity, PD_RESPONSIVITY)
SETTER(ThermopileResponsivity, double, THERMO_RESPONSIVITY)	GETTER_ATTR(ThermopileResponsivity, THERMO_RESPONSIVITY)
SETTER(PyrosensorResponsivity, double, PYRO_RESPONSIVITY)	GETTER_ATTR(PyrosensorResponsivity, PYRO_RESPONSIVITY)
SETTER(EnergyRange, double, ENERGY_RANGE)					GETTER_ATTR(EnergyRange, ENERGY_RANGE)
SETTER(EnergyRef, double, ENERGY_REF)						GETTER_ATTR(EnergyRef, ENERGY_REF)
SETTER(PowerRange, double, POWER_RANGE)						GETTER_ATTR(PowerRange, POWER_RANGE)
SETTER(PowerRef, double, POWER_REF)							GETTER_ATTR(PowerRef, POWER_REF)
SETTER(PeakThreshold, double, PEAK_THRESHOLD)				GETTER_ATTR(PeakThreshold, PEAK_THRESHOLD)
SETTER(AccelTau, double, ACCEL_TAU)							GETTER_ATTR(AccelTau, ACCEL_TAU)
SETTER(AvgCnt, int16_t, AVG_CNT)							GETTER(AvgCnt, int16_t, AVG_CNT)
SETTER(LineFrequency, double, LINE_FREQ)					GETTER(LineFrequency, int16_t, LINE_FREQ)
SETTER(DispBrightness, double, BRIGHTNESS)					GETTER(DispBrightness, double, BRIGHTNESS)
SETTER(DispContrast, double, CONTRAST)						GETTER(DispContrast, double, CONTRAST)
SETTER(PowerUnit, int16_t, POWER_UNIT)						GETTER(PowerUnit, int16_t, POWER_UNIT)
SETTER(InputAdapterType, int16_t, INPUT_ADAPTER)			GETTER(InputAdapterType, int16_t, INPUT_ADAPTER)
SETTER(EnergyRefState, uint16_t, ENERGY_REF_STATE)			GETTER(EnergyRefState, uint16_t, ENERGY_REF_STATE)
SETTER(PowerAutoRange, uint16_t, POWER_AUTORANGE)			GETTER(PowerAutorange, uint16_t, POWER_AUTORANGE)
SETTER(PowerRefState, uint16_t, POWER_REF_STATE)			GETTER(PowerRefState, uint16_t, POWER_REF_STATE)
SETTER(InputFilterState, uint16_t, INPUT_FILTER_STATE)		GETTER(InputFilterState, uint16_t, INPUT_FILTER_STATE)
SETTER(AccelState, uint16_t, ACCEL_STATE)					GETTER(AccelState, uint16_t, ACCEL_STATE)
SETTER(AccelMode, uint16_t, ACCEL_MODE)						GETTER(AccelMode, uint16_t, ACCEL_MODE)

int PM100D_getFreqRange(intptr_t handle, double *lower, double *upper)
{
	if (!meterOf(handle))
		return PM100D_ERR_INVALID_SESSION;
	*lower = 0;
	*upper = 100000;
	return PM100D_SUCCESS;
}

/* ---- Dark adjustment and measurements ---- */

int PM100D_startDarkAdjust(intptr_t handle)
{
	METER_OR_FAIL(m, handle);
	m->darkRunning = 1;
	m->darkStart = monotonicSeconds();
	return PM100D_SUCCESS;
}

int PM100D_cancelDarkAdjust(intptr_t handle)
{
	METER_OR_FAIL(m, handle);
	m->darkRunning = 0;
	return PM100D_SUCCESS;
}

int PM100D_getDarkAdjustState(intptr_t handle, int16_t *state)
{
	METER_OR_FAIL(m, handle);
	updateDarkAdjust(m);
	*state = (int16_t)m->darkRunning;
	return PM100D_SUCCESS;
}

int PM100D_getDarkOffset(intptr_t handle, double *offset)
{
	METER_OR_FAIL(m, handle);
	updateDarkAdjust(m);
	*offset = m->darkOffset;
	return PM100D_SUCCESS;
}

/* The optical power reaching the meter in W, after the dark offset and the attenuation. */
static double powerWatts(Meter *m)
{
	updateDarkAdjust(m);
	return (environmentValue("PM100D_STANDIN_POWER") - m->darkOffset) * pow(10, m->setting[ATTENUATION] / 10);
}

static double beamArea(Meter *m)
{
	double d = m->setting[BEAM_DIA];
	return M_PI * d * d / 4;
}

/* The energy of one pulse in J; fails with a timeout while no pulse comes. */
static int pulseEnergy(Meter *m, double *energy)
{
	double frequency = environmentValue("PM100D_STANDIN_FREQ");
	if (frequency == 0)
		return PM100D_ERR_TIMEOUT;
	*energy = powerWatts(m) / frequency;
	return PM100D_SUCCESS;
}

int PM100D_measPower(intptr_t handle, double *power)
{
	METER_OR_FAIL(m, handle);
	double p = powerWatts(m);
	if (m->setting[POWER_UNIT] == 1) {
		if (p <= 0)
			return PM100D_ERR_PARAM_RANGE;
		p = 10 * log10(p / 1e-3);
	}
	if (m->setting[POWER_REF_STATE])
		p -= m->setting[POWER_REF];
	*power = p;
	return PM100D_SUCCESS;
}

int PM100D_measPowerDens(intptr_t handle, double *density)
{
	METER_OR_FAIL(m, handle);
	*density = powerWatts(m) / beamArea(m);
	return PM100D_SUCCESS;
}

int PM100D_measEnergy(intptr_t handle, double *energy)
{
	METER_OR_FAIL(m, handle);
	double e;
	int status = pulseEnergy(m, &e);
	if (status != PM100D_SUCCESS)
		return status;
	*energy = m->setting[ENERGY_REF_STATE] ? e - m->setting[ENERGY_REF] : e;
	return PM100D_SUCCESS;
}

int PM100D_measEnergyDens(intptr_t handle, double *density)
{
	METER_OR_FAIL(m, handle);
	double e;
	int status = pulseEnergy(m, &e);
	if (status == PM100D_SUCCESS)
		*density = e / beamArea(m);
	return status;
}

int PM100D_measFreq(intptr_t handle, double *frequency)
{
	if (!meterOf(handle))
		return PM100D_ERR_INVALID_SESSION;
	*frequency = environmentValue("PM100D_STANDIN_FREQ");
	return PM100D_SUCCESS;
}

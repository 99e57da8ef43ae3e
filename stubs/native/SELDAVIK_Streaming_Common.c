/*
 * Stand-in for the Privalix gateway's native streaming library "SELDAVIK_Streaming_Common": plays the gateways on this
 * machine. The settings file that the environment variable SELDAVIK_STREAMING_SETTINGS names (read at each InitSession)
 * holds the addresses at which a gateway answers and the signals each one streams, a line each:
 *     address=127.0.0.1
 *     signal=<signal path>;<sample rate in Hz>;<unit>
 * Sessions hold devices; a device is inactive until connected, then initialized (0), running (2) after a start and
 * initialized again after a stop. A running device makes, for every signal registered with it, one sample per sample
 * period since its start (a 1 Hz sawtooth from 0 to 1, plus ten times the signal's line number); reads take them in
 * order. The list calls use the two-call pattern: with no buffer they give the count, then fill up to the given size.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define SUCCESS 0
#define SELDAVIK_STREAM_ERROR -1
#define SELDAVIK_STREAM_STOPPED -2
#define SELDAVIK_STREAM_WRONG_ID -3
#define SELDAVIK_STREAM_WRONG_STATE -4
#define SELDAVIK_STREAM_INACTIVE -5
#define SELDAVIK_STREAM_SIG_NOT_AVAIL -100

#define STATE_INITIALIZED 0
#define STATE_RUNNING 2

#define SERV_TYPE_LEN 16
#define ERR_MSG_LEN 128
#define SIGNAL_PATH_LEN 128

#define MAX_SESSIONS 64
#define MAX_DEVICES 16
#define MAX_SIGNALS 128
#define MAX_ADDRESSES 16

typedef struct { int32_t SesId; int32_t DevId; int32_t SigId; char SigPath[SIGNAL_PATH_LEN]; double SetpointSampleRateFreq; double ActualSampleRateFreq; char SigUnit[SIGNAL_PATH_LEN]; } SELDAVIK_Stream_Signal;
typedef struct { char Type[SERV_TYPE_LEN]; uint16_t Port; } SELDAVIK_Stream_Service;
typedef struct { int32_t Code; char Message[ERR_MSG_LEN]; } SELDAVIK_Stream_Error;
typedef struct { char SigPath[SIGNAL_PATH_LEN]; } SELDAVIK_Stream_Path;

/* A signal the gateways stream, from the settings file. */
typedef struct { char path[SIGNAL_PATH_LEN]; double rate; char unit[SIGNAL_PATH_LEN]; } gateway_signal;

/* A signal registered with a device of a session. */
typedef struct { int used; int32_t sesId; int32_t devId; int32_t sigId; int gatewaySignal; double setpoint; double rate; uint64_t consumed; uint64_t order; } group_signal;

typedef struct {
	int used; int32_t devId; int state; int legacyDataRate; double packetRate; uint16_t streamingPort;
	struct timespec start; int32_t errCode; char errMsg[ERR_MSG_LEN]; group_signal signals[MAX_SIGNALS];
} device;

typedef struct { int used; int32_t sesId; int syncAsync; device devices[MAX_DEVICES]; } session;

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static session s_sessions[MAX_SESSIONS];
static char s_addresses[MAX_ADDRESSES][64];
static int s_addressCount;
static gateway_signal s_signals[MAX_SIGNALS];
static int s_signalCount;
static uint64_t s_registrations;

static void copy_text(char *target, size_t size, const char *text)
{
	strncpy(target, text, size - 1);
	target[size - 1] = 0;
}

static void load_settings(void)
{
	const char *name = getenv("SELDAVIK_STREAMING_SETTINGS");
	FILE *file = name ? fopen(name, "r") : NULL;
	char line[512];
	s_addressCount = 0;
	s_signalCount = 0;
	if (!file)
		return;
	while (fgets(line, sizeof line, file))
	{
		line[strcspn(line, "\r\n")] = 0;
		if (strncmp(line, "address=", 8) == 0 && s_addressCount < MAX_ADDRESSES)
			copy_text(s_addresses[s_addressCount++], sizeof s_addresses[0], line + 8);
		else if (strncmp(line, "signal=", 7) == 0 && s_signalCount < MAX_SIGNALS)
		{
			char *rate = strchr(line + 7, ';');
			char *unit = rate ? strchr(rate + 1, ';') : NULL;
			if (!unit)
				continue;
			*rate++ = 0;
			*unit++ = 0;
			copy_text(s_signals[s_signalCount].path, SIGNAL_PATH_LEN, line + 7);
			s_signals[s_signalCount].rate = atof(rate);
			copy_text(s_signals[s_signalCount].unit, SIGNAL_PATH_LEN, unit);
			s_signalCount++;
		}
	}
	fclose(file);
}

static session *find_session(int32_t sesId)
{
	for (int i = 0; i < MAX_SESSIONS; i++)
		if (s_sessions[i].used && s_sessions[i].sesId == sesId)
			return &s_sessions[i];
	return NULL;
}

static device *find_device(session *ses, int32_t devId)
{
	for (int i = 0; ses && i < MAX_DEVICES; i++)
		if (ses->devices[i].used && ses->devices[i].devId == devId)
			return &ses->devices[i];
	return NULL;
}

static void set_error(device *dev, int32_t code, const char *message)
{
	dev->errCode = code;
	copy_text(dev->errMsg, ERR_MSG_LEN, message);
}

/* The samples a running device has made for a signal since its start. */
static uint64_t samples_made(device *dev, group_signal *sig)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	double elapsed = (now.tv_sec - dev->start.tv_sec) + (now.tv_nsec - dev->start.tv_nsec) / 1e9;
	return (uint64_t)(elapsed * sig->rate) + 1;
}

int32_t SELDAVIK_Stream_InitSession(int32_t sessionID)
{
	int result = SELDAVIK_STREAM_ERROR;
	pthread_mutex_lock(&s_lock);
	load_settings();
	if (find_session(sessionID))
		result = SELDAVIK_STREAM_WRONG_ID;
	else
		for (int i = 0; i < MAX_SESSIONS; i++)
			if (!s_sessions[i].used)
			{
				memset(&s_sessions[i], 0, sizeof s_sessions[i]);
				s_sessions[i].used = 1;
				s_sessions[i].sesId = sessionID;
				result = SUCCESS;
				break;
			}
	pthread_mutex_unlock(&s_lock);
	return result;
}

int32_t SELDAVIK_Stream_ExitSession(int32_t sessionID)
{
	pthread_mutex_lock(&s_lock);
	session *ses = find_session(sessionID);
	if (ses)
		ses->used = 0;
	pthread_mutex_unlock(&s_lock);
	return ses ? SUCCESS : SELDAVIK_STREAM_WRONG_ID;
}

int32_t SELDAVIK_Stream_Exit(void)
{
	pthread_mutex_lock(&s_lock);
	memset(s_sessions, 0, sizeof s_sessions);
	pthread_mutex_unlock(&s_lock);
	return SUCCESS;
}

int32_t SELDAVIK_Stream_EnableSessionSynchronizeAsynchronous(int32_t sessionID)
{
	pthread_mutex_lock(&s_lock);
	session *ses = find_session(sessionID);
	if (ses)
		ses->syncAsync = 1;
	pthread_mutex_unlock(&s_lock);
	return ses ? SUCCESS : SELDAVIK_STREAM_WRONG_ID;
}

int32_t SELDAVIK_Stream_ConnectSessionDevice(int32_t sessionID, int32_t devId, const char *ipAddress, SELDAVIK_Stream_Service *services, size_t countServices, uint32_t timeout)
{
	int result = SUCCESS;
	char message[ERR_MSG_LEN];
	(void)timeout;
	pthread_mutex_lock(&s_lock);
	session *ses = find_session(sessionID);
	device *dev = find_device(ses, devId);
	for (int i = 0; ses && !dev && i < MAX_DEVICES; i++)
		if (!ses->devices[i].used)
		{
			dev = &ses->devices[i];
			memset(dev, 0, sizeof *dev);
			dev->used = 1;
			dev->devId = devId;
		}
	if (!ses)
		result = SELDAVIK_STREAM_WRONG_ID;
	else if (!dev)
		result = SELDAVIK_STREAM_ERROR;
	else
	{
		memset(dev->signals, 0, sizeof dev->signals);
		dev->state = SELDAVIK_STREAM_INACTIVE;
		dev->streamingPort = 0;
		for (size_t i = 0; services && i < countServices; i++)
			if (strcmp(services[i].Type, "daqStream") == 0)
				dev->streamingPort = services[i].Port;
		int answers = 0;
		for (int i = 0; ipAddress && i < s_addressCount; i++)
			answers |= strcmp(s_addresses[i], ipAddress) == 0;
		if (!answers || dev->streamingPort == 0)
		{
			snprintf(message, sizeof message, answers ? "no daqStream service port for %s" : "no gateway answers at %s", ipAddress ? ipAddress : "(none)");
			set_error(dev, SELDAVIK_STREAM_ERROR, message);
			result = SELDAVIK_STREAM_ERROR;
		}
		else
			dev->state = STATE_INITIALIZED;
	}
	pthread_mutex_unlock(&s_lock);
	return result;
}

int32_t SELDAVIK_Stream_DisconnectSessionDevice(int32_t sessionID, int32_t devId)
{
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	if (dev)
		dev->used = 0;
	pthread_mutex_unlock(&s_lock);
	return dev ? SUCCESS : SELDAVIK_STREAM_WRONG_ID;
}

int32_t SELDAVIK_Stream_GetSessionDeviceState(int32_t sessionID, int32_t devId)
{
	pthread_mutex_lock(&s_lock);
	session *ses = find_session(sessionID);
	device *dev = find_device(ses, devId);
	int result = !ses ? SELDAVIK_STREAM_WRONG_ID : !dev ? SELDAVIK_STREAM_INACTIVE : dev->state;
	pthread_mutex_unlock(&s_lock);
	return result;
}

int32_t SELDAVIK_Stream_ReadSessionDeviceErrorInfo(int32_t sessionID, int32_t devId, SELDAVIK_Stream_Error *errorInfo)
{
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	if (dev)
	{
		errorInfo->Code = dev->errCode;
		copy_text(errorInfo->Message, ERR_MSG_LEN, dev->errMsg);
	}
	pthread_mutex_unlock(&s_lock);
	return dev ? SUCCESS : SELDAVIK_STREAM_WRONG_ID;
}

/* A packet rate below 0 isn't supported; 0 is the library's default. */
int32_t SELDAVIK_Stream_ChooseSessionDevicePacketRate(int32_t sessionID, int32_t devId, double packetRate)
{
	int result = SUCCESS;
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	if (!dev)
		result = SELDAVIK_STREAM_WRONG_ID;
	else if (packetRate < 0)
	{
		set_error(dev, SELDAVIK_STREAM_ERROR, "unsupported packet rate");
		result = SELDAVIK_STREAM_ERROR;
	}
	else
		dev->packetRate = packetRate;
	pthread_mutex_unlock(&s_lock);
	return result;
}

int32_t SELDAVIK_Stream_SetSessionDeviceLegacyDataRateCalculation(int32_t sessionID, int32_t devId, int32_t enableLegacyDataRateCalculation)
{
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	if (dev)
		dev->legacyDataRate = enableLegacyDataRateCalculation != 0;
	pthread_mutex_unlock(&s_lock);
	return dev ? SUCCESS : SELDAVIK_STREAM_WRONG_ID;
}

/* A sample rate of 0 streams the signal at its own rate. */
int32_t SELDAVIK_Stream_InitSessionDeviceGroupSignal(int32_t sessionID, int32_t devId, int32_t sigId, const char *sigPath, double sampleRate, int32_t isSampleRateGroupTimeSignal)
{
	int result = SUCCESS;
	(void)isSampleRateGroupTimeSignal;
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	int found = -1;
	for (int i = 0; sigPath && i < s_signalCount; i++)
		if (strcmp(s_signals[i].path, sigPath) == 0)
			found = i;
	if (!dev)
		result = SELDAVIK_STREAM_WRONG_ID;
	else if (dev->state != STATE_INITIALIZED || sampleRate < 0)
		result = SELDAVIK_STREAM_WRONG_STATE;
	else if (found < 0 || sigId < 0 || sigId >= MAX_SIGNALS)
	{
		set_error(dev, SELDAVIK_STREAM_SIG_NOT_AVAIL, "measuring signal does not exist");
		result = SELDAVIK_STREAM_SIG_NOT_AVAIL;
	}
	else
	{
		group_signal *sig = &dev->signals[sigId];
		sig->used = 1;
		sig->sesId = sessionID;
		sig->devId = devId;
		sig->sigId = sigId;
		sig->gatewaySignal = found;
		sig->setpoint = sampleRate;
		sig->rate = sampleRate > 0 ? sampleRate : s_signals[found].rate;
		sig->consumed = 0;
		sig->order = ++s_registrations;
	}
	pthread_mutex_unlock(&s_lock);
	return result;
}

int32_t SELDAVIK_Stream_StartSessionDevice(int32_t sessionID, int32_t devId, int32_t trigType, uint32_t timeout)
{
	int result = SELDAVIK_STREAM_WRONG_STATE;
	(void)trigType;
	(void)timeout;
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	int signals = 0;
	for (int i = 0; dev && i < MAX_SIGNALS; i++)
		signals += dev->signals[i].used;
	if (!dev)
		result = SELDAVIK_STREAM_WRONG_ID;
	else if (dev->state == STATE_INITIALIZED && signals > 0)
	{
		for (int i = 0; i < MAX_SIGNALS; i++)
			dev->signals[i].consumed = 0;
		clock_gettime(CLOCK_MONOTONIC, &dev->start);
		dev->state = STATE_RUNNING;
		result = SUCCESS;
	}
	else
		set_error(dev, SELDAVIK_STREAM_WRONG_STATE, signals > 0 ? "device is not connected" : "no signal registered");
	pthread_mutex_unlock(&s_lock);
	return result;
}

int32_t SELDAVIK_Stream_StopSessionDevice(int32_t sessionID, int32_t devId)
{
	int result = SELDAVIK_STREAM_WRONG_STATE;
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	if (!dev)
		result = SELDAVIK_STREAM_WRONG_ID;
	else if (dev->state == STATE_RUNNING)
	{
		dev->state = STATE_INITIALIZED;
		result = SUCCESS;
	}
	pthread_mutex_unlock(&s_lock);
	return result;
}

/* The fewest samples waiting among the device's signals streamed at sampleRate. */
uint32_t SELDAVIK_Stream_GetSessionDeviceGroupMinMeasurements(int32_t sessionID, int32_t devId, double sampleRate)
{
	uint64_t least = 0;
	int any = 0;
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	for (int i = 0; dev && dev->state == STATE_RUNNING && i < MAX_SIGNALS; i++)
		if (dev->signals[i].used && dev->signals[i].rate == sampleRate)
		{
			uint64_t waiting = samples_made(dev, &dev->signals[i]) - dev->signals[i].consumed;
			least = (!any || waiting < least) ? waiting : least;
			any = 1;
		}
	pthread_mutex_unlock(&s_lock);
	return (uint32_t)(least > UINT32_MAX ? UINT32_MAX : least);
}

/* Takes up to requestedNumValues of the samples waiting, after skipping startOffset of them; with no buffer it only counts them. */
int32_t SELDAVIK_Stream_ReadSessionDeviceSignalMeasurements(int32_t sessionID, int32_t devId, int32_t sigId, double *values, uint32_t requestedNumValues, uint32_t *numValuesRead, uint32_t startOffset)
{
	int result = SUCCESS;
	*numValuesRead = 0;
	pthread_mutex_lock(&s_lock);
	device *dev = find_device(find_session(sessionID), devId);
	group_signal *sig = (dev && sigId >= 0 && sigId < MAX_SIGNALS && dev->signals[sigId].used) ? &dev->signals[sigId] : NULL;
	if (!dev)
		result = SELDAVIK_STREAM_WRONG_ID;
	else if (!sig)
		result = SELDAVIK_STREAM_SIG_NOT_AVAIL;
	else if (dev->state != STATE_RUNNING)
		result = SELDAVIK_STREAM_STOPPED;
	else
	{
		uint64_t made = samples_made(dev, sig);
		sig->consumed += (made - sig->consumed < startOffset) ? made - sig->consumed : startOffset;
		uint64_t waiting = made - sig->consumed;
		if (!values)
			*numValuesRead = (uint32_t)(waiting > UINT32_MAX ? UINT32_MAX : waiting);
		else
		{
			uint32_t count = waiting < requestedNumValues ? (uint32_t)waiting : requestedNumValues;
			for (uint32_t n = 0; n < count; n++)
			{
				uint64_t k = sig->consumed + n;
				double t = k / sig->rate;
				values[n] = 10.0 * (sig->gatewaySignal + 1) + (t - (double)(uint64_t)t);
			}
			sig->consumed += count;
			*numValuesRead = count;
		}
	}
	pthread_mutex_unlock(&s_lock);
	return result;
}

int32_t SELDAVIK_Stream_ReadSessionDeviceSignalPathsList(int32_t sessionID, int32_t devId, SELDAVIK_Stream_Path *signalPathList, size_t *maxSignalPaths, size_t *numValuesRead)
{
	int result = SUCCESS;
	*numValuesRead = 0;
	pthread_mutex_lock(&s_lock);
	session *ses = find_session(sessionID);
	device *dev = find_device(ses, devId);
	if (!ses)
		result = SELDAVIK_STREAM_WRONG_ID;
	else if (!dev || dev->state < STATE_INITIALIZED)
		result = SELDAVIK_STREAM_INACTIVE;
	else if (!signalPathList || *maxSignalPaths == 0)
		*numValuesRead = s_signalCount;
	else
	{
		size_t count = *maxSignalPaths < (size_t)s_signalCount ? *maxSignalPaths : (size_t)s_signalCount;
		for (size_t i = 0; i < count; i++)
			copy_text(signalPathList[i].SigPath, SIGNAL_PATH_LEN, s_signals[i].path);
		*numValuesRead = count;
	}
	pthread_mutex_unlock(&s_lock);
	return result;
}

static int by_registration(const void *a, const void *b)
{
	const group_signal *x = *(group_signal *const *)a, *y = *(group_signal *const *)b;
	return x->order < y->order ? -1 : x->order > y->order;
}

/* Every signal registered in any session, in the order they were registered, with their rates and units. */
int32_t SELDAVIK_Stream_ReadSignalsList(SELDAVIK_Stream_Signal *signalList, size_t *maxSignals, size_t *numValuesRead)
{
	static group_signal *all[MAX_SESSIONS * MAX_DEVICES * MAX_SIGNALS];
	size_t count = 0;
	pthread_mutex_lock(&s_lock);
	for (int s = 0; s < MAX_SESSIONS; s++)
		for (int d = 0; s_sessions[s].used && d < MAX_DEVICES; d++)
			for (int g = 0; s_sessions[s].devices[d].used && g < MAX_SIGNALS; g++)
				if (s_sessions[s].devices[d].signals[g].used)
					all[count++] = &s_sessions[s].devices[d].signals[g];
	qsort(all, count, sizeof all[0], by_registration);
	if (!signalList || *maxSignals == 0)
		*numValuesRead = count;
	else
	{
		size_t filled = *maxSignals < count ? *maxSignals : count;
		for (size_t i = 0; i < filled; i++)
		{
			SELDAVIK_Stream_Signal *entry = &signalList[i];
			entry->SesId = all[i]->sesId;
			entry->DevId = all[i]->devId;
			entry->SigId = all[i]->sigId;
			copy_text(entry->SigPath, SIGNAL_PATH_LEN, s_signals[all[i]->gatewaySignal].path);
			entry->SetpointSampleRateFreq = all[i]->setpoint;
			entry->ActualSampleRateFreq = all[i]->rate;
			copy_text(entry->SigUnit, SIGNAL_PATH_LEN, s_signals[all[i]->gatewaySignal].unit);
		}
		*numValuesRead = filled;
	}
	pthread_mutex_unlock(&s_lock);
	return SUCCESS;
}

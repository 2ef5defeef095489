/* Stand-in for the robot behind the "unitybridge" native library (not the robot's code). It keeps
 * the robot's key values as JSON text, answers the app's get/set/action/listen events from them,
 * reports the link and the robot connected once the app starts the connection, and then asks for
 * the activation of a robot that is not activated. Replies are C strings
 * {"Tag":..,"Key":..,"Error":..,"Value":{..}} sent from the stand-in's own thread. It opens no
 * socket: the host it is pointed at is only remembered and logged. Which modules it carries is read
 * from the environment when a bridge is created: BRIREREL_ROBOT_MODEL=S1 (the default: the blaster)
 * or EDU (arm, gripper, TOF, servos, sensor adapter), BRIREREL_ROBOT_GAMEPAD=1 (a gamepad plugged
 * in); its Product and working-device list answer to match, and the modules' connection keys go
 * true with the robot's. Keys of modules it does not carry (and of the remote controller, SDR link
 * and infrared gun) are unknown and answered with an error; a key the robot only sends as an event
 * has no value, and is answered with an error, until one is sent. StandInRobotSet/Get, not part of
 * the bridge, are the robot's own side: a value it changes by itself, and the value it holds. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*event_cb)(uint64_t e, void *data, int32_t len, uint64_t tag);

enum { SET_VALUE = 0, GET_VALUE = 1, GET_AVAILABLE = 2, ACTION = 3, START_LISTEN = 4, STOP_LISTEN = 5,
       ACTIVATION = 6, FIRMWARE_UPGRADE = 8, CONNECTION = 100, SECURITY = 101, PRINT_LOG = 200, MAX_TYPE = 512 };
enum { CONN_START = 0, CONN_STOP = 1, CONN_SET_HOST = 2, CONN_RESET_PORT = 3 };
enum { ACT_SET_APP_VERSION = 0, ACT_SET_USER_TOKEN = 1, ACT_SET_FIRMWARE = 2, ACT_SET_PRODUCT = 3,
       ACT_SERVER = 4, ACT_DO = 5, ACT_CANCEL = 6, ACT_RECV_SN = 7, ACT_REQUEST_FOREGROUND = 8,
       ACT_STATUS = 10 };
enum { STATUS_REQUEST = 1, STATUS_FAILED = 4 };
#define ERROR_UNKNOWN_KEY 1
#define SERIAL_NUMBER "STANDIN00000001"
#define SECURITY_KEY_LEN 16

static const uint32_t kConnectionKeys[] = { 0x07000001, 0x05000001, 0x02000001, 0x01000001, 0x04000001 };
static const uint32_t kIsActivated = 0x0500004b;
static const struct { uint32_t id; const char *json; } kInitial[] = {
    { 0x05000005, "{\"value\":\"" SERIAL_NUMBER "\"}" },
    { 0x0500004b, "{\"value\":false}" },
    { 0x05000002, "{\"value\":\"00.06.0100\"}" },
    { 0x0D000002, "{\"value\":100}" },
    { 0x13000003, "{\"list\":[1]}" }, { 0x14000004, "{\"list\":[1,2]}" }, { 0x15000002, "{\"list\":[1]}" },
};
/* Keys the robot only sends as events (a program upload's result, the gamepad's buttons and
 * low-battery warning): no value until one is sent. */
static const uint32_t kEventKeys[] = { 0x05000022, 0x0E00000D, 0x0E00000E, 0x0E00000F, 0x0E000010, 0x0E000011,
                                       0x0E000012, 0x0E000015 };
#define ERROR_NO_VALUE 2

struct key { uint32_t id; char *json; int listening; struct key *next; };
struct msg { uint64_t e, tag; int32_t len; char *data; struct msg *next; };

static pthread_mutex_t sLock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t sWake = PTHREAD_COND_INITIALIZER;
static pthread_t sThread;
static int sRunning;
static event_cb sCallbacks[MAX_TYPE];
static struct key *sKeys;
static struct msg *sHead, *sTail;
static char sHost[256], sAppVersion[64], sFirmware[64], sProduct[64];
static uint64_t sPort;
static int sConnected;
static int sEdu, sGamepad;

/* The modules by model: their module bytes, the connection key each reports, and the working-device
 * list (BRIRERELRobotDeviceType: device ids, and the system indexes the app tells modules by). */
static const uint8_t kS1Modules[] = { 0x0A }, kEduModules[] = { 0x0F, 0x11, 0x13, 0x14, 0x15 };
#define S1_DEVICES "256,260,768,778,788,789,790,791,1024,5888,6145,6146,6147,6148,6149,6150,8448,8449,8450,8451,8452"
#define EDU_DEVICES "256,260,768,778,788,789,790,791,792,793,798,799,1024,4609,5633,6145,6146,6147,6148,6149,6150,8448,8449,8450,8451,8452,8454,8455,8456,8457,8458,8459,8460"

static int known(uint32_t id)
{
    static const uint8_t fitted[] = { 0x01, 0x02, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D };
    uint32_t module = id >> 24, index = id & 0xFFFFFF;
    if (module == 0) return index == 1 || index == 2;
    if (index == 0) return 0;
    for (size_t i = 0; i < sizeof fitted; i++)
        if (fitted[i] == module) return 1;
    for (size_t i = 0; !sEdu && i < sizeof kS1Modules; i++)
        if (kS1Modules[i] == module) return 1;
    for (size_t i = 0; sEdu && i < sizeof kEduModules; i++)
        if (kEduModules[i] == module) return 1;
    return sGamepad && module == 0x0E;
}

/* The entry of a known key, made with an empty value on first use; NULL for an unknown key. */
static struct key *lookup(uint32_t id)
{
    if (!known(id)) return NULL;
    for (struct key *k = sKeys; k; k = k->next)
        if (k->id == id) return k;
    struct key *k = calloc(1, sizeof *k);
    k->id = id;
    k->json = strdup("{}");
    for (size_t i = 0; i < sizeof kEventKeys / sizeof kEventKeys[0]; i++)
        if (kEventKeys[i] == id) { free(k->json); k->json = NULL; }
    for (size_t i = 0; i < sizeof kInitial / sizeof kInitial[0]; i++)
        if (kInitial[i].id == id) { free(k->json); k->json = strdup(kInitial[i].json); }
    k->next = sKeys;
    sKeys = k;
    return k;
}

/* Queues a message for the stand-in's thread; data is copied. Called with sLock held. */
static void post(uint64_t e, const void *data, int32_t len, uint64_t tag)
{
    struct msg *m = calloc(1, sizeof *m);
    m->e = e; m->tag = tag; m->len = len;
    m->data = malloc(len > 0 ? len : 1);
    memcpy(m->data, data, len);
    if (sTail) sTail->next = m; else sHead = m;
    sTail = m;
    pthread_cond_signal(&sWake);
}

static char *reply_json(uint32_t id, uint64_t tag)
{
    struct key *k = lookup(id);
    size_t n = 96 + (k && k->json ? strlen(k->json) : 0);
    char *s = malloc(n);
    if (k && k->json) snprintf(s, n, "{\"Tag\":%llu,\"Key\":%u,\"Error\":0,\"Value\":%s}", (unsigned long long)tag, id, k->json);
    else snprintf(s, n, "{\"Tag\":%llu,\"Key\":%u,\"Error\":%d,\"Value\":{}}", (unsigned long long)tag, id, k ? ERROR_NO_VALUE : ERROR_UNKNOWN_KEY);
    return s;
}

static void post_reply(int type, uint32_t id, uint64_t tag)
{
    char *s = reply_json(id, tag);
    post(((uint64_t)type << 32) | id, s, (int32_t)strlen(s) + 1, tag);
    free(s);
}

static void post_text(int type, uint32_t subtype, const char *text)
{
    post(((uint64_t)type << 32) | subtype, text, (int32_t)strlen(text) + 1, 0);
}

static void post_int(int type, uint32_t subtype, int32_t value)
{
    post(((uint64_t)type << 32) | subtype, &value, sizeof value, 0);
}

static struct key *lookup(uint32_t id);

/* The robot's configuration (FirmwareUpgrade DeviceCfg, 10), which it reports as it connects: its
 * product and the firmware version its FirmwareVersion key (0x05000002) holds. */
static void post_device_cfg(void)
{
    char version[32] = "", cfg[512];
    const char *json = lookup(0x05000002)->json, *v = json ? strstr(json, "\"value\":\"") : NULL;
    if (v) sscanf(v + 9, "%31[^\"]", version);
    snprintf(cfg, sizeof cfg, "<?xml version=\"1.0\"?><brirerel><device id=\"%s\"><firmware><release version=\"%s\" "
             "antirollback=\"0\" antirollback_ext=\"\" enforce_ext=\"\" enforce_time=\"\" from=\"\" expire=\"\">"
             "</release></firmware></device></brirerel>", sEdu ? "xw607edu" : "xw607", version);
    post_text(FIRMWARE_UPGRADE, 10, cfg);
}

/* Stores a value; a listened key whose value changed is pushed. The system connection going true
 * is preceded by the robot's configuration. */
static void store(struct key *k, const char *json)
{
    if (k->json && strcmp(k->json, json) == 0) return;
    free(k->json);
    k->json = strdup(json);
    if (k->id == 0x05000001 && strstr(json, "true")) post_device_cfg();
    if (k->listening) post_reply(START_LISTEN, k->id, 0);
}

/* The carried modules' connection keys (index 1 of their module) follow the robot's. */
static void set_modules_connected(int connected)
{
    const uint8_t *modules = sEdu ? kEduModules : kS1Modules;
    size_t n = sEdu ? sizeof kEduModules : sizeof kS1Modules;
    for (size_t i = 0; i <= n; i++) {
        struct key *k = lookup(i < n ? (uint32_t)modules[i] << 24 | 1 : 0x0E000001);
        if (k) store(k, connected ? "{\"value\":true}" : "{\"value\":false}");
    }
}

static void set_connected(int connected)
{
    char log[320];
    sConnected = connected;
    for (size_t i = 0; i < sizeof kConnectionKeys / sizeof kConnectionKeys[0]; i++)
        store(lookup(kConnectionKeys[i]), connected ? "{\"value\":true}" : "{\"value\":false}");
    set_modules_connected(connected);
    snprintf(log, sizeof log, connected ? "robot connected at %s:%llu" : "robot disconnected from %s:%llu",
             sHost, (unsigned long long)sPort);
    post_text(PRINT_LOG, 0, log);
    if (connected && strstr(lookup(kIsActivated)->json, "true") == NULL) {
        post_text(ACTIVATION, ACT_RECV_SN, SERIAL_NUMBER);
        post_int(ACTIVATION, ACT_STATUS, STATUS_REQUEST);
    }
}

static void on_activation(uint32_t subtype, const char *text)
{
    char request[256];
    switch (subtype) {
    case ACT_SET_APP_VERSION: snprintf(sAppVersion, sizeof sAppVersion, "%s", text ? text : ""); break;
    case ACT_SET_FIRMWARE: snprintf(sFirmware, sizeof sFirmware, "%s", text ? text : ""); break;
    case ACT_SET_PRODUCT: snprintf(sProduct, sizeof sProduct, "%s", text ? text : ""); break;
    case ACT_SERVER:
        if (!sConnected) break;
        snprintf(request, sizeof request, "sn=%s&product=%s&firmware=%s&app=%s&time=%ld",
                 SERIAL_NUMBER, sProduct, sFirmware, sAppVersion, (long)time(NULL));
        post_text(ACTIVATION, ACT_REQUEST_FOREGROUND, request);
        break;
    case ACT_DO: /* no activation server result is ever valid for this stand-in */
        post_int(ACTIVATION, ACT_STATUS, STATUS_FAILED);
        break;
    }
}

/* 16 ASCII characters for a key-chain slot, the same on every run. */
static void security_key(uint32_t index, char *out)
{
    uint64_t h = 1469598103934665603ULL;
    char seed[48];
    snprintf(seed, sizeof seed, "unitybridge-keychain-%u", index);
    for (const char *p = seed; *p; p++) h = (h ^ (uint8_t)*p) * 1099511628211ULL;
    snprintf(out, SECURITY_KEY_LEN + 1, "%016llx", (unsigned long long)h);
}

/* One event from the app; info is a C string, a number or a pointer as the event's kind says. */
static void handle(uint64_t e, const char *text, int has_number, uint64_t number, void *info, uint64_t tag)
{
    int type = (int)(e >> 32);
    uint32_t sub = (uint32_t)e;
    char value[64];
    pthread_mutex_lock(&sLock);
    switch (type) {
    case GET_VALUE:
        post_reply(GET_VALUE, sub, tag);
        break;
    case GET_AVAILABLE:
        if (info) {
            char *s = reply_json(sub, 0);
            snprintf(info, 2048, "%s", s);
            free(s);
        }
        break;
    case SET_VALUE: {
        struct key *k = lookup(sub);
        if (k && has_number) { snprintf(value, sizeof value, "{\"value\":%llu}", (unsigned long long)number); store(k, value); }
        else if (k && text) store(k, text);
        post_reply(SET_VALUE, sub, tag);
        break;
    }
    case ACTION: {
        /* The robot holds the last action's parameter (a JSON text or a number). */
        struct key *k = lookup(sub);
        if (k && has_number) { snprintf(value, sizeof value, "{\"value\":%llu}", (unsigned long long)number); store(k, value); }
        else if (k && text) store(k, text);
        if (tag) {
            char s[96];
            snprintf(s, sizeof s, "{\"Tag\":%llu,\"Key\":%u,\"Error\":%d,\"Value\":{}}",
                     (unsigned long long)tag, sub, known(sub) ? 0 : ERROR_UNKNOWN_KEY);
            post(((uint64_t)ACTION << 32) | sub, s, (int32_t)strlen(s) + 1, tag);
        }
        break;
    }
    case START_LISTEN: {
        struct key *k = lookup(sub);
        if (k) k->listening = 1;
        if (!k || k->json) post_reply(START_LISTEN, sub, 0);
        break;
    }
    case STOP_LISTEN: {
        struct key *k = lookup(sub);
        if (k) k->listening = 0;
        break;
    }
    case CONNECTION:
        if (sub == CONN_SET_HOST && text) snprintf(sHost, sizeof sHost, "%s", text);
        else if (sub == CONN_RESET_PORT && has_number) sPort = number;
        else if (sub == CONN_START && sHost[0] && !sConnected) set_connected(1);
        else if (sub == CONN_STOP && sConnected) set_connected(0);
        break;
    case ACTIVATION:
        on_activation(sub, text);
        break;
    case SECURITY:
        if (info) security_key(sub, info);
        break;
    }
    pthread_mutex_unlock(&sLock);
}

static void *run(void *unused)
{
    (void)unused;
    pthread_mutex_lock(&sLock);
    while (sRunning) {
        struct msg *m = sHead;
        if (!m) { pthread_cond_wait(&sWake, &sLock); continue; }
        sHead = m->next;
        if (!sHead) sTail = NULL;
        int type = (int)(m->e >> 32);
        event_cb cb = type < MAX_TYPE ? sCallbacks[type] : NULL;
        pthread_mutex_unlock(&sLock);
        if (cb) cb(m->e, m->data, m->len, m->tag);
        free(m->data);
        free(m);
        pthread_mutex_lock(&sLock);
    }
    pthread_mutex_unlock(&sLock);
    return NULL;
}

/* A new bridge meets the same robot, not yet linked: its values stay, the app's listening and
 * messages go. */
static void clear(void)
{
    const char *model = getenv("BRIREREL_ROBOT_MODEL"), *gamepad = getenv("BRIREREL_ROBOT_GAMEPAD");
    for (struct key *k = sKeys; k; k = k->next) k->listening = 0;
    set_modules_connected(0);
    sEdu = model && strcmp(model, "EDU") == 0;
    sGamepad = gamepad && strcmp(gamepad, "1") == 0;
    store(lookup(0x00000002), sEdu ? "{\"productCategory\":3,\"productType\":2}" : "{\"productCategory\":3,\"productType\":1}");
    store(lookup(0x05000032), sEdu ? "{\"list\":[" EDU_DEVICES "]}" : "{\"list\":[" S1_DEVICES "]}");
    for (size_t i = 0; i < sizeof kConnectionKeys / sizeof kConnectionKeys[0]; i++)
        store(lookup(kConnectionKeys[i]), "{\"value\":false}");
    while (sHead) { struct msg *m = sHead; sHead = m->next; free(m->data); free(m); }
    sTail = NULL;
    sHost[0] = sAppVersion[0] = sFirmware[0] = sProduct[0] = 0;
    sPort = 0;
    sConnected = 0;
}

void CreateUnityBridge(const char *name, int32_t debugable, const char *logpath)
{
    (void)name; (void)debugable; (void)logpath;
    pthread_mutex_lock(&sLock);
    clear();
    pthread_mutex_unlock(&sLock);
}

int32_t UnityBridgeInitialize(void)
{
    pthread_mutex_lock(&sLock);
    int start = !sRunning;
    sRunning = 1;
    pthread_mutex_unlock(&sLock);
    if (start) pthread_create(&sThread, NULL, run, NULL);
    return 1;
}

void UnityBridgeUninitialze(void)
{
    pthread_mutex_lock(&sLock);
    int stop = sRunning;
    sRunning = 0;
    pthread_cond_signal(&sWake);
    pthread_mutex_unlock(&sLock);
    if (stop) pthread_join(sThread, NULL);
}

void DestroyUnityBridge(void)
{
    pthread_mutex_lock(&sLock);
    clear();
    pthread_mutex_unlock(&sLock);
}

void UnitySetEventCallback(uint64_t e, event_cb callback)
{
    int type = (int)(e >> 32);
    pthread_mutex_lock(&sLock);
    if (type < MAX_TYPE) sCallbacks[type] = callback;
    pthread_mutex_unlock(&sLock);
}

void UnitySendEvent(uint64_t e, void *info, uint64_t tag) { handle(e, NULL, 0, 0, info, tag); }
void UnitySendEventWithString(uint64_t e, const char *info, uint64_t tag) { handle(e, info, 0, 0, NULL, tag); }
void UnitySendEventWithNumber(uint64_t e, uint64_t info, uint64_t tag) { handle(e, NULL, 1, info, NULL, tag); }

/* Not part of the bridge: the robot itself changing a value (a person's hands), stored and pushed
 * to the app when it listens. */
void StandInRobotSet(uint32_t id, const char *json)
{
    pthread_mutex_lock(&sLock);
    struct key *k = lookup(id);
    if (k && json) store(k, json);
    pthread_mutex_unlock(&sLock);
}

/* Not part of the bridge: the value the robot holds (a copy the caller frees), NULL for none. */
char *StandInRobotGet(uint32_t id)
{
    pthread_mutex_lock(&sLock);
    struct key *k = lookup(id);
    char *json = k && k->json ? strdup(k->json) : NULL;
    pthread_mutex_unlock(&sLock);
    return json;
}

/* Stand-in for the robot behind the "unitybridge" native library (not the robot's code). It keeps
 * the robot's key values as JSON text, answers the app's get/set/action/listen events from them,
 * reports the link and the robot connected once the app starts the connection, and then asks for
 * the activation of a robot that is not activated (never granted). What it does by itself over time
 * (a firmware upgrade and its reboot, motor addressing) runs on threads of its own. Replies are C strings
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
#include <unistd.h>

typedef void (*event_cb)(uint64_t e, void *data, int32_t len, uint64_t tag);

enum { SET_VALUE = 0, GET_VALUE = 1, GET_AVAILABLE = 2, ACTION = 3, START_LISTEN = 4, STOP_LISTEN = 5,
       ACTIVATION = 6, FIRMWARE_UPGRADE = 8, CONNECTION = 100, SECURITY = 101, PRINT_LOG = 200, MAX_TYPE = 512 };
enum { CONN_START = 0, CONN_STOP = 1, CONN_SET_HOST = 2, CONN_RESET_PORT = 3 };
enum { ACT_SET_APP_VERSION = 0, ACT_SET_USER_TOKEN = 1, ACT_SET_FIRMWARE = 2, ACT_SET_PRODUCT = 3,
       ACT_SERVER = 4, ACT_DO = 5, ACT_CANCEL = 6, ACT_RECV_SN = 7, ACT_REQUEST_FOREGROUND = 8,
       ACT_STATUS = 10 };
/* RMActivationStatus as the app's handler compares it (BRIREREL/Activation/RMActivationStatus.cs). */
enum { STATUS_REQUEST = 1, STATUS_FAILED = 3 };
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
    /* the gamepad: its firmware and its activation settings (not activated) */
    { 0x0E000002, "{\"value\":\"00.06.0100\"}" },
    { 0x0E000017, "{\"IsActivated\":false,\"ActivateTime\":0,\"SerialNumber\":\"STANDINGP0000001\"}" },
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

/* A robot that is not activated reports the exception 0x01000010 (it needs its first setup) among
 * its exceptions (0x05000033) as it connects, and asks for its activation two seconds later, once
 * its own activation part is up; an activated one no longer reports it. */
#define NEEDS_SETUP "{\"list\":[16777232]}"
static void *activation_request(void *arg);
static void start_task(void *(*body)(void *), const char *version, int run);
static int unactivated(void) { return strstr(lookup(kIsActivated)->json, "true") == NULL; }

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
    if (connected && unactivated()) {
        store(lookup(0x05000033), NEEDS_SETUP);
        start_task(activation_request, NULL, 0);
    } else if (connected && strcmp(lookup(0x05000033)->json, NEEDS_SETUP) == 0)
        store(lookup(0x05000033), "{\"list\":[]}");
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

/* What the robot does by itself over time, each on a thread of its own that stops with a new
 * bridge (sGeneration) or a newer run of the same task: its activation request, the firmware
 * upgrade (the transfer, the upgrade's progress, the reboot and the version the package names), the
 * gamepad's upgrade, motor addressing (each wheel's step a second); and armor ID addressing (the
 * next ID at each plate hit). */
enum { FW_START = 0, FW_START_GAMEPAD = 1, FW_REQUEST_ACK = 2, FW_TRANSFER_PROGRESS = 12, FW_TRANSFER_STATUS = 13,
       FW_UPGRADE_PROGRESS = 14, FW_UPGRADE_STATUS = 15, FW_REBOOT = 16, FW_GAMEPAD_STATUS = 17 };
#define KEY_FIRMWARE_VERSION 0x05000002
#define KEY_DEVICES_STATE 0x05000061
#define KEY_GAMEPAD_CONNECTION 0x0E000001
#define KEY_GAMEPAD_VERSION 0x0E000002
#define KEY_ESC_STATUS 0x0200001f
#define KEY_ESC_FLAG 0x02000020
#define KEY_ARMOR_HIT 0x09000007
#define KEY_ARMOR_ENTER 0x09000008
#define KEY_ARMOR_CANCEL 0x09000009
#define KEY_ARMOR_SKIP 0x0900000A
#define KEY_ARMOR_STATUS 0x0900000B

static int sGeneration, sRebooting, sEscRun, sArmorStep = -1;
struct task { int generation, run; char version[32]; };

/* Sleeps, then takes the lock: 1 (the lock held) while the same bridge and run go on, else 0. */
static int after(int ms, const struct task *t, const int *run)
{
    usleep(ms * 1000);
    pthread_mutex_lock(&sLock);
    if (t->generation == sGeneration && (!run || t->run == *run)) return 1;
    pthread_mutex_unlock(&sLock);
    return 0;
}

static void start_task(void *(*body)(void *), const char *version, int run)
{
    pthread_t thread;
    struct task *t = calloc(1, sizeof *t);
    t->generation = sGeneration;
    t->run = run;
    snprintf(t->version, sizeof t->version, "%s", version ? version : "");
    pthread_create(&thread, NULL, body, t);
    pthread_detach(thread);
}

static void *activation_request(void *arg)
{
    struct task *t = arg;
    if (after(2000, t, NULL)) {
        if (sConnected && unactivated()) {
            post_text(ACTIVATION, ACT_RECV_SN, SERIAL_NUMBER);
            post_int(ACTIVATION, ACT_STATUS, STATUS_REQUEST);
        }
        pthread_mutex_unlock(&sLock);
    }
    free(t);
    return NULL;
}

/* The version a firmware file names after marker ("" when unreadable or not found). */
static void file_version(const char *path, const char *marker, char *out, size_t size)
{
    static char buf[1 << 20];
    FILE *f = path ? fopen(path, "rb") : NULL;
    size_t n = f ? fread(buf, 1, sizeof buf - 1, f) : 0, m = strlen(marker), i, j = 0;
    out[0] = 0;
    if (f) fclose(f);
    for (i = 0; i + m <= n; i++)
        if (memcmp(buf + i, marker, m) == 0) {
            for (i += m; i < n && j + 1 < size && (buf[i] == '.' || (buf[i] >= '0' && buf[i] <= '9')); i++) out[j++] = buf[i];
            out[j] = 0;
            return;
        }
}

/* The robot's upgrade: the package's transfer, its installation, the reboot (the link down for two
 * seconds) and the version it comes back with (unchanged for the robot's own request). */
static void *robot_upgrade(void *arg)
{
    struct task *t = arg;
    char json[64];
    int p;
    for (p = 0; p <= 100; p += 20) {
        if (!after(150, t, NULL)) goto done;
        post_int(FIRMWARE_UPGRADE, FW_TRANSFER_PROGRESS, p);
        if (p == 100) post_int(FIRMWARE_UPGRADE, FW_TRANSFER_STATUS, 0);
        pthread_mutex_unlock(&sLock);
    }
    for (p = 0; p <= 100; p += 10) {
        if (!after(200, t, NULL)) goto done;
        post_int(FIRMWARE_UPGRADE, FW_UPGRADE_PROGRESS, p);
        pthread_mutex_unlock(&sLock);
    }
    if (!after(300, t, NULL)) goto done;
    post_int(FIRMWARE_UPGRADE, FW_UPGRADE_STATUS, 1);
    post_int(FIRMWARE_UPGRADE, FW_REBOOT, 1);
    post_text(PRINT_LOG, 0, "robot rebooting");
    sRebooting = 1;
    set_connected(0);
    pthread_mutex_unlock(&sLock);
    if (!after(2000, t, NULL)) goto done;
    if (t->version[0]) {
        snprintf(json, sizeof json, "{\"value\":\"%s\"}", t->version);
        store(lookup(KEY_FIRMWARE_VERSION), json);
    }
    sRebooting = 0;
    set_connected(1);
    pthread_mutex_unlock(&sLock);
done:
    free(t);
    return NULL;
}

/* The gamepad's upgrade: it reports upgrading, leaves, and comes back with the file's version. */
static void *gamepad_upgrade(void *arg)
{
    struct task *t = arg;
    char json[64];
    if (!after(500, t, NULL)) goto done;
    store(lookup(KEY_GAMEPAD_CONNECTION), "{\"value\":false}");
    pthread_mutex_unlock(&sLock);
    if (!after(2000, t, NULL)) goto done;
    snprintf(json, sizeof json, "{\"value\":\"%s\"}", t->version);
    store(lookup(KEY_GAMEPAD_VERSION), json);
    store(lookup(KEY_GAMEPAD_CONNECTION), "{\"value\":true}");
    pthread_mutex_unlock(&sLock);
done:
    free(t);
    return NULL;
}

/* Motor addressing: each wheel addressed in turn, a second apart (0 %, then 25 % a wheel). */
static void *esc_addressing(void *arg)
{
    struct task *t = arg;
    char json[48];
    for (int p = 0; p <= 100; p += 25) {
        if (!after(p ? 1000 : 200, t, &sEscRun)) break;
        snprintf(json, sizeof json, "{\"state\":1,\"percent\":%d}", p);
        store(lookup(KEY_ESC_STATUS), json);
        pthread_mutex_unlock(&sLock);
    }
    free(t);
    return NULL;
}

/* The app's firmware commands (FirmwareUpgrade events): a package to install, the gamepad's file,
 * the answer to the robot's own upgrade request (its request leaves its device messages). */
static void on_firmware(uint32_t subtype, const char *path, int has_number, uint64_t number)
{
    char version[32];
    switch (subtype) {
    case FW_START:
        file_version(path, "release version=\"", version, sizeof version);
        if (!sConnected || !version[0]) post_int(FIRMWARE_UPGRADE, FW_TRANSFER_STATUS, 1);
        else start_task(robot_upgrade, version, 0);
        break;
    case FW_START_GAMEPAD:
        file_version(path, "release ", version, sizeof version);
        post_int(FIRMWARE_UPGRADE, FW_GAMEPAD_STATUS, sGamepad && version[0] ? 0 : 1);
        if (sGamepad && version[0]) start_task(gamepad_upgrade, version, 0);
        break;
    case FW_REQUEST_ACK:
        store(lookup(KEY_DEVICES_STATE), "{\"list\":[]}");
        post_text(PRINT_LOG, 0, has_number && number == 1 ? "robot upgrade request accepted" : "robot upgrade request declined");
        if (has_number && number == 1) start_task(robot_upgrade, NULL, 0);
        break;
    }
}

/* A value or action of the app that sets the robot going: motor addressing (flag 1 starts it, 2
 * stops it) and armor ID addressing (enter, skip, cancel). */
static void on_robot_task(uint32_t id, const char *json)
{
    if (id == KEY_ESC_FLAG && json && strstr(json, "\"value\":1")) start_task(esc_addressing, NULL, ++sEscRun);
    else if (id == KEY_ESC_FLAG) sEscRun++;
    else if (id == KEY_ARMOR_ENTER) {
        sArmorStep = 0;
        store(lookup(KEY_ARMOR_STATUS), "{\"value\":0}");
    } else if (id == KEY_ARMOR_SKIP && sArmorStep >= 0) sArmorStep = sArmorStep < 3 ? sArmorStep + 1 : -1;
    else if (id == KEY_ARMOR_CANCEL) sArmorStep = -1;
}

/* A plate hit (a person's hand) while armor addressing runs: the plate gets the next ID (1-4). */
static void on_armor_hit(void)
{
    char json[32];
    if (sArmorStep < 0) return;
    snprintf(json, sizeof json, "{\"value\":%d}", ++sArmorStep);
    store(lookup(KEY_ARMOR_STATUS), json);
    if (sArmorStep == 4) sArmorStep = -1;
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
        if (k) on_robot_task(sub, k->json);
        post_reply(SET_VALUE, sub, tag);
        break;
    }
    case ACTION: {
        /* The robot holds the last action's parameter (a JSON text or a number). */
        struct key *k = lookup(sub);
        if (k && has_number) { snprintf(value, sizeof value, "{\"value\":%llu}", (unsigned long long)number); store(k, value); }
        else if (k && text) store(k, text);
        if (k) on_robot_task(sub, k->json);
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
        else if (sub == CONN_START && sHost[0] && !sConnected && !sRebooting) set_connected(1);
        else if (sub == CONN_STOP && sConnected) set_connected(0);
        break;
    case ACTIVATION:
        on_activation(sub, text);
        break;
    case FIRMWARE_UPGRADE:
        on_firmware(sub, text, has_number, number);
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
    sGeneration++;
    sRebooting = 0;
    sArmorStep = -1;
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
    if (id == KEY_ARMOR_HIT && json) on_armor_hit();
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

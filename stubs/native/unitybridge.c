/* Stand-in for the robot behind the "unitybridge" native library (not the robot's code). It keeps
 * the robot's key values as JSON text, answers the app's get/set/action/listen events from them,
 * reports the link and the robot connected once the app starts the connection (as it connects, it
 * reports again each listened value it holds, then its configuration), and then asks for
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
 * the bridge, are the robot's own side: a value it changes by itself, and the value it holds. While
 * the app asks for video (StartVideo until StopVideo) a linked robot sends generated RGB24 frames.
 * Its camera writes the photos and recordings the local album asks for into the album's folder,
 * reporting a recording's time as it records; a factory cross-activation is refused. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef void (*event_cb)(uint64_t e, void *data, int32_t len, uint64_t tag);

enum { SET_VALUE = 0, GET_VALUE = 1, GET_AVAILABLE = 2, ACTION = 3, START_LISTEN = 4, STOP_LISTEN = 5,
       ACTIVATION = 6, FIRMWARE_UPGRADE = 8, CONNECTION = 100, SECURITY = 101, PRINT_LOG = 200, START_VIDEO = 300,
       STOP_VIDEO = 301, VIDEO_DATA = 306, MAX_TYPE = 512 };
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
#define SPEED_RANGE "{\"defaultValue\":1.5,\"minValue\":0,\"maxValue\":3}"
#define ACC_RANGE "{\"defaultValue\":50,\"minValue\":0,\"maxValue\":100}"
static const struct { uint32_t id; const char *json; } kInitial[] = {
    { 0x05000005, "{\"value\":\"" SERIAL_NUMBER "\"}" },
    { 0x0500004b, "{\"value\":false}" },
    { 0x05000002, "{\"value\":\"00.06.0100\"}" },
    { 0x0D000002, "{\"value\":100}" },
    { 0x13000003, "{\"list\":[1]}" }, { 0x14000004, "{\"list\":[1,2]}" }, { 0x15000002, "{\"list\":[1]}" },
    /* At full health with no buffs. */
    { 0x05000024, "{\"value\":1200}" },
    { 0x05000025, "{\"value\":1200}" },
    { 0x05000029, "{\"Buffs\":[]}" },
    /* The settings it holds: chassis speed level, limits and their ranges, speaker language and
     * volume, low power, its Wi-Fi (name, password, channel mode), return on disconnect, the SD card,
     * the chassis calibration's side, the arm's servos and mode. */
    { 0x0500003c, "{\"value\":2}" }, { 0x0200000f, "{\"value\":1.5}" }, { 0x02000010, "{\"value\":1.5}" },
    { 0x02000011, "{\"value\":1.5}" }, { 0x02000012, "{\"value\":50}" }, { 0x02000013, "{\"value\":50}" },
    { 0x02000014, "{\"value\":50}" }, { 0x02000015, "{\"value\":50}" },
    { 0x02000016, SPEED_RANGE }, { 0x02000017, SPEED_RANGE }, { 0x02000018, SPEED_RANGE }, { 0x02000019, ACC_RANGE },
    { 0x0200001a, ACC_RANGE }, { 0x0200001b, ACC_RANGE }, { 0x0200001c, ACC_RANGE },
    { 0x0500003a, "{\"value\":1}" }, { 0x0500003b, "{\"value\":50}" }, { 0x0500004c, "{\"enable\":false,\"time\":300}" },
    { 0x08000004, "{\"value\":\"RM-STANDIN\"}" }, { 0x08000005, "{\"value\":\"12345678\"}" }, { 0x0800000B, "{\"value\":0}" },
    { 0x05000035, "{\"value\":true}" }, { 0x01000016, "{\"value\":true}" }, { 0x01000018, "{\"value\":15000}" },
    { 0x02000023, "{\"curr_side\":1}" }, { 0x0200002d, "{\"MainServoID\":1,\"ViceServoID\":2}" }, { 0x1100000A, "{\"value\":0}" },
    /* the gamepad: its firmware and its activation settings (not activated) */
    { 0x0E000002, "{\"value\":\"00.06.0100\"}" },
    { 0x0E000017, "{\"IsActivated\":false,\"ActivateTime\":0,\"SerialNumber\":\"STANDINGP0000001\"}" },
};
/* Keys the robot only sends as events (a program upload's result, motor addressing's state, the
 * gamepad's buttons and low-battery warning): no value until one is sent. */
static const uint32_t kEventKeys[] = { 0x05000022, 0x0200001f, 0x0E00000D, 0x0E00000E, 0x0E00000F, 0x0E000010,
                                       0x0E000011, 0x0E000012, 0x0E000015 };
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
static int sVideoOn, sVideoThreadOn;
/* The camera's frames: raw RGB24, 1280x720, ten a second. */
#define VIDEO_W 1280
#define VIDEO_H 720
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

/* A key of kEventKeys. */
static int event_key(uint32_t id)
{
    for (size_t i = 0; i < sizeof kEventKeys / sizeof kEventKeys[0]; i++)
        if (kEventKeys[i] == id) return 1;
    return 0;
}

/* The entry of a known key, made with an empty value on first use (kept in the order made); NULL
 * for an unknown key. */
static struct key *lookup(uint32_t id)
{
    struct key **end = &sKeys;
    if (!known(id)) return NULL;
    for (; *end; end = &(*end)->next)
        if ((*end)->id == id) return *end;
    struct key *k = calloc(1, sizeof *k);
    k->id = id;
    k->json = event_key(id) ? NULL : strdup("{}");
    for (size_t i = 0; i < sizeof kInitial / sizeof kInitial[0]; i++)
        if (kInitial[i].id == id) { free(k->json); k->json = strdup(kInitial[i].json); }
    *end = k;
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
#define KEY_PRODUCT 0x00000002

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

/* A key that follows the link: the robot's connection keys, its modules' and the gamepad's. */
static int link_key(uint32_t id)
{
    for (size_t i = 0; i < sizeof kConnectionKeys / sizeof kConnectionKeys[0]; i++)
        if (kConnectionKeys[i] == id) return 1;
    return (id & 0xFFFFFF) == 1 && (id == 0x0E000001 || memchr(sEdu ? kEduModules : kS1Modules, (int)(id >> 24),
                                                               sEdu ? sizeof kEduModules : sizeof kS1Modules));
}

/* Stores a value; a listened key whose value changed is pushed. The system connection going true
 * is preceded by the robot reporting again, oldest key first, each listened value it holds (its
 * exceptions last, after its product and working devices, whichever key was made first; not an
 * event's; the link's keys follow as they change), and then its configuration, which waits for the
 * app to listen to its product (see START_LISTEN). */
static void store(struct key *k, const char *json)
{
    if (k->json && strcmp(k->json, json) == 0) return;
    free(k->json);
    k->json = strdup(json);
    if (k->id == 0x05000001 && strstr(json, "true")) {
        for (int last = 0; last < 2; last++)
            for (struct key *o = sKeys; o; o = o->next)
                if (o->listening && o->json && !event_key(o->id) && !link_key(o->id) && (o->id == 0x05000033) == last)
                    post_reply(START_LISTEN, o->id, 0);
        if (lookup(KEY_PRODUCT)->listening) post_device_cfg();
    }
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

/* The robot's side of a LAB program (keys of module 05): it tells the app whether it holds a
 * program (the md5 inquiries), takes one sent by file transfer (reads the file at the path named),
 * and reports on its own through the program state key (uploading 1, running 2, complete 0) and
 * the transfer's or skill install's result key (success 0, skill installed 3, transfer failed 9).
 * A program runs for RUN_SECONDS and completes; a stop completes it at once. */
#define SCRATCH_STATE 0x05000021
#define SCRATCH_RESULT 0x05000022
#define RUN_SECONDS 2
struct program { char guid[64], sign[64]; struct program *next; };
static struct program *sPrograms;
static unsigned sRun;
static char sRunGuid[64];

/* The string or number a flat JSON text holds under name ("" when none). */
static void json_get(const char *json, const char *name, char *out, size_t n)
{
    char pattern[48];
    const char *p;
    size_t i = 0;
    snprintf(pattern, sizeof pattern, "\"%s\":", name);
    out[0] = 0;
    if (!json || !(p = strstr(json, pattern))) return;
    p += strlen(pattern);
    if (*p == '"')
        for (p++; *p && *p != '"' && i + 1 < n; p++) { if (*p == '\\' && p[1]) p++; out[i++] = *p; }
    else
        while (*p && *p != ',' && *p != '}' && i + 1 < n) out[i++] = *p++;
    out[i] = 0;
}

static struct program *held(const char *guid)
{
    for (struct program *p = sPrograms; p; p = p->next)
        if (strcmp(p->guid, guid) == 0) return p;
    return NULL;
}

/* A value the robot reports: pushed to a listening app even when it repeats. */
static void report(uint32_t id, const char *json)
{
    struct key *k = lookup(id);
    free(k->json);
    k->json = strdup(json);
    if (k->listening) post_reply(START_LISTEN, id, 0);
}

static void report_state(const char *guid, int state)
{
    char s[192];
    snprintf(s, sizeof s, "{\"key\":\"%s\",\"state\":%d,\"blockId\":\"\",\"blockExecuteState\":0,\"variables\":[],\"lists\":[]}", guid, state);
    report(SCRATCH_STATE, s);
}

static void report_result(const char *guid, int code)
{
    char s[128];
    snprintf(s, sizeof s, "{\"key\":\"%s\",\"resultCode\":%d}", guid, code);
    report(SCRATCH_RESULT, s);
}

static void *finish_run(void *arg)
{
    unsigned run = (unsigned)(uintptr_t)arg;
    sleep(RUN_SECONDS);
    pthread_mutex_lock(&sLock);
    if (run == sRun && sRunGuid[0]) { report_state(sRunGuid, 0); sRunGuid[0] = 0; }
    pthread_mutex_unlock(&sLock);
    return NULL;
}

/* A program's set keys; true when answered here. The md5 inquiries are answered under their ack
 * keys; a transfer is acknowledged, then the robot reads the file and reports. */
static int program_set(uint32_t id, const char *json, uint64_t tag)
{
    char guid[64], sign[64], path[1024], index[16], type[16], reply[2048], *s;
    size_t n;
    if (!json) return 0;
    json_get(json, "guid", guid, sizeof guid);
    json_get(json, "sign", sign, sizeof sign);
    switch (id) {
    case 0x0500001a: { /* does it hold this very program? */
        struct program *p = held(guid);
        snprintf(reply, sizeof reply, "{\"retCode\":0,\"match\":%d}", p && strcmp(p->sign, sign) == 0);
        id = 0x0500001b;
        break;
    }
    case 0x0500001c: /* which of its clips does it hold? none */
        json_get(json, "type", type, sizeof type);
        n = snprintf(reply, sizeof reply, "{\"retCode\":0,\"type\":%d,\"resList\":[", atoi(type));
        for (const char *f = strstr(json, "\"fileID\":"); f && n + 48 < sizeof reply; f = strstr(f + 1, "\"fileID\":"))
            n += snprintf(reply + n, sizeof reply - n, "%s{\"fileID\":%d,\"match\":0}", reply[n - 1] == '[' ? "" : ",", atoi(f + 9));
        snprintf(reply + n, sizeof reply - n, "]}");
        id = 0x0500001d;
        break;
    case 0x05000017: { /* a program sent by file transfer, to run (SkillIndex -1) or for a skill slot */
        FILE *file;
        store(lookup(id), json);
        post_reply(SET_VALUE, id, tag);
        json_get(json, "filePath", path, sizeof path);
        json_get(json, "SkillIndex", index, sizeof index);
        report_state(guid, 1);
        if (!(file = fopen(path, "r"))) { report_result(guid, 9); report_state(guid, 0); return 1; }
        fclose(file);
        struct program *p = held(guid);
        if (!p) { p = calloc(1, sizeof *p); snprintf(p->guid, sizeof p->guid, "%s", guid); p->next = sPrograms; sPrograms = p; }
        snprintf(p->sign, sizeof p->sign, "%s", sign);
        if (atoi(index) >= 0) { report_result(guid, 3); report_state(guid, 0); }
        else report_result(guid, 0);
        return 1;
    }
    default:
        return 0;
    }
    n = strlen(reply) + 96;
    s = malloc(n);
    snprintf(s, n, "{\"Tag\":%llu,\"Key\":%u,\"Error\":0,\"Value\":%s}", (unsigned long long)tag, id, reply);
    post(((uint64_t)SET_VALUE << 32) | id, s, (int32_t)strlen(s) + 1, tag);
    free(s);
    return 1;
}

/* A program's actions, after their acknowledgement: run (type 0) a held program, stop (1),
 * forget (2); install a held program into a skill slot. */
static void program_action(uint32_t id, const char *json)
{
    char guid[64], type[16];
    json_get(json, "guid", guid, sizeof guid);
    json_get(json, "type", type, sizeof type);
    if (id == 0x05000019) { report_result(guid, held(guid) ? 3 : 4); return; }
    if (id != 0x05000020) return;
    if (atoi(type) == 0) {
        pthread_t timer;
        sRun++;
        if (!held(guid)) { report_state(guid, 0); return; }
        snprintf(sRunGuid, sizeof sRunGuid, "%s", guid);
        report_state(guid, 2);
        if (pthread_create(&timer, NULL, finish_run, (void *)(uintptr_t)sRun) == 0) pthread_detach(timer);
    } else if (atoi(type) == 1 && sRunGuid[0]) {
        sRun++;
        report_state(sRunGuid, 0);
        sRunGuid[0] = 0;
    } else if (atoi(type) == 2) {
        for (struct program **p = &sPrograms; *p; p = &(*p)->next)
            if (strcmp((*p)->guid, guid) == 0) { struct program *gone = *p; *p = gone->next; free(gone); break; }
    }
}

/* While the app asks for video and the robot is linked, a plain generated frame goes out each tenth
 * of a second: a grey picture with a bright bar that moves one step a frame. */
static void *video(void *unused)
{
    (void)unused;
    const int32_t size = VIDEO_W * VIDEO_H * 3;
    uint8_t *frame = malloc(size);
    struct timespec pause = { 0, 100000000 };
    for (unsigned n = 0;; n++) {
        int bar = (int)(n * 16 % VIDEO_W);
        for (int y = 0; y < VIDEO_H; y++)
            for (int x = 0; x < VIDEO_W; x++)
                memset(frame + (y * VIDEO_W + x) * 3, x >= bar && x < bar + 32 ? 240 : 64 + y * 64 / VIDEO_H, 3);
        pthread_mutex_lock(&sLock);
        if (!sVideoOn || !sRunning) { sVideoThreadOn = 0; pthread_mutex_unlock(&sLock); break; }
        if (sConnected) post((uint64_t)VIDEO_DATA << 32, frame, size, 0);
        pthread_mutex_unlock(&sLock);
        nanosleep(&pause, NULL);
    }
    free(frame);
    return NULL;
}

/* What the robot does by itself in answer to an action, a step at a time from a thread of its own:
 * the chassis calibration side by side (the side it lies on, then that side done, as ECalibrateStep
 * bits: front 1, back 2, right 4, left 8, level 16) and then the gimbal's, and the SD card format. */
struct step { int ms; uint32_t id; const char *json; };
static const struct step kImuSteps[] = {
    { 500, 0x02000024, "{\"value\":50}" }, { 300, 0x02000024, "{\"value\":100}" }, { 500, 0x02000026, "{\"value\":16}" },
    { 500, 0x02000023, "{\"curr_side\":2}" }, { 500, 0x02000026, "{\"value\":17}" },
    { 500, 0x02000023, "{\"curr_side\":4}" }, { 500, 0x02000026, "{\"value\":25}" },
    { 500, 0x02000023, "{\"curr_side\":8}" }, { 500, 0x02000026, "{\"value\":27}" },
    { 500, 0x02000023, "{\"curr_side\":16}" }, { 500, 0x02000026, "{\"value\":31}" },
    { 500, 0x02000023, "{\"curr_side\":1}" }, { 500, 0x02000022, "{\"status\":81}" }, { 0, 0, NULL } };
static const struct step kGimbalSteps[] = {
    { 300, 0x04000011, "{\"value\":25}" }, { 300, 0x04000011, "{\"value\":50}" }, { 300, 0x04000011, "{\"value\":75}" },
    { 300, 0x04000011, "{\"value\":100}" }, { 300, 0x04000010, "{\"status\":0}" }, { 0, 0, NULL } };
static const struct step kFormatSteps[] = {
    { 0, 0x01000013, "{\"value\":true}" }, { 1000, 0x01000013, "{\"value\":false}" }, { 0, 0, NULL } };

static void *play(void *arg)
{
    for (const struct step *s = arg; s->id; s++) {
        struct timespec t = { s->ms / 1000, (s->ms % 1000) * 1000000L };
        nanosleep(&t, NULL);
        pthread_mutex_lock(&sLock);
        struct key *k = lookup(s->id);
        if (k) store(k, s->json);
        pthread_mutex_unlock(&sLock);
    }
    return NULL;
}

static void play_steps(const struct step *steps)
{
    pthread_t t;
    if (pthread_create(&t, NULL, play, (void *)steps) == 0) pthread_detach(t);
}

/* A value the robot sets afresh without telling anyone (a new run's state). */
static void reset(uint32_t id, const char *json)
{
    struct key *k = lookup(id);
    if (k) { free(k->json); k->json = strdup(json); }
}

/* Addressing, by the main controller (servos) or the system (TOF modules): a start (steps 0-3, 15)
 * remembers the modules online; a set (an ID) gives the module attached since then that ID. */
static char sAddressingBefore[2][256];
static void on_addressing(uint32_t id, const char *json)
{
    int servo = id == 0x0200002e, n = 0, ids[16];
    struct key *k = lookup(servo ? 0x14000004 : 0x13000003);
    const char *step = json ? strstr(json, "\"Step\":") : NULL, *set = json ? strstr(json, "\"ID\":") : NULL;
    char *before = sAddressingBefore[servo], list[256] = "{\"list\":[";
    if (!k || !step) return;
    int s = atoi(step + 7), newId = set ? atoi(set + 5) : 0;
    if (newId <= 0) {
        if (s <= 3 || s == 15) snprintf(before, sizeof sAddressingBefore[0], "%s", k->json ? k->json : "");
        return;
    }
    for (const char *p = strchr(before, '['); p && *p && *p != ']' && n < 15; p++)
        if (*p >= '0' && *p <= '9') { ids[n] = (int)strtol(p, (char **)&p, 10); if (ids[n] != newId) n++; p--; }
    ids[n++] = newId;
    for (int i = 0; i < n; i++)
        for (int j = i + 1; j < n; j++)
            if (ids[j] < ids[i]) { int t = ids[i]; ids[i] = ids[j]; ids[j] = t; }
    for (int i = 0; i < n; i++) snprintf(list + strlen(list), sizeof list - strlen(list), i ? ",%d" : "%d", ids[i]);
    strcat(list, "]}");
    store(k, list);
}
/* The local album (LocalAblum events, the text the album folder): the robot's camera writes the
 * photo or recording the app asks for into that folder, each with its thumbnail beside it
 * ("name.jpg.thum.jpg" for name.jpg or name.mp4), named by the time taken. Pictures are plain grey JPEGs of the camera's size; a
 * recording is an MP4 with no frames whose movie header holds the time it was recording. Only a
 * connected robot takes them. While it records, it reports the recording's time each second
 * (RecordTime, milliseconds as a uint64). */
enum { ALBUM = 7 };
enum { ALBUM_PATH = 0, ALBUM_START_RECORDING = 2, ALBUM_STOP_RECORDING = 3, ALBUM_TAKE_PHOTO = 4, ALBUM_RECORD_TIME = 7 };
static char sAlbum[1024], sRecording[1100];
static time_t sRecordingStart;
static int sRecordRun;

static void *record_time(void *arg)
{
    struct task *t = arg;
    for (uint64_t ms = 1000; after(1000, t, &sRecordRun); ms += 1000) {
        post((uint64_t)ALBUM << 32 | ALBUM_RECORD_TIME, &ms, sizeof ms, 0);
        pthread_mutex_unlock(&sLock);
    }
    free(t);
    return NULL;
}

/* A baseline greyscale JPEG, every 8x8 block flat grey: one-symbol Huffman tables make each block
 * two zero bits. */
static void write_jpeg(const char *path, int width, int height)
{
    static const uint8_t dht[] = { 0xFF, 0xC4, 0, 20, 0x00, 1, 0,0,0,0,0,0,0,0,0,0,0,0,0,0,0, 0,
                                   0xFF, 0xC4, 0, 20, 0x10, 1, 0,0,0,0,0,0,0,0,0,0,0,0,0,0,0, 0 };
    static const uint8_t sos[] = { 0xFF, 0xDA, 0, 8, 1, 1, 0x00, 0, 63, 0 };
    uint8_t head[] = { 0xFF, 0xD8, 0xFF, 0xDB, 0, 67, 0, [71] = 0xFF, 0xC0, 0, 11, 8,
                       (uint8_t)(height >> 8), (uint8_t)height, (uint8_t)(width >> 8), (uint8_t)width, 1, 1, 0x11, 0 };
    long blocks = (long)((width + 7) / 8) * ((height + 7) / 8), bits = 2 * blocks;
    FILE *f = fopen(path, "wb");
    if (!f) return;
    memset(head + 7, 1, 64);
    fwrite(head, 1, sizeof head, f);
    fwrite(dht, 1, sizeof dht, f);
    fwrite(sos, 1, sizeof sos, f);
    for (long i = 0; i < bits / 8; i++) fputc(0, f);
    if (bits % 8) fputc(0xFF >> (bits % 8), f);
    fputc(0xFF, f); fputc(0xD9, f);
    fclose(f);
}

static void write_thumbnail(const char *media)
{
    char thumb[1200];
    const char *dot = strrchr(media, '.');
    snprintf(thumb, sizeof thumb, "%.*s.jpg.thum.jpg", (int)(dot ? dot - media : (long)strlen(media)), media);
    write_jpeg(thumb, 160, 96);
}

static void album_name(char *out, size_t n, const char *prefix, const char *ext)
{
    static unsigned sCount;
    char stamp[32];
    time_t t = time(NULL);
    struct tm tm;
    localtime_r(&t, &tm);
    strftime(stamp, sizeof stamp, "%Y%m%d_%H%M%S", &tm);
    snprintf(out, n, "%s%s_%s_%03u%s", sAlbum, prefix, stamp, sCount++ % 1000, ext);
}

/* ftyp, then moov holding only mvhd (version 0, time scale 1000, identity matrix). */
static void write_mp4(const char *path, uint32_t milliseconds)
{
    static const uint8_t ftyp[] = { 0, 0, 0, 24, 'f', 't', 'y', 'p', 'i', 's', 'o', 'm', 0, 0, 2, 0,
                                    'i', 's', 'o', 'm', 'm', 'p', '4', '1' };
    uint8_t moov[116] = { 0, 0, 0, 116, 'm', 'o', 'o', 'v', 0, 0, 0, 108, 'm', 'v', 'h', 'd',
                          [28] = 0, 0, 0x03, 0xE8, [36] = 0, 1, 0, 0, 1, 0, [52] = 0, 1, 0, 0,
                          [68] = 0, 1, 0, 0, [84] = 0x40, 0, 0, 0, [112] = 0, 0, 0, 2 };
    FILE *f = fopen(path, "wb");
    if (!f) return;
    for (int i = 0; i < 4; i++) moov[32 + i] = (uint8_t)(milliseconds >> (24 - 8 * i));
    fwrite(ftyp, 1, sizeof ftyp, f);
    fwrite(moov, 1, sizeof moov, f);
    fclose(f);
}

static void on_album(uint32_t subtype, const char *text)
{
    char path[1100];
    if (subtype == ALBUM_PATH) { snprintf(sAlbum, sizeof sAlbum, "%s", text ? text : ""); return; }
    if (!sConnected || !sAlbum[0]) return;
    switch (subtype) {
    case ALBUM_TAKE_PHOTO:
        album_name(path, sizeof path, "IMG", ".jpg");
        write_jpeg(path, 1280, 720);
        write_thumbnail(path);
        break;
    case ALBUM_START_RECORDING:
        album_name(sRecording, sizeof sRecording, "VID", ".mp4");
        write_mp4(sRecording, 0);
        sRecordingStart = time(NULL);
        start_task(record_time, NULL, ++sRecordRun);
        break;
    case ALBUM_STOP_RECORDING:
        if (!sRecording[0]) break;
        write_mp4(sRecording, (uint32_t)(time(NULL) - sRecordingStart) * 1000);
        write_thumbnail(sRecording);
        sRecording[0] = 0;
        sRecordRun++;
        break;
    }
}

/* A factory cross-activation (RCLOST 12, an activation-free start): a licence this robot never
 * grants, so it answers with the activation's failure code (2 when it is activated already). */
enum { RC_LOST = 102, CROSS_ACTIVATE = 12, ACT_CROSS_ACTIVATE_RESULT = 11 };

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
        if (program_set(sub, text, tag)) break;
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
        if (sub == 0x02000021) {
            reset(0x02000022, "{\"status\":0}"); reset(0x02000024, "{\"value\":0}"); reset(0x02000026, "{\"value\":0}");
            play_steps(kImuSteps);
        }
        else if (sub == 0x05000067) { reset(0x04000010, "{}"); play_steps(kGimbalSteps); }
        else if (sub == 0x01000012) play_steps(kFormatSteps);
        else if (sub == 0x0D000006 || sub == 0x0D000007 || sub == 0x0800000A)
            post_text(PRINT_LOG, 0, sub == 0x0D000006 ? "robot shutting down" : "robot rebooting");
        else if (sub == 0x0200002e || sub == 0x05000059) on_addressing(sub, text);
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
        int first = k && !k->listening;
        if (k) k->listening = 1;
        if (!k || k->json) post_reply(START_LISTEN, sub, 0);
        /* A robot linked before the app listened to its product reports its configuration after it. */
        if (first && sub == KEY_PRODUCT && strstr(lookup(0x05000001)->json, "true")) post_device_cfg();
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
    case START_VIDEO:
        sVideoOn = 1;
        if (!sVideoThreadOn) {
            pthread_t t;
            sVideoThreadOn = 1;
            pthread_create(&t, NULL, video, NULL);
            pthread_detach(t);
        }
        break;
    case STOP_VIDEO:
        sVideoOn = 0;
        break;
    case ALBUM:
        on_album(sub, text);
        break;
    case RC_LOST:
        if (sub == CROSS_ACTIVATE)
            post_int(ACTIVATION, ACT_CROSS_ACTIVATE_RESULT, strstr(lookup(kIsActivated)->json, "true") ? 2 : 1);
        break;
    }
    if (type == ACTION) program_action(sub, text);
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
    sVideoOn = 0;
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

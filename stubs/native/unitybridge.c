/* Stand-in for the robot behind the "unitybridge" native library (not the robot's code). It keeps
 * the robot's key values as JSON text, answers the app's get/set/action/listen events from them,
 * reports the link and the robot connected once the app starts the connection, and then asks for
 * the activation of a robot that is not activated. Replies are C strings
 * {"Tag":..,"Key":..,"Error":..,"Value":{..}} sent from the stand-in's own thread. It opens no
 * socket: the host it is pointed at is only remembered and logged. Keys of modules this robot
 * does not carry (gamepad, remote controller, SDR link, claw, arm, infrared gun, TOF, servo,
 * sensor adapter) are unknown and answered with an error; a key the robot only sends as an event
 * has no value, and is answered with an error, until one is sent. Its camera writes the photos and
 * recordings the local album asks for into the album's folder; a factory cross-activation is
 * refused. StandInRobotSet/Get, not part of the bridge, are the robot's own side: a value it
 * changes by itself, and the value it holds. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*event_cb)(uint64_t e, void *data, int32_t len, uint64_t tag);

enum { SET_VALUE = 0, GET_VALUE = 1, GET_AVAILABLE = 2, ACTION = 3, START_LISTEN = 4, STOP_LISTEN = 5,
       ACTIVATION = 6, CONNECTION = 100, SECURITY = 101, PRINT_LOG = 200, MAX_TYPE = 512 };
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
    { 0x00000002, "{\"productCategory\":3,\"productType\":1}" },
    { 0x05000005, "{\"value\":\"" SERIAL_NUMBER "\"}" },
    { 0x0500004b, "{\"value\":false}" },
    { 0x0D000002, "{\"value\":100}" },
};
/* Keys the robot only sends as events (a program upload's result): no value until one is sent. */
static const uint32_t kEventKeys[] = { 0x05000022 };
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

static int known(uint32_t id)
{
    static const uint8_t fitted[] = { 0x01, 0x02, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D };
    uint32_t module = id >> 24, index = id & 0xFFFFFF;
    if (module == 0) return index == 1 || index == 2;
    for (size_t i = 0; i < sizeof fitted; i++)
        if (fitted[i] == module) return index != 0;
    return 0;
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

/* Stores a value; a listened key whose value changed is pushed. */
static void store(struct key *k, const char *json)
{
    if (k->json && strcmp(k->json, json) == 0) return;
    free(k->json);
    k->json = strdup(json);
    if (k->listening) post_reply(START_LISTEN, k->id, 0);
}

static void set_connected(int connected)
{
    char log[320];
    sConnected = connected;
    for (size_t i = 0; i < sizeof kConnectionKeys / sizeof kConnectionKeys[0]; i++)
        store(lookup(kConnectionKeys[i]), connected ? "{\"value\":true}" : "{\"value\":false}");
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

/* The local album (LocalAblum events, the text the album folder): the robot's camera writes the
 * photo or recording the app asks for into that folder, each with its thumbnail beside it
 * ("name.jpg.thum.jpg" for name.jpg or name.mp4), named by the time taken. Pictures are plain grey JPEGs of the camera's size; a
 * recording is an MP4 with no frames whose movie header holds the time it was recording. Only a
 * connected robot takes them. */
enum { ALBUM = 7 };
enum { ALBUM_PATH = 0, ALBUM_START_RECORDING = 2, ALBUM_STOP_RECORDING = 3, ALBUM_TAKE_PHOTO = 4 };
static char sAlbum[1024], sRecording[1100];
static time_t sRecordingStart;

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
        break;
    case ALBUM_STOP_RECORDING:
        if (!sRecording[0]) break;
        write_mp4(sRecording, (uint32_t)(time(NULL) - sRecordingStart) * 1000);
        write_thumbnail(sRecording);
        sRecording[0] = 0;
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
        if (k && has_number) { snprintf(value, sizeof value, "{\"value\":%llu}", (unsigned long long)number); store(k, value); }
        else if (k && text) store(k, text);
        post_reply(SET_VALUE, sub, tag);
        break;
    }
    case ACTION:
        if (tag) {
            char s[96];
            snprintf(s, sizeof s, "{\"Tag\":%llu,\"Key\":%u,\"Error\":%d,\"Value\":{}}",
                     (unsigned long long)tag, sub, known(sub) ? 0 : ERROR_UNKNOWN_KEY);
            post(((uint64_t)ACTION << 32) | sub, s, (int32_t)strlen(s) + 1, tag);
        }
        break;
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
    case ALBUM:
        on_album(sub, text);
        break;
    case RC_LOST:
        if (sub == CROSS_ACTIVATE)
            post_int(ACTIVATION, ACT_CROSS_ACTIVATE_RESULT, strstr(lookup(kIsActivated)->json, "true") ? 2 : 1);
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
    for (struct key *k = sKeys; k; k = k->next) k->listening = 0;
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

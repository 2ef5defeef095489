/*
 * Stand-in for the Windows desktop native plug-in "djinative" (not the real library): the calls
 * 002_BRIRERELNative/src/Windows/Internal/BRIRERELWindowsNativeImpl.cs makes.
 *  - Wi-Fi: the SSID and BSSID are the environment variables BRIREREL_WIFI_SSID and
 *    BRIREREL_WIFI_BSSID, read at each call (unset = no Wi-Fi). A thread reports the network
 *    through the Wi-Fi-changed callback about half a second after the callback is set, and again
 *    each time the SSID changes.
 *  - Open dialog: answers with the paths in BRIREREL_OPEN_FILE ("a|b"), or as cancelled when
 *    it is unset or empty.
 *  - Save dialog: copies the given file to the path in BRIREREL_SAVE_FILE, or answers cancelled.
 *  - There is no window to show or hide.
 * Status codes are those of BRIRERELNativeResult: 0 succeeded, 1 failed, 2 cancelled.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*native_callback)(int32_t status, const char *msg);

enum { kSucceeded = 0, kFailed = 1, kCanceled = 2 };

static pthread_mutex_t sLock = PTHREAD_MUTEX_INITIALIZER;
static native_callback sWiFiCallback;
static int sReportTicks;      /* ticks left until the current network is reported */
static char *sLastSSID;       /* the SSID last reported */
static int sWatching;
static pthread_t sWatcher;

static char *copy_env(const char *name)
{
    const char *value = getenv(name);
    return value ? strdup(value) : NULL;
}

static int same(const char *a, const char *b)
{
    return (a == NULL || b == NULL) ? a == b : strcmp(a, b) == 0;
}

/* Every quarter second: report the SSID when it changed or when a new callback waits for it. */
static void *watch_wifi(void *arg)
{
    (void)arg;
    for (;;)
    {
        usleep(250000);
        char *ssid = copy_env("BRIREREL_WIFI_SSID");
        native_callback callback = NULL;
        pthread_mutex_lock(&sLock);
        if (!sWatching)
        {
            pthread_mutex_unlock(&sLock);
            free(ssid);
            break;
        }
        int due = sReportTicks > 0 && --sReportTicks == 0;
        if (sWiFiCallback != NULL && (due || !same(ssid, sLastSSID)))
        {
            callback = sWiFiCallback;
            free(sLastSSID);
            sLastSSID = ssid ? strdup(ssid) : NULL;
        }
        pthread_mutex_unlock(&sLock);
        if (callback != NULL)
            callback(0, ssid);
        free(ssid);
    }
    return NULL;
}

void Init(void)
{
}

void Uninit(void)
{
    pthread_mutex_lock(&sLock);
    int watching = sWatching;
    sWatching = 0;
    sWiFiCallback = NULL;
    pthread_mutex_unlock(&sLock);
    if (watching)
        pthread_join(sWatcher, NULL);
}

void ShowAppWindow(void)
{
}

void HideAppWindows(void)
{
}

void SetWiFiChangedCallback(native_callback callback)
{
    pthread_mutex_lock(&sLock);
    sWiFiCallback = callback;
    sReportTicks = callback != NULL ? 2 : 0;
    free(sLastSSID);
    sLastSSID = copy_env("BRIREREL_WIFI_SSID");
    if (callback != NULL && !sWatching)
        sWatching = pthread_create(&sWatcher, NULL, watch_wifi, NULL) == 0;
    pthread_mutex_unlock(&sLock);
}

char *GetWiFiSSID(void)
{
    return copy_env("BRIREREL_WIFI_SSID");
}

char *GetWiFiBSSID(void)
{
    return copy_env("BRIREREL_WIFI_BSSID");
}

void FreePtr(void *ptr)
{
    free(ptr);
}

/* Answers with each chosen path followed by '|'. */
void ShowOpenFileDialog(const char *fileType, native_callback callback)
{
    (void)fileType;
    const char *chosen = getenv("BRIREREL_OPEN_FILE");
    if (chosen == NULL || chosen[0] == '\0')
    {
        callback(kCanceled, "");
        return;
    }
    size_t length = strlen(chosen);
    char *msg = malloc(length + 2);
    memcpy(msg, chosen, length);
    strcpy(msg + length, "|");
    callback(kSucceeded, msg);
    free(msg);
}

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb");
    if (in == NULL)
        return 0;
    FILE *out = fopen(to, "wb");
    int ok = out != NULL;
    char buffer[8192];
    size_t n;
    while (ok && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
        ok = fwrite(buffer, 1, n, out) == n;
    ok = ok && !ferror(in);
    fclose(in);
    if (out != NULL && fclose(out) != 0)
        ok = 0;
    return ok;
}

void ShowSaveFileDialog(const char *filePath, native_callback callback)
{
    const char *chosen = getenv("BRIREREL_SAVE_FILE");
    if (chosen == NULL || chosen[0] == '\0')
        callback(kCanceled, "");
    else if (filePath != NULL && copy_file(filePath, chosen))
        callback(kSucceeded, chosen);
    else
        callback(kFailed, chosen);
}

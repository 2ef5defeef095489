/*
 * Stand-in for the native analytics library "djianalytics" (not the real library): the calls
 * 001_BRIRERELBaseService/src/Internal/BRIRERELAnalyticsContext.cs makes. Nothing is uploaded:
 * each event is appended as one JSON line to events.jsonl in the database folder given to
 * AnalyticsInitialize, with the app and country details set so far. With debug on, the line is
 * also printed to standard error.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static pthread_mutex_t sLock = PTHREAD_MUTEX_INITIALIZER;
static FILE *sFile;
static int sDebug;
static char *sAppId, *sFlavor, *sUUID, *sVersion, *sLanguage, *sToken, *sChannel, *sCountry, *sCountryCode;
static char *sBrand, *sModel, *sSize, *sOSType, *sOSVersion;

static void keep(char **field, const char *value)
{
    pthread_mutex_lock(&sLock);
    free(*field);
    *field = value ? strdup(value) : NULL;
    pthread_mutex_unlock(&sLock);
}

/* Writes a JSON string, or null. */
static void put_string(FILE *f, const char *s)
{
    if (s == NULL)
    {
        fputs("null", f);
        return;
    }
    fputc('"', f);
    for (; *s; s++)
    {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\')
            fprintf(f, "\\%c", c);
        else if (c < 0x20)
            fprintf(f, "\\u%04x", c);
        else
            fputc(c, f);
    }
    fputc('"', f);
}

static void put_field(FILE *f, const char *name, const char *value)
{
    fprintf(f, ",\"%s\":", name);
    put_string(f, value);
}

static void put_event(FILE *f, const char *name, const char *info, int32_t type)
{
    fprintf(f, "{\"time\":%lld,\"type\":%d,\"name\":", (long long)time(NULL), (int)type);
    put_string(f, name);
    fprintf(f, ",\"info\":%s", info ? info : "null");
    put_field(f, "app_id", sAppId);
    put_field(f, "flavor", sFlavor);
    put_field(f, "uuid", sUUID);
    put_field(f, "app_version", sVersion);
    put_field(f, "language", sLanguage);
    put_field(f, "token", sToken);
    put_field(f, "channel", sChannel);
    put_field(f, "country", sCountry);
    put_field(f, "country_code", sCountryCode);
    put_field(f, "brand", sBrand);
    put_field(f, "model", sModel);
    put_field(f, "size", sSize);
    put_field(f, "os_type", sOSType);
    put_field(f, "os_version", sOSVersion);
    fputs("}\n", f);
}

void AnalyticsInitialize(const char *dbPath, const char *appId, const char *secretKey)
{
    (void)secretKey;
    char path[4096];
    snprintf(path, sizeof path, "%s/events.jsonl", dbPath ? dbPath : ".");
    keep(&sAppId, appId);
    pthread_mutex_lock(&sLock);
    if (sFile != NULL)
        fclose(sFile);
    sFile = fopen(path, "a");
    if (sFile == NULL)
        fprintf(stderr, "[djianalytics] cannot open %s\n", path);
    pthread_mutex_unlock(&sLock);
}

void AnalyticsUninitialize(void)
{
    pthread_mutex_lock(&sLock);
    if (sFile != NULL)
        fclose(sFile);
    sFile = NULL;
    pthread_mutex_unlock(&sLock);
}

void AnalyticsSetDebugEnabled(int32_t debug) { sDebug = debug != 0; }
void AnalyticsSetFlavor(const char *flavor) { keep(&sFlavor, flavor); }
void AnalyticsSetUUID(const char *uuid) { keep(&sUUID, uuid); }
void AnalyticsSetAppVersion(const char *version) { keep(&sVersion, version); }
void AnalyticsSetAppLanguage(const char *language) { keep(&sLanguage, language); }
void AnalyticsSetUserToken(const char *token) { keep(&sToken, token); }
void AnalyticsSetAppChannel(const char *channel) { keep(&sChannel, channel); }

void AnalyticsSetCountryInfo(const char *countryName, const char *countryCode)
{
    keep(&sCountry, countryName);
    keep(&sCountryCode, countryCode);
}

void AnalyticsSetDeviceInfo(const char *brand, const char *model, const char *size, const char *ostype, const char *osversion)
{
    keep(&sBrand, brand);
    keep(&sModel, model);
    keep(&sSize, size);
    keep(&sOSType, ostype);
    keep(&sOSVersion, osversion);
}

/* There is no upload to stop: the events stay in the file. */
void AnalyticsStopUpload(void)
{
}

void AnalyticsAdd(const char *name, const char *info, int32_t type)
{
    pthread_mutex_lock(&sLock);
    if (sFile != NULL)
    {
        put_event(sFile, name, info, type);
        fflush(sFile);
    }
    if (sDebug)
        put_event(stderr, name, info, type);
    pthread_mutex_unlock(&sLock);
}

/*
 * winmm.c - a plain stand-in for Windows' winmm.dll (MCI), for running the alarm clock
 * under Mono on Linux. It makes no sound: it keeps each opened file's length (read with
 * libsndfile), position, state and volume, logs every command ("winmm: <command>") to the
 * file named by WINMM_LOG, else to stderr, and when a "play"/"resume ... notify" runs to
 * its end it posts MM_MCINOTIFY to the window through Mono's X11 WinForms driver.
 * Only the commands that the program sends are known.
 */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sndfile.h>
#include <X11/Xlib.h>

#define MM_MCINOTIFY 953
#define MCI_NOTIFY_SUCCESSFUL 1

#define MCIERR_UNRECOGNIZED_KEYWORD 259
#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_BAD_INTEGER 270
#define MCIERR_MISSING_PARAMETER 273
#define MCIERR_FILE_NOT_FOUND 275
#define MCIERR_DUPLICATE_ALIAS 289
#define MCIERR_NO_CLOSING_QUOTE 294
#define MCIERR_INVALID_FILE 296

enum { STOPPED, PLAYING, PAUSED };

struct device {
    int used;
    char alias[64];
    double length;      /* ms */
    double pos;         /* ms, at 'since' while playing */
    double since;
    int state;
    int volume;
    unsigned long gen;  /* changes with each command that ends a pending notify */
};

struct pending {
    int slot;
    unsigned long gen;
    double wait;
    intptr_t hwnd;
};

#define DEVICES 8
static struct device devs[DEVICES];
static unsigned long generation;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static double now_ms(void) {
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000.0 + ts.tv_nsec / 1e6;
}

static void logline(const char *fmt, ...) {
    const char *path = getenv("WINMM_LOG");
    FILE *f = path ? fopen(path, "a") : stderr;
    va_list ap;
    if (!f)
        return;
    va_start(ap, fmt);
    fprintf(f, "winmm: ");
    vfprintf(f, fmt, ap);
    fprintf(f, "\n");
    va_end(ap);
    if (f != stderr)
        fclose(f);
    else
        fflush(f);
}

static struct device *find(const char *alias) {
    for (int i = 0; i < DEVICES; i++)
        if (devs[i].used && strcmp(devs[i].alias, alias) == 0)
            return &devs[i];
    return NULL;
}

static double position(struct device *d) {
    if (d->state != PLAYING)
        return d->pos;
    double p = d->pos + now_ms() - d->since;
    return p < d->length ? p : d->length;
}

/* hand the message to the form's WndProc, as Mono's driver does with a posted message */
static void post(intptr_t hwnd, long msg, long wparam, long lparam) {
    Display *dpy = XOpenDisplay(NULL);
    if (!dpy)
        return;
    XEvent ev;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.window = (Window)hwnd;
    ev.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = hwnd;
    ev.xclient.data.l[1] = msg;
    ev.xclient.data.l[2] = wparam;
    ev.xclient.data.l[3] = lparam;
    XSendEvent(dpy, (Window)hwnd, False, 0, &ev);
    XCloseDisplay(dpy);
}

static void *notifier(void *arg) {
    struct pending p = *(struct pending *)arg;
    free(arg);
    if (p.wait > 0)
        usleep((useconds_t)(p.wait * 1000));
    pthread_mutex_lock(&lock);
    struct device *d = &devs[p.slot];
    int done = d->used && d->gen == p.gen;
    if (done) {
        d->state = STOPPED;
        d->pos = d->length;
        d->gen = ++generation;
        logline("MM_MCINOTIFY successful %s", d->alias);
    }
    pthread_mutex_unlock(&lock);
    if (done)
        post(p.hwnd, MM_MCINOTIFY, MCI_NOTIFY_SUCCESSFUL, p.slot + 1);
    return NULL;
}

static long open_file(const char *cmd) {
    char path[4096], alias[64];
    const char *p = cmd + 4, *q, *a;
    while (*p == ' ')
        p++;
    if (*p == '"') {
        q = strchr(++p, '"');
        if (!q)
            return MCIERR_NO_CLOSING_QUOTE;
    } else {
        q = p + strcspn(p, " ");
    }
    if ((size_t)(q - p) >= sizeof path)
        return MCIERR_INVALID_FILE;
    memcpy(path, p, q - p);
    path[q - p] = 0;
    a = strstr(q, " alias ");
    if (!a || sscanf(a + 7, "%63s", alias) != 1)
        return MCIERR_MISSING_PARAMETER;
    if (find(alias))
        return MCIERR_DUPLICATE_ALIAS;
    if (access(path, R_OK) != 0)
        return MCIERR_FILE_NOT_FOUND;

    SF_INFO info;
    memset(&info, 0, sizeof info);
    SNDFILE *sf = sf_open(path, SFM_READ, &info);
    if (!sf)
        return MCIERR_INVALID_FILE;
    sf_close(sf);
    if (info.samplerate <= 0)
        return MCIERR_INVALID_FILE;

    for (int i = 0; i < DEVICES; i++) {
        if (!devs[i].used) {
            struct device *d = &devs[i];
            memset(d, 0, sizeof *d);
            d->used = 1;
            strcpy(d->alias, alias);
            d->length = info.frames * 1000.0 / info.samplerate;
            d->volume = 1000;
            d->gen = ++generation;
            return 0;
        }
    }
    return MCIERR_INVALID_DEVICE_NAME;
}

static long command(const char *cmd, intptr_t hwnd) {
    char verb[16], alias[64];
    int n = 0;
    if (strncmp(cmd, "open ", 5) == 0)
        return open_file(cmd);
    if (sscanf(cmd, "%15s %63s %n", verb, alias, &n) != 2)
        return MCIERR_UNRECOGNIZED_COMMAND;
    const char *rest = cmd + n;
    struct device *d = find(alias);
    if (!d) {
        int known = !strcmp(verb, "play") || !strcmp(verb, "resume") || !strcmp(verb, "pause") ||
                    !strcmp(verb, "stop") || !strcmp(verb, "seek") || !strcmp(verb, "setaudio") ||
                    !strcmp(verb, "close");
        return known ? MCIERR_INVALID_DEVICE_NAME : MCIERR_UNRECOGNIZED_COMMAND;
    }

    if (!strcmp(verb, "play") || !strcmp(verb, "resume")) {
        d->pos = position(d);
        d->since = now_ms();
        d->state = PLAYING;
        d->gen = ++generation;
        if (strstr(rest, "notify") && hwnd) {
            struct pending *p = malloc(sizeof *p);
            pthread_t t;
            p->slot = (int)(d - devs);
            p->gen = d->gen;
            p->wait = d->length - d->pos;
            p->hwnd = hwnd;
            if (pthread_create(&t, NULL, notifier, p) == 0)
                pthread_detach(t);
            else
                free(p);
        }
    } else if (!strcmp(verb, "pause") || !strcmp(verb, "stop")) {
        d->pos = position(d);
        d->state = verb[0] == 'p' ? PAUSED : STOPPED;
        d->gen = ++generation;
    } else if (!strcmp(verb, "seek")) {
        if (strncmp(rest, "to start", 8) != 0)
            return MCIERR_UNRECOGNIZED_KEYWORD;
        d->pos = 0;
        d->state = STOPPED;
        d->gen = ++generation;
    } else if (!strcmp(verb, "setaudio")) {
        int v;
        char end;
        if (strncmp(rest, "volume to ", 10) != 0)
            return MCIERR_UNRECOGNIZED_KEYWORD;
        if (sscanf(rest + 10, "%d%c", &v, &end) != 1 || v < 0 || v > 1000)
            return MCIERR_BAD_INTEGER;
        d->volume = v;
    } else if (!strcmp(verb, "close")) {
        d->used = 0;
        d->gen = ++generation;
    } else {
        return MCIERR_UNRECOGNIZED_COMMAND;
    }
    return 0;
}

long mciSendString(const char *cmd, char *ret, int len, intptr_t hwnd) {
    if (ret && len > 0)
        ret[0] = 0;
    if (!cmd)
        return MCIERR_UNRECOGNIZED_COMMAND;
    pthread_mutex_lock(&lock);
    logline("%s", cmd);
    long err = command(cmd, hwnd);
    pthread_mutex_unlock(&lock);
    return err;
}

int mciGetErrorString(long err, char *buf, int len) {
    const char *text;
    switch (err) {
    case 0: text = "The specified command was carried out."; break;
    case MCIERR_UNRECOGNIZED_KEYWORD: text = "Unknown command parameter."; break;
    case MCIERR_UNRECOGNIZED_COMMAND: text = "Unknown command."; break;
    case MCIERR_INVALID_DEVICE_NAME: text = "The device is not open."; break;
    case MCIERR_BAD_INTEGER: text = "Bad number in the command."; break;
    case MCIERR_MISSING_PARAMETER: text = "A parameter is missing."; break;
    case MCIERR_FILE_NOT_FOUND: text = "The file cannot be found."; break;
    case MCIERR_DUPLICATE_ALIAS: text = "The alias is already in use."; break;
    case MCIERR_NO_CLOSING_QUOTE: text = "A closing quote is missing."; break;
    case MCIERR_INVALID_FILE: text = "The file cannot be read."; break;
    default: text = NULL;
    }
    if (buf && len > 0) {
        snprintf(buf, len, "%s", text ? text : "Unknown error.");
    }
    return text != NULL;
}

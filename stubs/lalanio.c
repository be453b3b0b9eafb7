/* Stand-in for LALANIO.dll, the unit maker's native library, which can't be had here.
   Only the members that the window calls; it reaches the unit stand-in (unit.c) over TCP
   with the lines that lanio.h describes. Each connection has a reader thread, which takes
   the unit's answers and readings, and a dispatcher thread, which hands readings to the
   callback, so that a callback blocked on the UI thread never holds up an answer. */
#include <arpa/inet.h>
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>
#include "lanio.h"

#define MAXHANDLES 16
#define QUEUELEN 64
#define REPLY_SEC 2

typedef void (*CyclicTransmitCallBack)(void *user, int *ai);

typedef struct
{
    int fd;
    int refs;           /* the handle table, the reader and the dispatcher */
    int alive;          /* 0 once the unit has gone or the handle is closed */
    int reply;          /* the answer awaited: -1 none yet, 0 NG, 1 OK */
    int skip;           /* answers that nobody waits for (to STOP, or too late) */
    int transmitting;
    CyclicTransmitCallBack callback;
    void *user;
    int queue[QUEUELEN][LANIO_CHANNELS];
    int head, count;
} Lanio;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static Lanio *handles[MAXHANDLES];
static int initcount;

static Lanio *get(int handle)
{
    return handle >= 0 && handle < MAXHANDLES ? handles[handle] : NULL;
}

static void release(Lanio *l)
{
    if (--l->refs == 0)
    {
        close(l->fd);
        free(l);
    }
}

static void closehandle(int handle)
{
    Lanio *l = handles[handle];
    handles[handle] = NULL;
    l->alive = 0;
    l->transmitting = 0;
    shutdown(l->fd, SHUT_RDWR);
    pthread_cond_broadcast(&changed);
    release(l);
}

static void takeline(Lanio *l, char *line)
{
    int v[LANIO_CHANNELS];
    if (sscanf(line, "AI %d %d %d %d %d", &v[0], &v[1], &v[2], &v[3], &v[4]) == LANIO_CHANNELS)
    {
        /* readings before the answer to a STOP belong to the transmission it ended */
        if (!l->transmitting || l->skip > 0)
            return;
        if (l->count == QUEUELEN)
        {
            l->head = (l->head + 1) % QUEUELEN;
            l->count--;
        }
        memcpy(l->queue[(l->head + l->count) % QUEUELEN], v, sizeof v);
        l->count++;
    }
    else if (l->skip > 0)
        l->skip--;
    else
        l->reply = strcmp(line, "OK") == 0;
    pthread_cond_broadcast(&changed);
}

static void *reader(void *arg)
{
    Lanio *l = arg;
    char buf[512], *line, *end;
    size_t len = 0;
    ssize_t n;

    while ((n = recv(l->fd, buf + len, sizeof buf - 1 - len, 0)) > 0)
    {
        len += n;
        buf[len] = 0;
        pthread_mutex_lock(&lock);
        for (line = buf; (end = strchr(line, '\n')) != NULL; line = end + 1)
        {
            *end = 0;
            takeline(l, line);
        }
        pthread_mutex_unlock(&lock);
        len -= line - buf;
        memmove(buf, line, len);
    }
    pthread_mutex_lock(&lock);
    l->alive = 0;
    pthread_cond_broadcast(&changed);
    release(l);
    pthread_mutex_unlock(&lock);
    return NULL;
}

static void *dispatcher(void *arg)
{
    Lanio *l = arg;
    int ai[LANIO_CHANNELS];
    CyclicTransmitCallBack callback;
    void *user;

    pthread_mutex_lock(&lock);
    for (;;)
    {
        while (l->alive && !(l->transmitting && l->count > 0))
            pthread_cond_wait(&changed, &lock);
        if (!l->alive)
            break;
        memcpy(ai, l->queue[l->head], sizeof ai);
        l->head = (l->head + 1) % QUEUELEN;
        l->count--;
        callback = l->callback;
        user = l->user;
        pthread_mutex_unlock(&lock);
        callback(user, ai);
        pthread_mutex_lock(&lock);
    }
    release(l);
    pthread_mutex_unlock(&lock);
    return NULL;
}

/* Sends one command with the lock held and waits for the unit's answer: 1 for OK, 0 for NG,
   for no answer in time, or when the unit is gone. */
static int command(Lanio *l, const char *text)
{
    struct timespec until;

    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += REPLY_SEC;
    l->reply = -1;
    if (!l->alive || send(l->fd, text, strlen(text), MSG_NOSIGNAL) < 0)
        return 0;
    while (l->alive && l->reply == -1)
    {
        if (pthread_cond_timedwait(&changed, &lock, &until) == ETIMEDOUT)
        {
            l->skip++;
            break;
        }
    }
    return l->reply == 1;
}

int LALanioInit(void)
{
    pthread_mutex_lock(&lock);
    initcount++;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Each Init is paired with an End; the last End closes what is still open. */
int LALanioEnd(void)
{
    int ok, h;

    pthread_mutex_lock(&lock);
    ok = initcount > 0;
    if (ok && --initcount == 0)
    {
        for (h = 0; h < MAXHANDLES; h++)
        {
            if (handles[h] != NULL)
                closehandle(h);
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int LALanioConnectDirect(const char *address, int msec)
{
    struct sockaddr_in sa;
    struct pollfd p;
    int fd, err = 0, h, ready;
    socklen_t len = sizeof err;
    Lanio *l;
    pthread_t t;

    memset(&sa, 0, sizeof sa);
    sa.sin_family = AF_INET;
    sa.sin_port = htons(LANIO_PORT);
    pthread_mutex_lock(&lock);
    ready = initcount > 0;
    pthread_mutex_unlock(&lock);
    if (!ready || address == NULL || inet_pton(AF_INET, address, &sa.sin_addr) != 1)
        return -1;
    fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0)
        return -1;
    fcntl(fd, F_SETFL, O_NONBLOCK);
    if (connect(fd, (struct sockaddr *)&sa, sizeof sa) < 0 && errno != EINPROGRESS)
        goto fail;
    p.fd = fd;
    p.events = POLLOUT;
    if (poll(&p, 1, msec) != 1 || getsockopt(fd, SOL_SOCKET, SO_ERROR, &err, &len) < 0 || err != 0)
        goto fail;
    fcntl(fd, F_SETFL, 0);

    pthread_mutex_lock(&lock);
    for (h = 0; h < MAXHANDLES && handles[h] != NULL; h++)
        ;
    if (h == MAXHANDLES)
    {
        pthread_mutex_unlock(&lock);
        goto fail;
    }
    l = calloc(1, sizeof *l);
    l->fd = fd;
    l->refs = 3;
    l->alive = 1;
    handles[h] = l;
    pthread_create(&t, NULL, reader, l);
    pthread_detach(t);
    pthread_create(&t, NULL, dispatcher, l);
    pthread_detach(t);
    pthread_mutex_unlock(&lock);
    return h;

fail:
    close(fd);
    return -1;
}

/* Ends the connection, and with it a transmission still running, without waiting for a
   callback. */
int LALanioClose(int handle)
{
    Lanio *l;

    pthread_mutex_lock(&lock);
    l = get(handle);
    if (l != NULL)
        closehandle(handle);
    pthread_mutex_unlock(&lock);
    return l != NULL;
}

int LALanioSetCyclicTransmit(int handle, int transmitcycle)
{
    char text[32];
    Lanio *l;
    int ok = 0;

    pthread_mutex_lock(&lock);
    l = get(handle);
    if (l != NULL)
    {
        snprintf(text, sizeof text, "SET %d\n", transmitcycle);
        ok = command(l, text);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int LALanioStartCyclicTransmit(int handle, CyclicTransmitCallBack callback, void *user)
{
    Lanio *l;
    int ok = 0;

    pthread_mutex_lock(&lock);
    l = get(handle);
    if (l != NULL && !l->transmitting)
    {
        l->callback = callback;
        l->user = user;
        l->count = 0;
        l->transmitting = 1;
        ok = command(l, "START\n");
        l->transmitting = ok;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Asks the unit to stop without waiting for its answer or for a callback still running. */
int LALanioStopCyclicTransmit(int handle)
{
    Lanio *l;
    int ok = 0;

    pthread_mutex_lock(&lock);
    l = get(handle);
    if (l != NULL && l->transmitting)
    {
        l->transmitting = 0;
        ok = l->alive && send(l->fd, "STOP\n", 5, MSG_NOSIGNAL) == 5;
        l->skip += ok;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

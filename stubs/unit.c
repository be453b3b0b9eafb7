/* Stand-in for the LAN analog-input unit: listens on 127.0.0.1 at LANIO_PORT, serves one
   connection at a time with the lines of lanio.h, and takes the next one when it closes.
   Usage: lanio-unit READINGS, a text file of one reading a line, five integers each; the
   readings are sent in order, and again from the top at the end. It prints "connect" and
   "close" as connections come and go. */
#include <arpa/inet.h>
#include <poll.h>
#include <signal.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>
#include "lanio.h"

#define MAXREADINGS 1024

/* milliseconds for the interval codes 0 to 13: 0.05 sec up to 10 min */
static const int intervals[] = { 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 30000,
                                 60000, 120000, 300000, 600000 };
static int readings[MAXREADINGS][LANIO_CHANNELS];
static int count, next;
static int cycle = 4; /* 1sec before any Set */

static long long now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

static void serve(int fd)
{
    char buf[512], *line, *end;
    size_t len = 0;
    ssize_t n;
    int started = 0, code, *r;
    long long due = 0, wait;
    struct pollfd p = { fd, POLLIN, 0 };

    for (;;)
    {
        wait = started ? due - now() : -1;
        if (started && wait <= 0)
        {
            r = readings[next];
            dprintf(fd, "AI %d %d %d %d %d\n", r[0], r[1], r[2], r[3], r[4]);
            next = (next + 1) % count;
            due += intervals[cycle];
            continue;
        }
        if (poll(&p, 1, (int)wait) == 0)
            continue;
        n = recv(fd, buf + len, sizeof buf - 1 - len, 0);
        if (n <= 0)
            return;
        len += n;
        buf[len] = 0;
        for (line = buf; (end = strchr(line, '\n')) != NULL; line = end + 1)
        {
            *end = 0;
            if (sscanf(line, "SET %d", &code) == 1 && code >= 0 && code <= 13)
                cycle = code;
            else if (strcmp(line, "START") == 0)
            {
                started = 1;
                due = now() + intervals[cycle];
            }
            else if (strcmp(line, "STOP") == 0)
                started = 0;
            else
            {
                dprintf(fd, "NG\n");
                continue;
            }
            dprintf(fd, "OK\n");
        }
        len -= line - buf;
        memmove(buf, line, len);
    }
}

int main(int argc, char **argv)
{
    struct sockaddr_in sa;
    int s, fd, one = 1;
    int *r;
    FILE *f = argc == 2 ? fopen(argv[1], "r") : NULL;

    if (f == NULL)
    {
        fprintf(stderr, "usage: lanio-unit READINGS\n");
        return 1;
    }
    while (count < MAXREADINGS && (r = readings[count],
           fscanf(f, "%d %d %d %d %d", &r[0], &r[1], &r[2], &r[3], &r[4]) == LANIO_CHANNELS))
        count++;
    fclose(f);
    if (count == 0)
    {
        fprintf(stderr, "%s holds no reading\n", argv[1]);
        return 1;
    }

    signal(SIGPIPE, SIG_IGN);
    memset(&sa, 0, sizeof sa);
    sa.sin_family = AF_INET;
    sa.sin_port = htons(LANIO_PORT);
    sa.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    s = socket(AF_INET, SOCK_STREAM, 0);
    setsockopt(s, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (bind(s, (struct sockaddr *)&sa, sizeof sa) < 0 || listen(s, 1) < 0)
    {
        perror("lanio-unit");
        return 1;
    }
    setvbuf(stdout, NULL, _IOLBF, 0);
    printf("listening on 127.0.0.1:%d\n", LANIO_PORT);
    for (;;)
    {
        fd = accept(s, NULL, NULL);
        if (fd < 0)
            continue;
        printf("connect\n");
        serve(fd);
        close(fd);
        printf("close\n");
    }
}

/*
 * Stand-in for winmm.dll's multimedia timers (timeSetEvent, timeKillEvent), which
 * PrecisionDelay (008 and 015) uses for waits shorter than 20 ms. Built by the build with gcc as
 * libwinmm.so and placed next to the programs, where Mono looks for "winmm.dll".
 * Each timer is a thread that sleeps for the delay and then calls the callback, once or, for
 * periodic timers, until it is killed. The callback gets the timer id and a pointer to a copy
 * of the caller's context value, taken when the timer was set.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>
#include <errno.h>

#define TIME_PERIODIC 0x0001
#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALPARAM 11
#define MAX_TIMERS 256

typedef void (*timer_callback)(uint32_t id, uint32_t msg, uint32_t *user, uint32_t reserved1, uint32_t reserved2);

struct timer {
    uint32_t id;
    uint32_t delay_ms;
    int periodic;
    int killed;
    timer_callback callback;
    uint32_t user;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct timer *timers[MAX_TIMERS];
static uint32_t next_id = 1;

static void sleep_ms(uint32_t ms)
{
    struct timespec ts;
    ts.tv_sec = ms / 1000;
    ts.tv_nsec = (long)(ms % 1000) * 1000000L;
    while (nanosleep(&ts, &ts) == -1 && errno == EINTR) {
    }
}

static void release(struct timer *t)
{
    for (int i = 0; i < MAX_TIMERS; i++) {
        if (timers[i] == t) {
            timers[i] = NULL;
        }
    }
    free(t);
}

static void *run(void *arg)
{
    struct timer *t = arg;
    for (;;) {
        sleep_ms(t->delay_ms);
        pthread_mutex_lock(&lock);
        if (t->killed) {
            release(t);
            pthread_mutex_unlock(&lock);
            return NULL;
        }
        /* Called under the lock, so once timeKillEvent returns no call is in flight. */
        t->callback(t->id, 0, &t->user, 0, 0);
        if (!t->periodic) {
            t->killed = 1;
        }
        pthread_mutex_unlock(&lock);
    }
}

uint32_t timeSetEvent(uint32_t delay, uint32_t resolution, timer_callback callback, uint32_t *user, uint32_t event_type)
{
    (void)resolution;
    if (callback == NULL) {
        return 0;
    }

    struct timer *t = calloc(1, sizeof(struct timer));
    if (t == NULL) {
        return 0;
    }
    t->delay_ms = delay;
    t->periodic = (event_type & TIME_PERIODIC) != 0;
    t->callback = callback;
    t->user = user != NULL ? *user : 0;

    pthread_mutex_lock(&lock);
    int slot = -1;
    for (int i = 0; i < MAX_TIMERS; i++) {
        if (timers[i] == NULL) {
            slot = i;
            break;
        }
    }
    if (slot < 0) {
        pthread_mutex_unlock(&lock);
        free(t);
        return 0;
    }
    t->id = next_id++;
    if (next_id == 0) {
        next_id = 1;
    }
    timers[slot] = t;

    pthread_t thread;
    pthread_attr_t attr;
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    if (pthread_create(&thread, &attr, run, t) != 0) {
        timers[slot] = NULL;
        pthread_mutex_unlock(&lock);
        pthread_attr_destroy(&attr);
        free(t);
        return 0;
    }
    pthread_attr_destroy(&attr);
    uint32_t id = t->id;
    pthread_mutex_unlock(&lock);
    return id;
}

uint32_t timeKillEvent(uint32_t id)
{
    uint32_t result = MMSYSERR_INVALPARAM;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_TIMERS; i++) {
        if (timers[i] != NULL && timers[i]->id == id) {
            /* The thread frees the timer when it wakes; the slot is taken off the list now. */
            timers[i]->killed = 1;
            timers[i] = NULL;
            result = MMSYSERR_NOERROR;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

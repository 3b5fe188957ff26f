/*
 * Stand-in for kernel32.dll's SetThreadExecutionState, which 008's PowerManagementWatcher.SleepDelay
 * calls around EEPROM writes (015 EepromSaver) so the machine does not go to sleep meanwhile.
 * Built by the build with gcc as libkernel32.so and placed next to the programs. It keeps the
 * calling thread's execution-state flags as Windows does: a call with ES_CONTINUOUS replaces
 * the thread's lasting flags, and each call returns the flags in force before it.
 */
#include <stdint.h>

#define ES_CONTINUOUS 0x80000000u

static __thread uint32_t thread_state = ES_CONTINUOUS;

uint32_t SetThreadExecutionState(uint32_t flags)
{
    uint32_t previous = thread_state;
    if (flags & ES_CONTINUOUS) {
        thread_state = flags;
    }
    return previous;
}

/* Stand-in for user32.dll's RegisterWindowMessageW on non-Windows machines, so that
 * General.Constants can initialise under Mono. Each distinct message name gets its own
 * number from 0xC000 up; the same name always gets the same number within a process. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAX_NAMES 256
#define MAX_LEN 256

static uint16_t names[MAX_NAMES][MAX_LEN];
static unsigned count;

unsigned RegisterWindowMessage(const uint16_t *name)
{
    size_t n = 0;
    unsigned i;
    if (name == NULL) return 0;
    while (name[n] && n < MAX_LEN - 1) n++;
    for (i = 0; i < count; i++)
        if (memcmp(names[i], name, n * 2) == 0 && names[i][n] == 0) return 0xC000 + i;
    if (count == MAX_NAMES) return 0;
    memcpy(names[count], name, n * 2);
    names[count][n] = 0;
    return 0xC000 + count++;
}

unsigned RegisterWindowMessageW(const uint16_t *name) { return RegisterWindowMessage(name); }

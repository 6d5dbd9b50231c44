/*
 * Shared by the plain stand-ins for the network device's native libraries (see the README).
 */
#ifndef STUB_API_H
#define STUB_API_H

#include <stdbool.h>
#include <stdint.h>

#ifdef _WIN32
#define STUB_API __declspec(dllexport)
#else
#define STUB_API __attribute__((visibility("default")))
#endif

/* A Windows BOOL, four bytes: how .NET passes a bool parameter, or a ref bool, that has no
 * MarshalAs. A bool return marshalled as I1 is a one-byte C bool. */
typedef int32_t WINBOOL;

/* Writes ASCII text into an LPWStr buffer, which holds UTF-16 on every platform. */
static inline void write_utf16(uint16_t *buffer, const char *text)
{
    while (*text != '\0') {
        *buffer++ = (uint16_t)*text++;
    }
    *buffer = 0;
}

#endif

/*
 * Bit flags describing a method, where INSTANCE and Instance share one value.
 */
using System;

[Flags]
internal enum MethodFlags {
    NONE = 0,
    Public = 0x1,
    Instance = 0x2,
    INSTANCE = Instance,
    STATIC = 0x4,
    ABSTRACT = 0x8,
    VIRTUAL = 0x10,
    FINAL = 0x20,
    RuntimeImplemented = 0x40
}

/*
 * Bit flags for a type's kind, combined with bitwise OR.
 */
using System;

[Flags]
internal enum TypeFlags {
    None = 0,
    Class = 0x1,
    ValueType = 0x2,
    Abstract = 0x4,
    Generic = 0x8,
    IsArrayType = 0x10,
    IsByref = 0x20
}

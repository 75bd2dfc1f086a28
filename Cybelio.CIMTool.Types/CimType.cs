/*
 * Lists the CIM property type codes with numbers equal to the management library's codes, because
 * PropertyDataWrapper casts that library's type straight into this enum.
 */
using System;
using System.Management;

namespace Cybelio.CIMTool.Types
{
    public enum CimType : int
    {
        None = 0,
        SInt16 = 2,
        SInt32 = 3,
        Real32 = 4,
        Real64 = 5,
        String = 8,
        Boolean = 11, 
        Object = 13,
        SInt8 = 16,
        UInt8 = 17,
        UInt16 = 18,
        UInt32 = 19,
        SInt64 = 20,
        UInt64 = 21,
        DateTime = 101,
        Reference = 102,
        Char16 = 103
    }
}

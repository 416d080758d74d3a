/*
 * Lays out a 12-byte native stream buffer as a sequential struct whose assign and release
 * operations pass their raw pointers on to Module1.pd and Module1.pe.
 */
using Qbase;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using Qutil;

[StructLayout(LayoutKind.Sequential, Size=12), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
public struct CQbStreamBuffer
{
    [SpecialName]
    unsafe public static void AssignStreamBuffer(CQbStreamBuffer* a, CQbStreamBuffer* b)
    {
        Module1.pd(a, b);
    }

    [SpecialName]
    unsafe public static void ReleaseStreamBuffer(CQbStreamBuffer* a)
    {
        Module1.pe(a);
    }
}

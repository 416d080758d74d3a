/*
 * Opaque 28-byte value type marked as a native C++ class; only its first int is named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
internal struct NativeBlock28
{
	private int _TypeCode;
}

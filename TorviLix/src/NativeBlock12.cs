/*
 * Opaque 12-byte value type marked as a native C++ class; only its first int is named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct NativeBlock12
{
	private int _MemPtr;
}

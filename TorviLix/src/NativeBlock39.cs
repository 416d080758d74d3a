/*
 * Opaque 39-byte value type marked as a native C++ class; only its first eight bytes are named, as
 * a long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 39)]
[MiscellaneousBits(65)]
[UnsafeValueType]
[DebugInfoInPDB]
[NativeCppClass]
internal struct NativeBlock39
{
	private long handler;
}

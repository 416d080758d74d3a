/*
 * Opaque 37-byte value type marked as a native C++ class; only its first eight bytes are named, as
 * a long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 37)]
[NativeCppClass]
[MiscellaneousBits(65)]
[UnsafeValueType]
[DebugInfoInPDB]
internal struct NativeBlock37
{
	private long handler;
}

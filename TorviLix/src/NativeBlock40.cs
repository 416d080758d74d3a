/*
 * Opaque 40-byte value type marked as a native C++ class; only its first eight bytes are named, as
 * a long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 40)]
[UnsafeValueType]
[MiscellaneousBits(65)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeBlock40
{
	private long handler;
}

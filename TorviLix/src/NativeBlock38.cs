/*
 * Opaque 38-byte value type marked as a native C++ class; only its first eight bytes are named, as
 * a long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 38)]
[UnsafeValueType]
[MiscellaneousBits(65)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeBlock38
{
	private long handler;
}

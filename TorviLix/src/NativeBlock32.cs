/*
 * Opaque 32-byte value type marked as a native C++ class; only its first eight bytes are named, as
 * a long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
[UnsafeValueType]
internal struct NativeBlock32
{
	private long handler;
}

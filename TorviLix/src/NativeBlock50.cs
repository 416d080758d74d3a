/*
 * Opaque 50-byte value type marked as a native C++ class; only its first eight bytes are named, as
 * a long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 50)]
[MiscellaneousBits(65)]
[UnsafeValueType]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeBlock50
{
	private long handler;
}

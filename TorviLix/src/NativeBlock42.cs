/*
 * Opaque 42-byte value type marked as a native C++ class; only its first eight bytes are named, as
 * a long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[MiscellaneousBits(65)]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 42)]
[DebugInfoInPDB]
internal struct NativeBlock42
{
	private long handler;
}

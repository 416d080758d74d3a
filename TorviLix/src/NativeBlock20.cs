/*
 * Opaque 20-byte value type marked as a native C++ class; only its first int is named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 20)]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[NativeCppClass]
internal struct NativeBlock20
{
	private int _Data1;
}

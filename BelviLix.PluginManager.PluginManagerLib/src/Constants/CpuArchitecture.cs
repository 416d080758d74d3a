/*
 * String constants naming the two CPU architectures, 64-bit and 32-bit.
 */
namespace BelviLix.PluginManager.PluginManagerLib.Constants
{
    public static class CpuArchitecture
    {
        public const string X64 = "64-bit";
        public const string X86 = "32-bit";
    }
}

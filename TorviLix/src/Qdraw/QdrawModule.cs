/*
 * Wraps the native qdraw_init and qdraw_close calls as static methods, holding no state.
 */
namespace Qdraw
{
    public class QdrawModule
    {        
        public static void init()
        {
            SafeNativeMethods.qdraw_init();
        }

        public static void close()
        {
            SafeNativeMethods.qdraw_close();
        }
    }
}

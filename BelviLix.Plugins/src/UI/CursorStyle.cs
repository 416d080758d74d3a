/*
 * Sets the given cursor when constructed and, on Dispose, restores the cursor that was current
 * just before, so it suits a using block.
 */
using System;
using System.Windows.Forms;

namespace BelviLix.Plugins.UI
{
    public class CursorStyle : IDisposable
    {
        Cursor saved = Cursor.Current;

        public CursorStyle(Cursor newCursor)
        {
            Cursor.Current = newCursor;
        }

        public void Dispose()
        {
            Cursor.Current = saved;
        }
    }
}

/*
 * Shows the wait cursor until disposed by passing it to CursorStyle.
 */
namespace BelviLix.Plugins.UI
{
    public class CursorWait : CursorStyle
    {
        public CursorWait() : base(System.Windows.Forms.Cursors.WaitCursor) { }
    }
}

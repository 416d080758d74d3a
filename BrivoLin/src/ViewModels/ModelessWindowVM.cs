/*
 * Keeps the InUse and Interrupted flags in step with window visibility. Showing a loaded window
 * marks it in use and not interrupted, showing an unloaded window changes neither flag, and hiding
 * clears InUse only.
 */
using BrivoLin.ViewModels.Interfaces;

namespace BrivoLin.ViewModels
{
    public class ModelessWindowVM : WindowVM, IModelessWindowVM
    {

        #region Methodss

        public void OnWindowVisibilityChanged(bool isVisible)
        {
            if (isVisible)
            {
                if (IsWindowLoaded)
                {
                    InUse = true;
                    Interrupted = false;
                }
            }
            else
            {
                InUse = false;
            }
        }
        #endregion Methodss
    }
}

using BrivoLin.Utils;
using BrivoLin.ViewModels.Interfaces;
using System;
using System.ComponentModel;

namespace BrivoLin.Views.Utils
{
    /// <summary>
    /// Subclass of WindowBase in charge of managing modeless stuffs.
    /// </summary>
    public class ModelessWindowBase : WindowBase
    {
        public ModelessWindowBase() : base()
        {
            ModelessDialogResult = false;
            // CancelCommand and OkCommand do nothing at all when their action is unset, unlike
            // CancelClicked and OkClicked, which still close the window.
            CancelCommand = new RelayCommand((param) => {
                if (CancelAction != null)
                {
                    // The flag is set before Close so OnClosed does not run CancelAction a second
                    // time.
                    CancelActionExecuted = true;
                    Close();
                    CancelAction(null);
                }
            });
            OkCommand = new RelayCommand((param) => {
                if (OkAction != null)
                {
                    // The flag is set before Close so OnClosed does not treat this close as an
                    // unhandled cancel.
                    OkActionExecuted = true;
                    Close();
                    OkAction(null);
                } 
            });
        }

        /// <summary>
        /// Function to be executed when user press cancel button. Delegate used instead of ICommand interface in order
        /// to propagate parent object context.
        /// </summary>
        public Action<object> CancelAction { get; set; }

        /// <summary>
        /// Command that closes the window and executes CancelAction, if it is set.
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Function to be executed when user press OK button. Delegate used instead of ICommand interface in order
        /// to propagate parent object context.
        /// </summary>
        public Action<object> OkAction { get; set; }

        /// <summary>
        /// Requests to close the window with supplied modal result.
        /// </summary>
        public void CloseWithResult(bool result)
        {
            // Set before Close because OnClosing skips the ConfirmOnCancel check only when this is
            // true.
            ModelessDialogResult = result;
            Close();
        }

        public bool ModelessDialogResult { get; set; }
        public bool OkActionExecuted { get; set; }
        public bool CancelActionExecuted { get; set; }

        protected override void OkClicked()
        {
            // A view model that refuses ConfirmOnOK keeps the window open and leaves
            // ModelessDialogResult unchanged.
            if (DataContext is IConfirmOnExitVM && 
                !(DataContext as IConfirmOnExitVM).ConfirmOnOK())
            {
                return;
            }
            // Set before Close so OnClosing does not ask ConfirmOnCancel on an accepted dialog,
            // and so WindowManager saves state when the window closes.
            ModelessDialogResult = true;
            if (OkAction != null)
            {
                OkActionExecuted = true;
                Close();
                OkAction(null);
            }
            else
            {
                Close();
            }
        }

        protected override void CancelClicked()
        {
            // Set false so OnClosing asks the view model for ConfirmOnCancel before the window
            // closes.
            ModelessDialogResult = false;
            if (CancelAction != null)
            {
                CancelActionExecuted = true;
                // If ConfirmOnCancel vetoes the close, the window stays open and CancelAction does
                // not run yet.
                Close();
                if (IsVisible)
                {
                    CancelActionExecuted = false;
                    return;
                }
                CancelAction(null);
            }
            else
            {
                Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Replaces the base check that relies on DialogResult, which is not usable for windows
            // opened with Show.
            if(!ModelessDialogResult && DataContext is IConfirmOnExitVM && 
                        !(DataContext as IConfirmOnExitVM).ConfirmOnCancel())
            {
                e.Cancel = true;
            }
            else
            {
                RaiseClosingEvent(e);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // A close from the system button or from code runs CancelAction exactly once, and only
            // when both actions are set and neither has run yet.
            if (!OkActionExecuted && OkAction != null && !CancelActionExecuted && CancelAction != null)
            {
                CancelActionExecuted = true;
                // By this point the window is already closed, so this Close call has no further
                // effect.
                Close();
                CancelAction(null);
            }
            base.OnClosed(e);
        }
    }
}

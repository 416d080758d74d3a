/*
 * Base view model for a window that tracks whether it is in use, loaded or interrupted, and offers
 * snapshot and restore through VMState. OnWindowLoaded marks it in use and loaded and clears
 * Interrupted. OnWindowClosed clears in-use and loaded. The interrupt command sets Interrupted,
 * records an id when one is given and runs InterruptExecutedAction.
 */
using System;
using System.Windows.Input;
using BrivoLin.Utils;
using BrivoLin.ViewModels.Interfaces;
using BrivoLin.ViewModels.Utils;

namespace BrivoLin.ViewModels
{
    public class WindowVM: VMBase, IWindowVM, IRestorableVM, IInterruptableWindowVM
    {
        #region Ctor.
        public WindowVM()
        {
            // Overrides the VMBase default of true, so a window VM counts as in use only after
            // OnWindowLoaded.
            InUse = false;
            Interrupted = false;
            IsWindowLoaded = false;

            InterruptCommand = new RelayCommand(
                (p) =>
                {
                    ExecuteInterruptCommand(p);
                },
                (p) => { return true; });
        }
        #endregion

        #region Public Interface
        /// <summary>
        /// Interrupt property implementation
        /// </summary>
        public ICommand InterruptCommand { get; set; }
        /// <summary>
        /// Unlike InUse, these are plain auto-properties and raise no PropertyChanged when they
        /// change.
        /// </summary>
        public int InterruptId { get; set; }
        public bool Interrupted { get; set; }
        public bool IsWindowLoaded { get; set; }
        public Action<object> InterruptExecutedAction { get; set; }

        /// <summary>
        /// Called on window close. Restores to default state.
        /// </summary>
        /// <param name="result">Shows whether user has closed the window with Ok button.</param>
        public virtual void OnWindowClosed(bool result)
        {
            //The VM is possibly created, but not in use anymore.
            InUse = false;
            IsWindowLoaded = false;
        }
        #endregion

        #region IRestorableVM Interface
        public virtual void OnWindowLoaded()
        {
            //Called when it's (re)loaded
            InUse = true;
            Interrupted = false;
            IsWindowLoaded = true;
        }

        public virtual void ApplyRestorableState(VMState state)
        {
             state.ApplyTo(this);
        }

        public VMState GetRestorableState()
        {
            return new VMState(this);
        }

        public void ExecuteInterruptCommand(object param)
        {
            Interrupted = true;
            int id = 0;
            // A parameter whose text parses as an int, such as "7", sets InterruptId to 7. Null or
            // non-numeric text leaves the previous id in place.
            if (param != null && int.TryParse(param.ToString(), out id))
            {
                InterruptId = id;
            }

            // Runs after Interrupted and the id are set, and receives null as its argument.
            InterruptExecutedAction?.Invoke(null);
        }
        #endregion
    }
}

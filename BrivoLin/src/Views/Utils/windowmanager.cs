using BrivoLin.ViewModels;
using BrivoLin.ViewModels.Interfaces;
using BrivoLin.ViewModels.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace BrivoLin.Views.Utils
{
    /// <summary>
    /// This class provides modal mechanism for Window implementations. It also supports parenting assignment, state
    /// saving data and cache management.
    /// </summary>
    public class WindowManager
    {
        // The owner handle of the windows shown by this manager: in this codebase it's main window.
        public IntPtr OwnerHandle { get; set; }

        /// <summary>
        /// The internal state cache.
        /// </summary>
        private readonly Dictionary<string, VMState> vmStates = new Dictionary<string, VMState>();

        private static WindowManager instance;
        public static WindowManager Instance
        {
            get
            {
                // Lazy and without locking, so it is meant to be used from the UI thread only. The
                // public constructor still allows other instances with their own caches.
                if (instance == null)
                {
                    instance = new WindowManager();
                }
                return instance;
            }
        }

        public WindowManager()
        { }

        /// <summary>
        /// Opens a modal window. Ensures parenting and state saving as prescribed by the view model.
        /// </summary>
        public bool ShowWindow(Window wnd, IRestorableVM vm, string vmId)
        {
            return ShowWindow( wnd, vm, vmId, true );
        }

        /// <summary>
        /// Opens a modal window. Ensures parenting and state saving as prescribed by the view model.
        /// </summary>
        public bool ShowWindow(Window wnd, IRestorableVM vm, string vmId, bool restoreState)
        {
            var owner = OwnerHandle;
            // Setting Owner parents the WPF window under the native owner handle; a zero handle
            // leaves it without an owner.
            var helper = new WindowInteropHelper(wnd)
            {
                Owner = owner
            };

            wnd.DataContext = vm;

            if (restoreState)
            {
                // The first show of an id stores the initial state, so Cancel later has a baseline
                // to return to.
                if (!RestoreState(vm, vmId))
                {
                    SaveState(vm, vmId);
                }
            }
            else if (!HasStateForVm(vmId))
            {
                SaveState(vm, vmId);
            }
            // ShowDialog blocks until the window closes; only a true result saves the edited
            // state.
            var result = wnd.ShowDialog();
            if (!result.HasValue)
            {
                return false;
            }
            if (result.Value)
            {
                SaveState(vm,vmId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows modal window with the specified configuration. See WindowConfiguration class
        /// help topic for more detailed information.
        /// </summary>
        public bool ShowWindow(Window wnd, WindowConfiguration conf)
        {
            if (conf.PreservePosition)
            {
                HookPositionManagement(wnd, conf);
            }
            return ShowWindow(wnd, conf.RestorableVm, conf.ViewId, conf.RestoreState);
        }

        /// <summary>
        /// Opens a modeless window. Ensures reparenting as prescribed by the view model.
        /// </summary>
        public void ShowModelessWindow(Window wnd, VMBase vm)
        {
            var owner = OwnerHandle;
            var helper = new WindowInteropHelper(wnd)
            {
                Owner = owner
            };

            wnd.DataContext = vm;
            wnd.Show();
        }
        public void ShowModelessWindow(Window wnd, IRestorableVM vm, string vmId, bool restoreState)
        {
            var owner = OwnerHandle;
            var helper = new WindowInteropHelper(wnd)
            {
                Owner = owner
            };

            wnd.DataContext = vm;

            // The manager tracks the last modeless VM and id shown; each window's Closed handler
            // sets its own VM and id again before saving.
            modelessVm = vm;
            modelessVmId = vmId;

            if (restoreState)
            {
                if (!RestoreState(vm, vmId))
                {
                    SaveState(vm, vmId);
                }
            }
            else if (!HasStateForVm(vmId))
            {
                SaveState(vm, vmId);
            }
            // The Closed handler is added after Show and on every call; showing the same window
            // again adds a duplicate handler.
            wnd.Show();

            wnd.Closed += (sender, e) =>
            {
                modelessVm = vm;
                modelessVmId = vmId;
                ModelessWindowClosed(sender, e);
            };
        }
        public void ShowModelessWindow(Window wnd, WindowConfiguration conf)
        {
            if(conf.PreservePosition)
            {
                HookPositionManagement(wnd, conf);
            }
            ShowModelessWindow(wnd, conf.RestorableVm, conf.ViewId, conf.RestoreState);
        }

        /// <summary>
        /// Determines if cache for the specified identifier exists.
        /// </summary>
        public bool HasStateForVm(string vmId)
        {
            if (string.IsNullOrEmpty(vmId))
            {
                return false;
            }
            // Null and empty ids are never cached, so restore and save are disabled for them.
            return vmStates.ContainsKey(vmId);
        }

        /// <summary>
        /// Restores the view model state from the cache, if it exists.
        /// </summary>
        /// <returns>Returns a bool indicating whether the state has been restored.</returns>
        protected bool RestoreState(IRestorableVM vm, string vmId)
        {
            if (string.IsNullOrEmpty(vmId))
            {
                return false;
            }
            if (vmStates.TryGetValue(vmId, out VMState state))
            {
                // The cached object is passed on directly; whether the VM copies it depends on
                // ApplyRestorableState.
                vm.ApplyRestorableState(state);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the view model state to the cache.
        /// </summary>
        public void SaveState(IRestorableVM vm, string vmId)
        {
            if (string.IsNullOrEmpty(vmId))
            {
                return;
            }
            var state = vm.GetRestorableState();
            // A null state leaves any earlier cached entry in place.
            if (state == null)
            {
                return;
            }
            if (vmStates.ContainsKey(vmId))
            {
                vmStates[vmId] = state;
            }
            else
            {
                vmStates.Add(vmId, state);
            }
        }

        /// <summary>
        /// This is workaround for one really obnoxious thing in WPF: when you click the close button on a modeless window,
        /// the result is automatically false. This prevents us from saving our state after intensive modifications.
        /// </summary>
        private string modelessVmId;
        private IRestorableVM modelessVm;
        private void ModelessWindowClosed(object sender, EventArgs e)
        {
            // When closing window using system close button dialog results are false.
            // Sometimes we need to force saving to viewmodel property.
            // This workaround allows us ModelessDialogResult to be true but side effect, for some reason window doesn't set
            // property by itself - workaround : keep window inherited class api with cancel and ok buttons execution
            if (sender is ModelessWindowBase wnd 
                    && wnd.ModelessDialogResult && !string.IsNullOrEmpty(modelessVmId))
            {
                SaveState(modelessVm, modelessVmId);
            }
        }

        /// <summary>
        /// Position cache
        /// </summary>
        private static readonly Dictionary<string, string> PositionCache = new Dictionary<string, string>();
        private void HookPositionManagement( Window wnd, WindowConfiguration conf )
        {
            // SourceInitialized is the first point at which a native handle exists, so placement
            // is applied before the window first appears.
            wnd.SourceInitialized += (sender, args) =>
            {
                // When using modal dialog last position stored in cache and restored while window loading
                if(PositionCache.ContainsKey(conf.ViewId))
                {
                    string placementStr = PositionCache[conf.ViewId];
                    if (!string.IsNullOrEmpty(placementStr))
                    {
                        WindowPosition.SetPosition(wnd, placementStr);
                    }
                }              
            };
            // Saved on every Closing, including closes that a later handler cancels. A null ViewId
            // would make the dictionary lookup throw.
            wnd.Closing += (sender, args) =>
            {
                // Whene closing window current position saved to cache hash table
                string placementStr = WindowPosition.GetPosition(wnd);
                if (!string.IsNullOrEmpty(placementStr))
                {
                    PositionCache[conf.ViewId] = placementStr;
                }
            };
        }

    } //WindowManager
}

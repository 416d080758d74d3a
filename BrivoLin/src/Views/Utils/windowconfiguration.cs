using BrivoLin.ViewModels.Interfaces;

namespace BrivoLin.Views.Utils
{
    /// <summary>
    /// Settings to be used by WindowManager in order to properly handle all restore options.
    /// Disabled by default, when RestorableVm and ViewId are set to null or empty string.
    /// </summary>
    public class WindowConfiguration
    {
        /// <summary>
        /// VM being restored. If both this property and the ViewId property are not set, restore functionality disabled automatically.
        /// </summary>
        public IRestorableVM RestorableVm { get; set; }
        /// <summary>
        /// Id of the VM being restored. If both this property and the RestorableVm property are not set, restore functionality disabled automatically.
        /// </summary>
        public string ViewId { get; set; }
        /// <summary>
        /// Restores state of the dialog's UI (if visual state) and saves.
        /// </summary>
        public bool RestoreState { get; set; }
        /// <summary>
        /// Sets window's position to the saved position (default : Disabled). Enabled by the PositionRestoreEnabled flag.
        /// </summary>
        public bool PreservePosition { get; set; }

        private WindowConfiguration()
        {
            // RestoreState defaults to true even when no VM or ViewId is given; with an empty
            // ViewId the save and restore calls do nothing.
            RestoreState = true;
            PreservePosition = false;
            // Empty rather than null, so callers can test it with IsNullOrEmpty.
            ViewId = string.Empty;
        }

        /// <summary>
        /// Creates default 'no restore' configuration.
        /// </summary>
        /// <returns>WindowConfiguration instance with window restore disabled.</returns>
        public static WindowConfiguration Create()
        {
            return Create(null, string.Empty);
        }
        /// <summary>
        /// Create new configuration.
        /// </summary>
        /// <param name="restorable">An instance of ViewModel being restored by the window, or null to disable restore feature.</param>
        /// <param name="vmId">ViewModel Id or empty string if restore procedure needs to be disabled.</param>
        /// <returns>Instance of WindowConfiguration.</returns>
        public static WindowConfiguration Create(IRestorableVM restorable, string vmId, WindowConfigurationFLags flags = WindowConfigurationFLags.NoConf)
        {
            var conf = new WindowConfiguration
            {
                RestorableVm = restorable,
                ViewId = vmId
            };

            // If nothing specified higher in flags the default setting is to restore UI dialog control states.
            if ( conf.RestorableVm != null && !string.IsNullOrEmpty( conf.ViewId ) )
            {
                // This only repeats the constructor default, so flags are currently the only
                // setting applied after it.
                conf.RestoreState = true;
            }

            conf.ApplyFlags(flags);

            return conf;
        }

        private void ApplyFlags( WindowConfigurationFLags flags )
        {
            // Assigns rather than ORs, so PreservePosition is true only when
            // PositionRestoreEnabled is passed.
            PreservePosition = flags.HasFlag( WindowConfigurationFLags.PositionRestoreEnabled );
        }
    }
}

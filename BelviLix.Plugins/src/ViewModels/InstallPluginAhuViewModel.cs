/*
 * Wraps one unit or component as a row of the install list. It builds the row's system-selection
 * view model, optionally narrows which unit is selected, and decides whether the row's install
 * controls are visible.
 */
using BelviLix.Plugins.Models.AHU;
using BrivoLin.ViewModels;
using System.Collections.Generic;
using System.Windows;

namespace BelviLix.Plugins.ViewModels
{
    public class InstallPluginAhuViewModel : VMBase
    {
        bool canInstall = true;

        public InstallPluginAhuViewModel(PluginPlatform pluginPlatform, PluginAhu ahu, List<BelviLixProjectSystem> belviLixProjectSystem, bool canInstall, InstallViewMode mode, string lastAhuID = "")
        {
            Ahu = ahu;

            // A component in insert mode always gets enabled selections; every other case passes
            // the caller's canInstall through.
            if (ahu.IsComponent && mode == InstallViewMode.InsertCommand)
            {
                BelviLixSelectionsVM = new BelviLixSelectionsViewModel(pluginPlatform, belviLixProjectSystem, Ahu, true);
            }
            else
            {
                BelviLixSelectionsVM = new BelviLixSelectionsViewModel(pluginPlatform, belviLixProjectSystem, Ahu, canInstall);
            }

            // With a last ID given, only the matching item stays selected: for ID "A", a unit with
            // ID "B" is deselected and unit "A" is selected.
            if (!string.IsNullOrEmpty(lastAhuID))
            {
                ahu.Selected = false;
                if (Ahu.ID == lastAhuID)
                {
                    ahu.Selected = true;
                }
            }

            // Components never show install controls, whatever the caller passed.
            if (ahu.IsComponent)
            {
                this.canInstall = false;
                return;
            }
            this.canInstall = canInstall;
        }

        public PluginAhu Ahu { get; set; }
        public Visibility CanInstall
        {
            get
            {
                if (canInstall)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Set to true by InstallViewModel for the row that is initially selected.
        /// </summary>
        public bool Expanded { get; set; }
        public BelviLixSelectionsViewModel BelviLixSelectionsVM { get; set; }
    }
}

/*
 * Builds the install dialog's state from a project. It creates one row per unit (plus its child
 * components in update and insert modes), sets button labels and visibility by mode, and picks the
 * initially selected row. That row's item feeds a single AhuDataViewModel, and later changes go
 * through CurrentAhuOrComponent, which hands the item to that data view model.
 * ValidateConnectionSystems checks the selected units' systems unless validation was turned off in
 * the constructor.
 */
using BelviLix.Plugins;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BrivoLin.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace BelviLix.Plugins.ViewModels
{
    public class InstallViewModel : VMBase
    {
        private List<BelviLixProjectSystem> belviLixProjectSystems;

        private PluginAhu currentAhuOrComponent;

        private bool validateSystemSelections;

        public InstallViewModel(PluginPlatform pluginPlatform, CustomerData customerData, List<BelviLixProjectSystem> belviLixProjectSystem, AhuProject project, InstallViewMode mode, bool validateSystems = true, bool showImportButton = false)
        {
            validateSystemSelections = validateSystems;

            AhusAndComponentsVM = new List<InstallPluginAhuViewModel>();

            // View mode only closes, and update mode confirms with "OK"; insert mode keeps
            // "Cancel" and "Insert".
            CancelButtonContent = mode == InstallViewMode.ViewDataCommand ? "Close" : "Cancel";
            InsertButtonContent = mode == InstallViewMode.UpdateCommand ? "OK" : "Insert";

            InsertButtonVisibility = mode == InstallViewMode.ViewDataCommand ? Visibility.Hidden : Visibility.Visible;
            ImportButtonVisibility = mode == InstallViewMode.ViewDataCommand ? Visibility.Hidden : showImportButton ? Visibility.Visible : Visibility.Hidden;

            if (customerData.Logo != null)
            {
                CustomerLogo = customerData.Logo;
            }

            CustomerData = customerData;

            belviLixProjectSystems = belviLixProjectSystem;
            if (project != null && project.Ahus != null)
            {
                foreach (PluginAhu ahu in project.Ahus)
                {
                    switch (mode)
                    {
                        case InstallViewMode.ViewDataCommand:
                            // In view mode no row is installable and child components are not
                            // listed.
                            AhusAndComponentsVM.Add(new InstallPluginAhuViewModel(pluginPlatform, ahu, belviLixProjectSystem, false, mode));
                            break;
                        case InstallViewMode.UpdateCommand:
                            // In update mode a unit or child shows install controls only when its
                            // update action is manual.
                            bool canInstall = false;
                            if (ahu.UpdateAction == UpdateActions.UpdateActionManual)
                            {
                                canInstall = true;
                            }
                            AhusAndComponentsVM.Add(new InstallPluginAhuViewModel(pluginPlatform, ahu, belviLixProjectSystem, canInstall, mode));
                            foreach (PluginAhu child in ahu.Childs)
                            {
                                AhusAndComponentsVM.Add(new InstallPluginAhuViewModel(pluginPlatform, child, belviLixProjectSystem, child.UpdateAction == UpdateActions.UpdateActionManual, mode));
                            }

                            ImportButtonVisibility = showImportButton ? Visibility.Visible : Visibility.Hidden;
                            break;
                        case InstallViewMode.InsertCommand:
                            // Default values
                            AhusAndComponentsVM.Add(new InstallPluginAhuViewModel(pluginPlatform, ahu, belviLixProjectSystem, true, mode, project.SelectedAhuID));
                            // Child heights are set from the first connection's system type; a
                            // child with no connections gets 0, as for an unknown system type.
                            ahu.Childs.ForEach(child => child.InstallationHeight_mm = ahu.GetDefaultInstallationHeight(child.Connections.FirstOrDefault()?.SystemType));
                            // Child rows never show install controls; the row constructor would
                            // force this for components anyway.
                            ahu.Childs.ForEach(child =>
                            {
                                AhusAndComponentsVM.Add(new InstallPluginAhuViewModel(pluginPlatform, child, belviLixProjectSystem, false, mode));
                            });
                            break;
                    }
                }
            }
            else
            {
                // With no project or no units, a single blank unit is listed, so index 0 used
                // below always exists.
                AhusAndComponentsVM.Add(new InstallPluginAhuViewModel(pluginPlatform, new PluginAhu(), belviLixProjectSystem, true, mode));
            }

            int selectedAhuIndex = 0;
            // Set the selected Ahu if not first
            if (project != null && !string.IsNullOrEmpty(project.SelectedAhuID))
            {
                // An ID that matches no row gives -1 and falls back to the first row; for example,
                // a selected ID "X" missing from the list still expands row 0.
                selectedAhuIndex = AhusAndComponentsVM.FindIndex(c => c.Ahu.ID == project.SelectedAhuID);
                if (selectedAhuIndex < 0)
                {
                    selectedAhuIndex = 0;
                }
            }

            AhusAndComponentsVM[selectedAhuIndex].Expanded = true;
            currentAhuOrComponent = AhusAndComponentsVM[selectedAhuIndex].Ahu;
            // The field is set first because the property setter below dereferences
            // AhuDataViewModel. The setter then passes the same item, which the data view model
            // ignores as unchanged, so the PDFs are written only once.
            AhuDataViewModel = new AhuDataViewModel(currentAhuOrComponent);
            CurrentAhuOrComponent = AhusAndComponentsVM[selectedAhuIndex].Ahu;
        }

        public List<InstallPluginAhuViewModel> AhusAndComponentsVM { get; set; }

        public PluginAhu CurrentAhuOrComponent
        {
            get
            {
                return currentAhuOrComponent;
            }
            set
            {
                currentAhuOrComponent = value;
                // Handing over a different item deletes the old item's PDF files and writes the
                // new item's files.
                AhuDataViewModel.Ahu = currentAhuOrComponent;
            }
        }

        public System.Drawing.Image CustomerLogo { get; set; }

        public AhuDataViewModel AhuDataViewModel { get; set; }

        public string DialogsTitle
        {
            get
            {
                Version installVersion = InstallationInfo.GetInstance().GetApplicationVersion();
                string version = string.Format("{0}.{1}.{2}", installVersion.Major, installVersion.Minor, installVersion.Build);
                return CustomerData.ApplicationName + @" - " +  version;
            }
        }

        public string CancelButtonContent { get; set; }
        public string InsertButtonContent { get; set; }
        public Visibility InsertButtonVisibility { get; set; }
        public Visibility ImportButtonVisibility { get; set; }

        public CustomerData CustomerData { get; private set; }

        /// <summary>
        /// Returns true at once when validation is off. Otherwise it returns false at the first
        /// selected non-component row whose unit has an empty SystemID or fails its own connection
        /// check; unselected rows and components are skipped.
        /// </summary>
        public bool ValidateConnectionSystems()
        {
            if (!validateSystemSelections)
            {
                return true;
            }
            foreach (InstallPluginAhuViewModel ipAhu in AhusAndComponentsVM)
            {
                if (ipAhu.Ahu.Selected)
                {
                    if (!ipAhu.Ahu.IsComponent)
                    {
                        if (string.IsNullOrEmpty(ipAhu.Ahu.SystemID) || !ipAhu.Ahu.ValidateConnectionSystems())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}

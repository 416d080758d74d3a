/*
 * Builds the system-selection rows shown for an air handling unit or component. On AutoCAD it adds
 * an overall unit row first, then one row per duct connection of a known type, then heating and
 * cooling pipe rows. Each row is offered the project systems it may link to, filtered by system
 * type from the list passed in. The view model also exposes the installation height as editable
 * text. Both the constructor and the row builders dereference the unit, so it must not be null.
 */
using BelviLix.Plugins.Models.AHU;
using static BelviLix.Plugins.Models.CustomerData;
using static MagiDefines;
using BrivoLin.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using static BelviLix.Plugins.Utils;

namespace BelviLix.Plugins.ViewModels
{
    public class BelviLixSelectionsViewModel : VMBase
    {
        List<BelviLixProjectSystem> belviLixProjectSystems;
        PluginAhu currentAhuOrComponent;
        bool isEnabled;

        public BelviLixSelectionsViewModel(PluginPlatform pluginPlatform, List<BelviLixProjectSystem> belviLixProjectSystem, PluginAhu currentAhu, bool isEnabled)
        {
            this.belviLixProjectSystems = belviLixProjectSystem;
            this.currentAhuOrComponent = currentAhu;
            this.isEnabled = isEnabled;
            // The fields must be set first, because the row builders read isEnabled, the unit and
            // the project systems.
            this.GetAhuSystems(pluginPlatform, currentAhu);
            // Writes the height back through the setter, which parses the text and assigns it to
            // the unit.
            this.InstallationHeight_mm = currentAhuOrComponent.InstallationHeight_mm.ToString();
        }

        public PluginAhu Ahu
        {
            get
            {
                return this.currentAhuOrComponent;
            }
            set
            {
                this.currentAhuOrComponent = value;
                this.NotifyPropertyChanged("Ahu");
            }
        }

        public Visibility AdvancedVisibility
        {
            get
            {
                // Components hide the advanced section; whole units show it.
                if (this.Ahu.IsComponent)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
        }

        public ObservableCollection<SystemSelectionViewModel> AhuSystems { get; set; }

        public string InstallationHeight_mm
        {
            get
            {
                if (this.currentAhuOrComponent != null)
                {
                    return this.currentAhuOrComponent.InstallationHeight_mm.ToString();
                }
                return string.Empty;
            }
            set
            {
                // Text that does not parse is ignored, so "12a" leaves the height unchanged, while
                // "2500" sets it to 2500. No change notification is raised either way.
                double result = 0;
                if (double.TryParse(value, out result))
                {
                    if (this.currentAhuOrComponent != null)
                    {
                        currentAhuOrComponent.InstallationHeight_mm = result;
                    }
                }
            }
        }

        /// <summary>
        /// Here NONE acts as a wildcard that returns every project system except heating ones; any
        /// other type returns only the exact matches. A null list gives null. FindAll builds a new
        /// list, so callers may add to the result without touching the field.
        /// </summary>
        private List<BelviLixProjectSystem> GetBelviLixSystems(EWA_SystemType systemEWATypeID)
        {
            if (this.belviLixProjectSystems == null)
            {
                return null;
            }
            if (systemEWATypeID == EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE)
            {
                return this.belviLixProjectSystems.FindAll(sys => sys.SystemTypeID != EWA_SystemType.EWA_SYSTEMTYPE_HEAT);
            }
            return this.belviLixProjectSystems.FindAll(sys => sys.SystemTypeID == systemEWATypeID);
        }

        private void GetAhuSystems(PluginPlatform pluginPlatform, PluginAhu currentAhu)
        {
            // A fresh collection is created on every call, and duct rows are added before pipe
            // rows, which fixes their display order.
            AhuSystems = new ObservableCollection<SystemSelectionViewModel>();
            AddAhuDuctSystems(pluginPlatform, currentAhu);
            AddAhuPipeSystems(pluginPlatform);
        }

        private void AddAhuDuctSystems(PluginPlatform pluginPlatform, PluginAhu currentAhu)
        {
            if (pluginPlatform == PluginPlatform.AutoCAD)
            {
                // The overall unit row is offered all non-heating systems and has no connections.
                // It is enabled only for a whole unit, not a component, and only when isEnabled is
                // set.
                AhuSystems.Add(new SystemSelectionViewModel(pluginPlatform, "Ahu system", string.Empty, GetBelviLixSystems(EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE), null, currentAhuOrComponent, !currentAhu.IsComponent && isEnabled, false, true));
            }
            // Rows follow the order returned by SortDuctConnections, and null entries are skipped.
            // The type is matched case-insensitively, and any other type gets no row.
            foreach (AhuConnection ahuConnection in currentAhuOrComponent.SortDuctConnections().Where(c => c != null))
            {
                switch (ahuConnection.SystemType.ToLower())
                {
                    case "outdoor":
                        // Each connection gets its own single-item list, so each duct connection
                        // becomes a separate row.
                        AddDuctSystem(pluginPlatform, ahuConnection.SystemDescription, CustomerSpecificData.ArrowRightOutdoor, EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR, new List<AhuConnection>() { ahuConnection });
                        break;
                    case "supply":
                        AddDuctSystem(pluginPlatform, ahuConnection.SystemDescription, CustomerSpecificData.ArrowRightSupply, EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY, new List<AhuConnection> { ahuConnection });
                        break;
                    case "extract":
                        AddDuctSystem(pluginPlatform, ahuConnection.SystemDescription, CustomerSpecificData.ArrowRightExtract, EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT, new List<AhuConnection> { ahuConnection });
                        break;
                    case "exhaust":
                        AddDuctSystem(pluginPlatform, ahuConnection.SystemDescription, CustomerSpecificData.ArrowRightExhaust, EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST, new List<AhuConnection> { ahuConnection });
                        break;
                }
            }
        }

        private void AddDuctSystem(PluginPlatform pluginPlatform, string systemDescription, string arrowName, EWA_SystemType systemEWATypeID, List<AhuConnection> ahuConnections)
        {
            // A default label is used only when the connection has no description; given
            // descriptions are kept as they are.
            if (string.IsNullOrWhiteSpace(systemDescription))
            {
                switch (systemEWATypeID)
                {
                    case EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR:
                        systemDescription = "Outdoor system";
                        break;
                    case EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY:
                        systemDescription = "Supply system";
                        break;
                    case EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT:
                        systemDescription = "Extract system";
                        break;
                    case EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST:
                        systemDescription = "Exhaust system";
                        break;
                }

                // With two supply connections, one whose SystemTypeID is "SU1" keeps "Supply
                // system", while one with "SU2" becomes "Supply system (extra)". Substring(2)
                // takes everything from index 2, so "SU10" gives "10" and is also marked extra.
                if (currentAhuOrComponent.Connections.FindAll(conn => conn.GetSystemTypeEWA() == systemEWATypeID).Count() > 1 && ahuConnections[0].SystemTypeID.Substring(2) != "1")
                {
                    systemDescription = string.Format("{0} {1}", systemDescription, "(extra)");
                }
            }

            // The list returned for the type is new or null, and it is the list the row will
            // offer.
            List<BelviLixProjectSystem> linkablesystems = GetBelviLixSystems(systemEWATypeID);

            // This applies only when the connection is already linked, meaning its SystemID is
            // neither blank nor "-1".
            if (ahuConnections != null && ahuConnections.Count > 0 && !string.IsNullOrWhiteSpace(ahuConnections[0].SystemID) && ahuConnections[0].SystemID != "-1")
            {
                // Throws if the project system list was null, because GetBelviLixSystems returned
                // null.
                if (!linkablesystems.Exists(c => c.ID == ahuConnections[0].SystemID))
                {
                    // If the linked system has another type, it is added from the broad list so
                    // the current link still appears as a choice. Heating systems are excluded
                    // from that list, so they are never added here.
                    BelviLixProjectSystem currentSystem = GetBelviLixSystems(EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE).Where(c => c.ID == ahuConnections[0].SystemID).FirstOrDefault();
                    if (currentSystem != null)
                    {
                        linkablesystems.Add(currentSystem);
                    }
                }
            }
            // The arrow name gets the "Resources/" prefix. The row is enabled only when it has
            // connections and isEnabled is set.
            AhuSystems.Add(new SystemSelectionViewModel(pluginPlatform, systemDescription, "Resources/" + arrowName, linkablesystems, ahuConnections, currentAhuOrComponent, ahuConnections != null && ahuConnections.Count > 0 && isEnabled, false, false));
        }

        /// <summary>
        /// Revit gets separate supply and return rows. Other platforms get only a supply row,
        /// labelled "Heating system" or "Cooling system".
        /// </summary>
        private void AddAhuPipeSystems(PluginPlatform pluginPlatform)
        {
            List<AhuConnection> pipeHeatingSupplyConnections = currentAhuOrComponent.GetPipeHeatingSupplyConnections();
            List<AhuConnection> pipeHeatingReturnConnections = currentAhuOrComponent.GetPipeHeatingReturnConnections();
            List<AhuConnection> pipeCoolingSupplyConnections = currentAhuOrComponent.GetPipeCoolingSupplyConnections();
            List<AhuConnection> pipeCoolingReturnConnections = currentAhuOrComponent.GetPipeCoolingReturnConnections();

            if (pipeHeatingSupplyConnections != null && pipeHeatingSupplyConnections.Count > 0)
            {
                // Heating and cooling supply rows both filter on EWA_SYSTEMTYPE_HEAT and differ
                // only by the pipe flag. Return rows use EWA_SYSTEMTYPE_HEAT_RETURN. Cooling rows
                // pass true as the eighth argument.
                AhuSystems.Add(new SystemSelectionViewModel(pluginPlatform, pluginPlatform == PluginPlatform.Revit ? "Heating supply system" : "Heating system", "Resources/arrows_pink_cyan.png", GetBelviLixSystems(EWA_SystemType.EWA_SYSTEMTYPE_HEAT, PipeSystemType.HEATING), pipeHeatingSupplyConnections, currentAhuOrComponent, pipeHeatingSupplyConnections != null && pipeHeatingSupplyConnections.Count > 0 && isEnabled, false, false));
            }
            if (pluginPlatform == PluginPlatform.Revit && pipeHeatingReturnConnections != null && pipeHeatingReturnConnections.Count > 0)
            {
                AhuSystems.Add(new SystemSelectionViewModel(pluginPlatform, "Heating return system", "Resources/arrows_pink_cyan.png", GetBelviLixSystems(EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN, PipeSystemType.HEATING), pipeHeatingReturnConnections, currentAhuOrComponent, pipeHeatingReturnConnections != null && pipeHeatingReturnConnections.Count > 0 && isEnabled, false, false));
            }

            if (pipeCoolingSupplyConnections != null && pipeCoolingSupplyConnections.Count > 0)
            {
                AhuSystems.Add(new SystemSelectionViewModel(pluginPlatform, pluginPlatform == PluginPlatform.Revit ? "Cooling supply system" : "Cooling system", "Resources/arrows_pink_cyan.png", GetBelviLixSystems(EWA_SystemType.EWA_SYSTEMTYPE_HEAT, PipeSystemType.COOLING), pipeCoolingSupplyConnections, currentAhuOrComponent, pipeCoolingSupplyConnections != null && pipeCoolingSupplyConnections.Count > 0 && isEnabled, true, false));
            }
            if (pluginPlatform == PluginPlatform.Revit && pipeCoolingReturnConnections != null && pipeCoolingReturnConnections.Count > 0)
            {
                AhuSystems.Add(new SystemSelectionViewModel(pluginPlatform, "Cooling return system", "Resources/arrows_pink_cyan.png", GetBelviLixSystems(EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN, PipeSystemType.COOLING), pipeCoolingReturnConnections, currentAhuOrComponent, pipeCoolingReturnConnections != null && pipeCoolingReturnConnections.Count > 0 && isEnabled, true, false));
            }
        }

        /// <summary>
        /// NONE returns the field list itself, not a copy. Otherwise the pipe type is tested as a
        /// bit flag, so a system flagged for both heating and cooling appears in heating and
        /// cooling rows alike.
        /// </summary>
        private List<BelviLixProjectSystem> GetBelviLixSystems(EWA_SystemType systemEWATypeID, PipeSystemType pipeSystemType)
        {
            if (this.belviLixProjectSystems == null)
            {
                return null;
            }
            if (systemEWATypeID == EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE)
            {
                return this.belviLixProjectSystems;
            }
            return this.belviLixProjectSystems.FindAll(sys => sys.SystemTypeID == systemEWATypeID && (sys.PipeSystemType & pipeSystemType) > 0);
        }
    }
}

/*
 * Binds one system choice, either for a unit itself or for a group of its connections, to a list
 * of project systems. The chosen system is not stored: the getter looks it up from the first
 * connection's SystemID, or from the unit's SystemID when there are no connections. The setter
 * writes the chosen ID into every connection and, for ducts or AutoCAD pipes, passes it on to the
 * unit's components. The constructor fixes the enabled state, picks a default system, and then
 * EnableConnections derives the connection and plug-feature flags.
 */
using BelviLix.Plugins.Models.AHU;
using BrivoLin.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.Plugins.ViewModels
{
    public class SystemSelectionViewModel : VMBase
    {
        #region Variables

        List<BelviLixProjectSystem> systems;

        List<AhuConnection> connections;

        PluginAhu ahu;

        bool isCooling;

        PluginPlatform pluginPlatform;
        #endregion

        #region Constructors

        public SystemSelectionViewModel(PluginPlatform pluginPlatform, string systemName, string arrowImage, List<BelviLixProjectSystem> systems,   List<AhuConnection> ahuConnections, PluginAhu ahu, bool isEnabled, bool isCooling, bool isAhusSystem = false)
        {
            this.pluginPlatform = pluginPlatform;
            SystemName = systemName;
            ArrowImage = arrowImage;
            this.systems = systems;

            connections = ahuConnections;
            this.ahu = ahu;
            // Check if ahus or component connections are cooling connections
            this.isCooling = isCooling;
            IsEnabled = isEnabled;
            IsAhusSystem = isAhusSystem;
            // A missing or empty system list always disables the choice, even when the caller
            // asked for it enabled.
            if (this.systems == null || (this.systems != null && this.systems.Count == 0))
            {
                IsEnabled = false;
            }

            // Assigning through the setter writes the only system into the connections or the
            // unit, not just into the view.
            if (this.systems != null && this.systems.Count == 1) BelviLixSystem = systems[0];

            // On Revit, when the first connection has no system yet (no connections, a blank ID or
            // "-1"), the system with ID "-1" is chosen. This runs after the single-system default
            // and overrides it. If no system has that ID, null is assigned, and the setter writes
            // it as empty IDs wherever it writes.
            if(pluginPlatform == PluginPlatform.Revit && systems != null && systems.Count > 0)
            {
                if (ahuConnections == null || ahuConnections.Count == 0 || (ahuConnections.Count > 0 && (string.IsNullOrWhiteSpace(ahuConnections[0].SystemID) || ahuConnections[0].SystemID == "-1") ))
                {
                    BelviLixSystem = systems.Find(sys => sys.ID == "-1");
                }
            }

            EnableConnections();
        }
        #endregion

        #region Properties

        public bool IsAhusSystem { get; private set; }


        public bool IsEnabled { get; private set; }

        public bool IsConnectionEnabled { get; private set; }

        public bool IsPlugFeatureVisible { get; private set; }
        public bool IsPlugFeatureEnabled { get; private set; }

        /// <summary>
        /// Reads through to the model each time, so changes made elsewhere to the connection or
        /// unit IDs show up here; an ID with no match gives null.
        /// </summary>
        public BelviLixProjectSystem BelviLixSystem {
            get
            {
                if (connections != null && connections.Count > 0)
                {
                    return GetConnectionSystem(connections[0]);
                }
                else
                {
                    return systems.Find(system => system.ID.Equals(ahu.SystemID));
                }
            }
            set
            {
                // Every connection in the group gets the same ID; a null value clears them all.
                if (connections != null && connections.Count > 0)
                {
                    connections.ForEach(conn =>
                    {
                        SetConnectionSystem(value, conn);
                    });

                    if (connections[0].ConnectionType.ToLower().Equals("duct"))
                    {
                        // A null choice is passed on as an empty ID, as SetConnectionSystem does.
                        ahu.SetConnectionSystemToComponents(value == null ? string.Empty : systems.Find(system => system.Equals(value)).ID, connections[0].SystemType);
                    }
                    else if(pluginPlatform == PluginPlatform.AutoCAD)
                    {
                        // On AutoCAD, choosing a pipe system also applies it to the heating or
                        // cooling return connections, depending on isCooling.
                        List<AhuConnection> returnConnections = isCooling ?
                        ahu.GetPipeCoolingReturnConnections() : ahu.GetPipeHeatingReturnConnections();

                        foreach(var retCon in returnConnections)
                        {
                            SetConnectionSystem(value, retCon);
                        }

                        // Pipes components must be same system.
                        ahu.SetPipeConnectionSystemToComponents(systems.Find(system => system.Equals(value)).ID, isCooling);
                    }
                }
                else if (IsAhusSystem)
                {
                    // A unit-level choice writes the unit's own SystemID. When there are no
                    // connections and this is not unit-level, setting does nothing.
                    ahu.SystemID =  value == null ? string.Empty : systems.Find(system => system.Equals(value)).ID;
                }
            }
        }

        /// <summary>
        /// Reads the first connection only. The setter requires a non-null list, applies the status
        /// to every connection, and mirrors it into IsConnectionEnabled with its own notification.
        /// </summary>
        public bool ConnectionStatus
        {
            get
            {
                if (connections != null && connections.Count > 0)
                {
                    return connections[0].ConnectionStatus;
                }
                return false;
            }
            set
            {
                connections.ForEach(c => c.ConnectionStatus = value);
                IsConnectionEnabled = value;
                NotifyPropertyChanged(nameof(IsConnectionEnabled));
            }
        }

        public List<BelviLixProjectSystem> BelviLixSystems
        {
            get
            {
                return systems;
            }
            private set
            { }
        }

        public string SystemName { get; private set; }

        public string ArrowImage { get; private set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// A disabled choice disables connections. An enabled one with connections, or at unit
        /// level, enables them when any system exists; otherwise the flag keeps its default false.
        /// The plug feature is enabled the same way, and it is visible only for non-unit choices
        /// with at least one connection, none of whose type is exactly "pipe" (case-sensitive).
        /// </summary>
        private void EnableConnections()
        {
            if (!IsEnabled)
            {
                IsConnectionEnabled = IsEnabled;
            }
            else if (connections != null)
            {
                IsConnectionEnabled = systems.Count > 0;
            }
            else if (IsAhusSystem)
            {
                IsConnectionEnabled = systems.Count > 0;
            }

            IsPlugFeatureEnabled = IsConnectionEnabled;

            if (IsAhusSystem || connections == null || connections.Count() < 1 || connections.Any(c => c.ConnectionType == "pipe"))
            {
                IsPlugFeatureVisible = false;
            }
            else
            {
                IsPlugFeatureVisible = true;
            }
        }

        /// <summary>
        /// Stores the ID of the list entry equal to the value, or an empty ID for null; a null
        /// connection is left alone.
        /// </summary>
        private void SetConnectionSystem(BelviLixProjectSystem value, AhuConnection connection)
        {
            if (connection != null)
            {
                if (value == null)
                {
                    connection.SystemID = string.Empty;
                }
                else
                {
                    connection.SystemID = systems.Find(system => system.Equals(value)).ID;
                }
            }
            return;
        }

        /// <summary>
        /// Returns the system whose ID equals the connection's SystemID, or null when no system
        /// matches or the connection is null.
        /// </summary>
        private BelviLixProjectSystem GetConnectionSystem(AhuConnection connection)
        {
            if (connection != null)
            {
                return systems.Find(system => system.ID.Equals(connection.SystemID));
            }
            return null;
        }

        /// <summary>
        /// Keeps an ID that exists in the list. Otherwise a NONE type falls back to the first
        /// system and any other type to the first system of that type, and the original ID is
        /// returned when neither is found. For example, with ID "7" missing, type NONE and systems
        /// [A, B], the result is A's ID.
        /// </summary>
        private string VerifySystemID(MagiDefines.EWA_SystemType systemType, string systemID)
        {
            if (!systems.Exists(mcv => mcv.ID == systemID))
            {
                if (systemType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE)
                {
                    if (systems.Count > 0)
                    {
                        return systems[0].ID;
                    }
                }
                else
                {
                    BelviLixProjectSystem system = systems.Find(mcv => mcv.SystemTypeID == systemType);
                    if (system != null)
                    {
                        return system.ID;
                    }
                }
            }
            return systemID;
        }
        #endregion

    }
}

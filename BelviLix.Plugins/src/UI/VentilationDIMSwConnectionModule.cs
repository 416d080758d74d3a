using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Models.Spaces;
using System;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// All plugins that inserts ventilation DIM objects should inherit
    /// this class.
    /// </summary>
    public abstract class VentilationDIMSwConnectionModule : DIMSwConnectionModule
    {
        /// <summary>
        /// The virtual function is called when an air diffuser is requested to insert.
        /// Dialogs should be started here. the completed air
        /// diffuser data object is returned. It does not matter in which platform the plugin is running.
        /// </summary>
        /// <param name="platform">The name of the platform.</param>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="applicationName">The name of the application.</param>
        /// <returns></returns>
        public abstract AirDevice StartInsertOperation(string platform, Version pluginVersion,
            string applicationName);

        /// <summary>
        /// The virtual function is called when an air diffuser is requested to insert.
        /// Dialogs should be started here. the completed air
        /// diffuser data object is returned. It does not matter in which platform the plugin is running.
        /// </summary>
        /// <param name="platform">The name of the platform.</param>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="applicationName">The name of the application.</param>
        /// <param name="belviLixVersion">The version of BelviLix.</param>
        /// <returns></returns>
        public virtual AirDevicePackage StartAirDevicePackageInsertOperation(string platform, Version pluginVersion,
            string applicationName, Int32 belviLixVersion) { return new AirDevicePackage(); }

        /// <summary>
        /// Silencer is used. The plugin should show dialogs for the user and return the completed silencer data object.
        /// It does not matter in which platform the plugin is running.
        /// </summary>
        /// <param name="platform">The name of the platform.</param>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="applicationName">The name of the application.</param>
        /// <param name="ductData">The properties of the duct the silencer is connected to.</param>
        /// <returns>The completed silencer data object.</returns>
        public virtual Silencer StartInsertSilencerOperation(string platform, Version pluginVersion,
            string applicationName, DuctData ductData) { return new Silencer(); }
        
        /// <summary>
        /// BelviLix needs information about spaces. The space properties should be stored in the spaceProject object.
        /// It does not matter in which platform the plugin is running.
        /// </summary>
        /// <param name="platform">The name of the platform.</param>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="applicationName">The name of the application.</param>
        /// <param name="spaceProject">The current information about the spaces.</param>
        /// <returns></returns>
        public virtual SpaceProject StartDesignRoomsOperation(string platform, Version pluginVersion,
            string applicationName, SpaceProject spaceProject)  { return new SpaceProject(); }
        /// <summary>
        /// BelviLix needs information about spaces. The space properties should be stored in the spaceProject object.
        /// It does not matter in which platform the plugin is running.
        /// </summary>
        /// <param name="platform">The name of the platform.</param>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="applicationName">The name of the application.</param>
        /// <param name="spaceProject">The current information about the spaces.</param>
        /// <returns></returns>
        public virtual SpaceProject StartEditRoomOperation(string platform, Version pluginVersion,
           string applicationName, SpaceProject spaceProject) { return new SpaceProject(); }
    }
}

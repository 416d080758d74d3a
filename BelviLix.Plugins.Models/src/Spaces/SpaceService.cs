/*
 * Abstract boundary to the host application for space work. A subclass lets the user pick spaces
 * into a SpaceProject, and places, updates, replaces and deletes air devices in a space. It also
 * shows a view for inserting products. The placing, updating and replacing methods receive a
 * VentilationService alongside the device and return a string.
 */
using BelviLix.Plugins.Models.Ventilation;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.Models.Spaces
{
    public abstract class SpaceService
    {
        public abstract SpaceProject SpaceSelection(string prompt, bool singleOnly = false);

        public abstract string PlaceAirDevice(Space space, AirDevice airDevice, ProductInstance productInstance, VentilationService ventilationService);

        public abstract string UpdateDevice(AirDeviceInstance origInst, AirDeviceInstance newInst, AirDevice newDevice, VentilationService ventilationService);

        public abstract string ReplaceDevice(Space space, ProductInstance origInstance, ProductInstance newInstance, AirDevice newDevice, VentilationService ventilationService);
        
        public abstract bool DeleteDevice(Space space, ProductInstance productInstance);

        public abstract bool ShowInsertProductsView(SpaceProject customerSpaceProject);
    }    
}

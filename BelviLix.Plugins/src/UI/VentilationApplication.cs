/*
 * Runs the ventilation commands for a host platform. Each command gets a platform id from the
 * platform name, hands the work to the connection module, then inserts the result through the
 * ventilation service and records statistics when a statistics string comes back. Room design and
 * room edit first ask the space service for a space selection, pass it to the connection module
 * and show an insert products view. Design then places the products inside a progress dialog
 * through PlaceDevices, which reads the ActiveSpaceProject that CommandDesign stored. Edit
 * compares the selected project with the edited one to decide, per product, whether to insert,
 * update, replace or delete.
 */
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.UI.Properties;
using BelviLix.Plugins.UI.ViewModels;
using BelviLix.Plugins.UI.Views;
using System;
using System.Collections.Generic;
using System.IO.Compression;

namespace BelviLix.Plugins.UI
{
    public abstract class VentilationApplication : BasePluginApplication
    {
        /// <summary>
        /// Static, so every instance shares it; CommandDesign and EditRoom return at once while it
        /// is null.
        /// </summary>
        protected static SpaceService spaceService;
        protected static VentilationService VentilationService;
        /// <summary>
        /// Starts each insert, design and edit operation; it is not assigned in this class, so it
        /// has to be set before any command runs.
        /// </summary>
        protected VentilationDIMSwConnectionModule VentilationConnModule;

        /// <summary>
        /// The name returned here selects the platform id in GetPlatformIdForOperation and is also
        /// written into the statistics.
        /// </summary>
        public abstract string GetPlatformName();
        public abstract string GetPlatformVersion();

        /// <summary>
        /// Set by CommandDesign and read later by PlaceDevices while the progress dialog runs;
        /// EditRoom uses its own local variable of the same name instead.
        /// </summary>
        public SpaceProject ActiveSpaceProject{ get; set; }

        public VentilationApplication(string pluginName, string loggingConfigurationFile) : base(pluginName, loggingConfigurationFile)
        {
        }

        #region Public Commands
        /// <summary>
        /// Start the air device inserting operation
        /// </summary>
        /// <param name="pluginVersion"></param>
        public virtual void CommandInsert(Version pluginVersion, bool showInsertView = false)
        {
            // A null device means the operation produced nothing, and then nothing is inserted or
            // recorded.
            AirDevice airDevice = VentilationConnModule.StartInsertOperation(GetPlatformIdForOperation(), pluginVersion, CustomerData.ApplicationName);
            if (airDevice != null)
            {
                string insertedDeviceStatisticsString = VentilationService.InsertAirDevice(airDevice, showInsertView);

                // Statistics are recorded only when the service returns a string; null skips them.
                if (insertedDeviceStatisticsString != null)
                {
                    AddStatistics(JalvoTor.Action.Insert, airDevice.GetAirDeviceProductCodeAll(), insertedDeviceStatisticsString, GetPlatformName(), GetPlatformVersion());
                }
            }
        }

        /// <summary>
        /// Start the air device inserting operation for roof hood and hood package
        /// </summary>
        /// <param name="pluginVersion"></param>
        public virtual void CommandInsertRoofHoodPackage(Version pluginVersion, List<BelviLixProjectSystem> systems)
        {
            AirDevicePackage devicePackage = VentilationConnModule.StartAirDevicePackageInsertOperation(GetPlatformIdForOperation(), pluginVersion, CustomerData.ApplicationName, GetBelviLixVersion());
            if (devicePackage != null)
            {
                // The view model wraps the package and the given systems for the dialog.
                AirDevicePackageViewModel airDevicePackageViewModel = new AirDevicePackageViewModel(devicePackage, systems);

                InsertAirDevicePackageView insertAirDevicePackageView = new InsertAirDevicePackageView(airDevicePackageViewModel, CustomerData);
                bool? result = insertAirDevicePackageView.ShowDialog();
                // The package is read back from the view model after the dialog closes, so changes
                // made in the dialog are what gets inserted; it is only used when the result is
                // true.
                devicePackage = airDevicePackageViewModel.DevicePackage;

                if (result == true)
                {
                    string insertedDeviceStatisticsString = VentilationService.InsertAirDevicePackage(devicePackage, CustomerData);
                    // Here an empty string, not null, means nothing was inserted. The product code
                    // comes from the first device of the package, so Devices cannot be empty.
                    if (insertedDeviceStatisticsString != string.Empty)
                    {
                        AddStatistics(JalvoTor.Action.Insert, devicePackage.Devices[0].GetAirDeviceProductCodeAll(), insertedDeviceStatisticsString, GetPlatformName(), GetPlatformVersion());
                    }
                }
            }
        }

        /// <summary>
        /// Start the silencer inserting operation
        /// </summary>
        /// <param name="pluginVersion"></param>
        public virtual void CommandInsertSilencer(Version pluginVersion)
        {
            // Duct data is read before the module is started; without it the command stops.
            DuctData ductData = VentilationService.ReadDuctData(CustomerData.ApplicationName);
            if (ductData == null)
            {
                return;
            }
            Silencer silencer = VentilationConnModule.StartInsertSilencerOperation(GetPlatformIdForOperation(), pluginVersion, CustomerData.ApplicationName, ductData);
            if (silencer != null)
            {
                string insertedDeviceStatisticsString = VentilationService.InsertSilencer(silencer);
                if (insertedDeviceStatisticsString != string.Empty)
                {
                    // The statistics string is passed in the product code position with an empty
                    // detail string, unlike the other insert commands.
                    AddStatistics(JalvoTor.Action.Insert, insertedDeviceStatisticsString, string.Empty, GetPlatformName(), GetPlatformVersion());
                }
            }

        }


        /// <summary>
        /// Start the room design operations
        /// </summary>
        /// <param name="pluginVersion"></param>
        public virtual void CommandDesign(Version pluginVersion)
        {
            if(spaceService == null)
            {
                return;
            }
            SpaceProject spaceProject = spaceService.SpaceSelection("Select spaces", false);
            // Stops when nothing was selected or the selection holds no spaces.
            if (spaceProject?.SpaceList == null || spaceProject?.SpaceList?.Count == 0) return;
            // Stored on the property because PlaceDevices, run later by the progress dialog, reads
            // it from there.
            ActiveSpaceProject = VentilationConnModule.StartDesignRoomsOperation(GetPlatformIdForOperation(), pluginVersion, CustomerData.ApplicationName, spaceProject);

            if(ActiveSpaceProject != null)
            {
                foreach (Space space in ActiveSpaceProject.SpaceList)
                {
                    // Every product is first marked Insert so that PlaceDevices will place it.
                    space.ProductInstances.ForEach(instance => instance.Operation = ProductInstance.OperationType.Insert);

                    try
                    {
                        // The level is copied from the selected space with the same Id. If there
                        // is no such space, Find returns null, the property access throws, and the
                        // empty catch leaves the level as it was.
                        space.Level = spaceProject.SpaceList.Find(room => room.Id == space.Id).Level;
                    }
                    catch (Exception ex) { }
                }
                // Placement only goes ahead when the products view returns true.
                if (spaceService.ShowInsertProductsView(ActiveSpaceProject))
                {
                    // The progress maximum is the total product count across all spaces; for
                    // example, spaces with 3 and 4 products give 7.
                    int max = 0;
                    ActiveSpaceProject.SpaceList.ForEach(space =>
                    {
                        max += space.ProductInstances.Count;
                    });

                    // PlaceDevices is handed to the dialog as its work callback.
                    ProgressbarView progressbarView = new ProgressbarView(CustomerData.ApplicationName, Resources.ProgressbarInfoText, max, PlaceDevices);
                    progressbarView.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Walks every product of every space in ActiveSpaceProject and places only those marked
        /// Insert. It advances the view status by one per product either way, so the count ends at
        /// the maximum that CommandDesign computed. It closes the view at the end and returns true.
        /// </summary>
        public bool PlaceDevices(ProgressbarView view)
        {
            int i = 0;
            foreach (var space in ActiveSpaceProject.SpaceList)
            {
                foreach (var product in space.ProductInstances)
                {
                    if(product.Operation != ProductInstance.OperationType.Insert)
                    {
                        i++;
                        view.UpdateStatus(i);
                        continue;
                    }

                    // The air device definition is matched by comparing the product FamilyId with
                    // the device ID.
                    var device = ActiveSpaceProject.AirDevices.Find(d => d.ID == product.FamilyId);

                    spaceService.PlaceAirDevice(space, device, product, VentilationService);

                    i++;
                    view.UpdateStatus(i);
                }
            }

            view.Close();
            return true;

        }

        /// <summary>
        /// Start the room edit operations
        /// </summary>
        /// <param name="pluginVersion"></param>
        public virtual void EditRoom(Version pluginVersion)
        {
            if (spaceService == null)
            {
                return;
            }
            SpaceProject spaceProject = spaceService.SpaceSelection("Select spaces", true);
            if (spaceProject?.SpaceList == null || spaceProject?.SpaceList?.Count == 0) return;
            // This local shadows the ActiveSpaceProject property, so the edited project lives only
            // for this call and PlaceDevices does not see it.
            SpaceProject ActiveSpaceProject = VentilationConnModule.StartEditRoomOperation(GetPlatformIdForOperation(), pluginVersion, CustomerData.ApplicationName, spaceProject);

            if (ActiveSpaceProject != null)
            {
                //Defines edited devices before editing
                DefineOperationTypeProducts(ref spaceProject, ref ActiveSpaceProject);

                // Nothing is changed when the products view returns false.
                if (!spaceService.ShowInsertProductsView(ActiveSpaceProject))
                {
                    return;
                }

                foreach (Space space in ActiveSpaceProject.SpaceList)
                {
                    try
                    {
                        space.Level = spaceProject.SpaceList.Find(room => room.Id == space.Id).Level;
                    }
                    catch (Exception ex) { }

                    // Only products whose CanExecuteOperation is true are acted on.
                    List<ProductInstance> productInstances = space.ProductInstances.FindAll(prod => prod.CanExecuteOperation == true);
                    foreach (var product in productInstances)
                    {
                        var device = ActiveSpaceProject.AirDevices.Find(d => d.ID == product.FamilyId);
                        switch (product.Operation)
                        {
                            case ProductInstance.OperationType.Insert:
                                
                                spaceService.PlaceAirDevice(space, device, product, VentilationService);
                                break;
                            case ProductInstance.OperationType.Update:

                                // The original product is looked up in the first selected space
                                // only, the same space DefineOperationTypeProducts compared.
                                ProductInstance existingProduct = spaceProject.SpaceList[0].ProductInstances.Find(instance => instance.Id == product.Id);
                                // When Compare returns true, the existing device is updated in
                                // place; otherwise it is replaced with the new product.
                                if (existingProduct.Compare(product))
                                {
                                    spaceService.UpdateDevice((AirDeviceInstance)existingProduct, (AirDeviceInstance)product, device, VentilationService);
                                }
                                else
                                {
                                    spaceService.ReplaceDevice(space, existingProduct, product, device, VentilationService);
                                }

                                break;
                            case ProductInstance.OperationType.Delete:

                                // Delete entries are the pre-edit products that
                                // DefineOperationTypeProducts appended to the edited space.
                                spaceService.DeleteDevice(space, product);

                                break;
                            case ProductInstance.OperationType.None:
                                break;
                        }
                    }
                }
            }
            
        }
        #endregion

        /// <summary>
        /// Marks products by comparing the first space before and after editing. A post-edit
        /// product whose Id was not present before becomes Insert, and one that was present becomes
        /// Update and keeps the earlier SystemId. Each pre-edit product missing afterwards is
        /// marked Delete and appended, with its air device, so that EditRoom processes it. For
        /// example, before {A,B} and after {B,C} gives C Insert, B Update and A Delete.
        /// </summary>
        private void DefineOperationTypeProducts(ref SpaceProject preSpaceProject, ref SpaceProject postSpaceProject)
        {
            Space preSpace = preSpaceProject.SpaceList[0];
            Space postSpace = postSpaceProject.SpaceList[0];

            //Defines operation for new and edited devices
            foreach (var product in postSpace.ProductInstances)
            {
                ProductInstance existingProduct = null;
                // Find is skipped for a null or empty list, so every post-edit product then
                // becomes an Insert.
                if(preSpace.ProductInstances != null && preSpace.ProductInstances.Count > 0)
                {
                    existingProduct = preSpace.ProductInstances.Find(prod => prod.Id == product.Id);
                }
                
                if (existingProduct == null)
                {
                    product.Operation = ProductInstance.OperationType.Insert;
                }
                else
                {
                    product.Operation = ProductInstance.OperationType.Update;
                    product.SystemId = existingProduct.SystemId;
                }
            }

            //Defines unused devices
            if (preSpace.ProductInstances != null)
            {
                foreach (var existingProduct in preSpace.ProductInstances)
                {
                    ProductInstance noNeededProduct = postSpace.ProductInstances.Find(prod => prod.Id == existingProduct.Id);
                    if (noNeededProduct == null)
                    {
                        existingProduct.Operation = ProductInstance.OperationType.Delete;
                        if (postSpace.ProductInstances == null)
                        {
                            postSpace.ProductInstances = new List<ProductInstance>();
                        }

                        // The removed product's air device is added so that EditRoom can still
                        // find it by FamilyId.
                        postSpaceProject.AirDevices.Add(preSpaceProject.AirDevices.Find(prod => prod.ID == existingProduct.FamilyId));

                        postSpace.ProductInstances.Add(existingProduct);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the platform name to the id the connection module expects; any other name gives an
        /// empty string.
        /// </summary>
        private string GetPlatformIdForOperation()
        {
            string platformId = string.Empty;

            switch (GetPlatformName())
            {
                case "AutoCAD":
                    platformId = "MCACA";
                    break;

                case "Revit":
                    platformId = "REVIT";
                    break;

                case "MCRevit":
                    platformId = "MCREVIT";
                    break;
            }

            return platformId;
        }
    }
}

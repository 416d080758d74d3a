/*
 * Inserts ventilation products into a BelviLix project inside AutoCAD. A single air device goes
 * through a temporary QPD database: records are created or copied, the device is added to the
 * project through MagiComUtils, the temporary database is deleted, and a per-class command with
 * its answers is queued on the AutoCAD command line. A device package instead opens the QPD
 * database next to the plugin assembly and creates either one terminal device or an
 * exhaust/outdoor combination with connection stubs. It then groups all handles into a product
 * package and jiggles them so the view updates. The qpdManager field is shared state: each entry
 * point replaces it, and the private helpers use whichever instance the current entry point
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Models;
using System.Windows.Media.Media3D;
using System.Windows;
using BelviLix.Plugins.AutoCAD.BL.Utils;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.AutoCAD.BL;

namespace BelviLix.Plugins.Products.AutoCAD.Ventilation
{
    public class VentilationACADService : VentilationService
    {
        /// <summary>
        /// Obtained once in the constructor and used by every insert path to talk to the project.
        /// </summary>
        private MagiComUtils magiComUtils;
        /// <summary>
        /// Not created here; CreateTempDatabase and InsertAirDevicePackage each assign a new
        /// instance, and DeleteTempDatabase, CreateAirDevice and CreateCombinationDevice expect the
        /// current entry point to have done so already.
        /// </summary>
        QPDManager qpdManager;

        public VentilationACADService()
            : base()
        {
            magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
        }

        /// <summary>
        /// Returns the selected variant's product codes on success and null after any failure;
        /// failures are shown in a message box instead of being thrown. The steps run in order: the
        /// temporary database must exist before the project add reads it, and it is deleted before
        /// the command-line input is queued.
        /// </summary>
        public override string InsertAirDevice(AirDevice airDevice)
        {
            try
            {
                CreateTempDatabase(ref airDevice);

                string selectedVariantUserCode = airDevice.GetSelectedVariantUserCode();
                string variantID = null;
                // A null DatabaseExistent counts as false. When records were freshly created, the
                // variant ID is passed explicitly and the size index is looked up afterwards. When
                // records were copied, variantID stays null and VariantSizeIndex keeps its
                // existing value.
                bool createRecords = airDevice.DatabaseExistent == null || airDevice.DatabaseExistent == false;
                if (createRecords)
                {
                    variantID = airDevice.GetSelectedVariantId();
                }

                int retVal = magiComUtils.AddDeviceToBelviLixProject(airDevice.QpdTempFileName,
                                                        airDevice.Class,
                                                        selectedVariantUserCode,
                                                        airDevice.ID,
                                                        variantID);

                // Any nonzero return code is a failure; the empty-message exception routes it to
                // the catch below, so the dialog shows only the fixed text.
                if (retVal != 0)
                {
                    throw new Exception(string.Empty);
                }

                if (createRecords)
                {
                    // Must run before BelviLixCommandLine, which sends VariantSizeIndex as one of
                    // the command answers.
                    airDevice.VariantSizeIndex = magiComUtils.FindVariantSizeIndexFromFamily(airDevice.Class, airDevice.ID, airDevice.GetSelectedVariantId());
                }

                DeleteTempDatabase(airDevice);
                BelviLixCommandLine(airDevice, selectedVariantUserCode);
                return airDevice.GetSelectedVariantProductCodeAll();
            }
            catch (Exception e)
            {
                MessageBox.Show("Cannot insert device to BelviLix project." +
                                Environment.NewLine + e.Message,
                                "Air device insert operation",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            }

            return null;
        }

        /// <summary>
        /// showInsertView is not used; the call behaves exactly like the single-argument overload.
        /// </summary>
        public override string InsertAirDevice(AirDevice airDevice, bool showInsertView)
        {
            return InsertAirDevice(airDevice);
        }

        /// <summary>
        /// Returns the variant product code written through outdoorProductCode by the helpers, or
        /// an empty string when anything throws, including a two-device package that lacks the
        /// exhaust or outdoor class.
        /// </summary>
        public override string InsertAirDevicePackage(AirDevicePackage devicePackage, CustomerData customerData)
        {
            AcadHandlesList handleList = new AcadHandlesList();
            string deviceId = string.Empty;
            string outdoorProductCode = string.Empty;
            try
            {
                // Replaces the shared field so CreateAirDevice, CreateCombinationDevice and
                // RoofInletService all read from the database opened next to the plugin assembly.
                qpdManager = new QPDManager();
                qpdManager.OpenDb(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));

                // Only packages of one or two devices create anything; with any other count
                // deviceId and handleList stay empty, and the package and jiggle steps below still
                // run with them.
                switch (devicePackage.Devices.Count)
                {
                    case 1:
                        // outdoorProductCode receives this single device's first-variant product
                        // code, whatever its class.
                        deviceId = CreateAirDevice(devicePackage, devicePackage.Devices[0], customerData, ref outdoorProductCode);
                        handleList.Add(deviceId);

                        if (devicePackage.IncludesRoofInlet)
                        {
                            RoofInletService roofInletService = new RoofInletService(qpdManager, this);
                            roofInletService.CreateRoofInlet(devicePackage, deviceId, ref handleList);
                        }
                        break;
                    case 2:
                        // The combination helper adds its own handles to handleList, including the
                        // outdoor connector and any roof inlet.
                        deviceId = CreateCombinationDevice(devicePackage, customerData, ref handleList, ref outdoorProductCode);
                        break;
                    default:
                        {
                            break;
                        }
                }

                // Set product values
                magiComUtils.CreateProductPackage(deviceId, handleList, "All", "Hide", "All", string.Empty);

                // Jigg block references to force update and visible on view
                JigglerUtils.Jigg(handleList, new Point3D());

                qpdManager.CloseDatabase();   // Close QPD database             
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return outdoorProductCode;
        }

        /// <summary>
        /// Uses its own QPDManager rather than the shared field, and closes it before throwing when
        /// a lookup fails. The product ID comes from the first product code and the variant ID from
        /// the first variant's first product code. The first variant is then marked selected, so
        /// code that reads the selected variant finds it.
        /// </summary>
        public override string InsertSilencer(Silencer silencer)
        {
            QPDManager tempQPDManager = new QPDManager();
            tempQPDManager.OpenDb(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));

            // An empty string, not null, signals that no record matched.
            string id = tempQPDManager.FindRecordIDWithProductCode(silencer.ProductCodes[0].Value, silencer.Class, false, "");
            if (id == string.Empty)
            {
                tempQPDManager.CloseDatabase();
                throw new Exception("Product could not be found from database.");
            }
            string variantId = tempQPDManager.FindRecordIDWithProductCode(silencer.Variants[0].ProductCodes[0].Value, silencer.Class, true, "");
            if (variantId == string.Empty)
            {
                tempQPDManager.CloseDatabase();
                throw new Exception("Variant could not be found from database.");
            }

            silencer.Variants[0].Selected = "1";
            silencer.SetSelectedVariantId(variantId);
            silencer.ID = id;
            silencer.PartClassName = tempQPDManager.GetPartClassIdString(silencer.Class);

            // OpenTempDb and CopyAirDeviceRecords take an AirDevice by ref, so the silencer goes
            // through a base-typed local, and QpdTempFileName is read back from that local
            // afterwards.
            AirDevice device = silencer;
            tempQPDManager.OpenTempDb(ref device);

            tempQPDManager.CopyAirDeviceRecords(ref device, Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            #region installation
            // The install command is given the temporary database path, so it runs before the
            // database is closed and its file deleted.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Command("-MAGIINSTALLNEWPRODUCT",
                                                                   device.QpdTempFileName,
                                                                   silencer.Class,
                                                                   id);
            #endregion installation

            tempQPDManager.CloseDatabase();   // Close QPD databases

            // Delete temporary database
            try
            {
                if (File.Exists(device.QpdTempFileName))
                    File.Delete(device.QpdTempFileName);
            }
            catch (System.Exception) {}

            // Returns the product record ID, not a product code as InsertAirDevice does; failure
            // to delete the temporary file above does not stop this.
            return id;
        }

        public override Models.Ventilation.DuctData ReadDuctData(string applicationName)
        {
            // The prompt lets the user skip the selection with Esc.
            return BelviLixMgr.ReadDuctData(applicationName, "Select duct or bend where device will be connected or continue without data by pressing Esc button");
        }

        /// <summary>
        /// Picks the first project duct series that contains the exact size, otherwise the first
        /// series of the matching shape family, and reports the outcome through sizeMissing and
        /// errMsg. shapeID 0 is circular and 1 is rectangular. For example, shapeID 1 with dim1 500
        /// and dim2 300 looks for a size named "500x300", and shapeID 0 with dim1 200 looks for
        /// "200".
        /// </summary>
        public MagiProjDuctSerie GetFirstMatchingDuctSerie(ref string errMsg, ref bool sizeMissing, int shapeID, double dim1, double dim2 = 0)
        {
            string sizeName = string.Empty;

            List<MagiProjDuctSerie> ductSeries = magiComUtils.GetDuctSeries();
           
            // Both ref results are reset on every call, so a value from a previous call never
            // leaks through.
            errMsg = string.Empty;
            sizeMissing = false;

            switch (shapeID)
            {
                case 0:
                    // string.Format uses the current culture, so a fractional dimension such as
                    // 12.5 may be written with a comma in some cultures.
                    sizeName = string.Format("{0}", dim1);
                    break;
                case 1:
                    sizeName = string.Format("{0}x{1}", dim1, dim2);
                    break;
                // For any other shapeID the fallback pass below treats the shape as circular.
                default:
                    break;
            }
            foreach (MagiProjDuctSerie serie in ductSeries)
            {
                if (serie.Sizes.Find(ductSize => ductSize.Name == sizeName) != null)
                {
                    return serie;
                }
            }

            // Matching size not found from series try finding similar type of size from series 
            sizeMissing = true;

            // Fallback pass: a size name containing "x" marks a rectangular series and one without
            // "x" marks a circular series, and series whose names contain the excluded text are
            // skipped. The first qualifying series in list order wins, and sizeMissing stays true
            // so the caller knows the exact size was absent.
            foreach (MagiProjDuctSerie serie in ductSeries)
            {
                if (shapeID == 1)
                {
                    if (serie.Sizes.Find(ductSize => ductSize.Name.Contains("x") && !serie.Name.Contains("Lindab")) != null)
                    {
                        return serie;
                    }
                }
                else
                {
                    if (serie.Sizes.Find(ductSize => { return !ductSize.Name.Contains("x") && !serie.Name.Contains("Lindab"); }) != null)
                    {
                        return serie;
                    }
                }
            }

            // Reached only when no series of the needed shape exists; the null return always comes
            // with errMsg set.
            if (shapeID == 1)
            {
               errMsg = string.Format("Could not find rectangular duct serie.");
            }
            else
            {
               errMsg = string.Format("Could not find circular duct serie.");
            }

           return null;
        }

        /// <summary>
        /// The connections of a product model, evaluated from its qmodel and parameter values,
        /// whose connection ids lie from minConnectionId to maxConnectionId; each gets the
        /// system type of the product's class.
        /// </summary>
        public List<BelviLixConnectionStub> GetPartConnections(ref MemoryStream qmodelStream, string qmodelParams, string qpdClassName,
            int minConnectionId, int maxConnectionId)
        {
            // Class names outside the four known types get the NONE system type rather than
            // failing.
            MagiDefines.EWA_SystemType systemType;
            switch (qpdClassName)
            {
                case "dSupplyType": systemType = MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY; break;
                case "dExtractType": systemType = MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT; break;
                case "dExhaustType": systemType = MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST; break;
                case "dOutdoorType": systemType = MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR; break;
                default: systemType = MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE; break;
            }

            // Each port inside the inclusive ID range becomes a stub that copies its geometry.
            // With 789 and 799, for example, ports 789 through 799 are kept and port 800 is
            // dropped.
            return new QmodelService(ref qmodelStream, qmodelParams).GetConnectionPorts()
                .Where(port => port.ID >= minConnectionId && port.ID <= maxConnectionId)
                .Select(port => new BelviLixConnectionStub
                {
                    Position = port.Position,
                    Direction = port.Direction,
                    Normal = port.Normal,
                    ShapeID = port.Shape,
                    Diameter = port.Diameter,
                    Width = port.Width,
                    Height = port.Height,
                    SysType = systemType,
                })
                .ToList();
        }

        #region Private methods

        /// <summary>
        /// Looks up the device and its first variant by product code, adds them to the project and
        /// creates the terminal device at HeightLevel. Any error is passed on to the caller.
        /// </summary>
        private string CreateAirDevice(AirDevicePackage devicePackage, AirDevice airDevice, CustomerData customerData, ref string variantCode, string qpdExcludeApp = "")
        {
            string deviceId = string.Empty;

            try
            {
                #region Create device item
                string productCode = airDevice.GetAirDeviceProductCodeAll();
                // variantCode is written before the lookups, so the caller holds it even if a
                // later step throws.
                variantCode = airDevice.Variants[0].GetAirDeviceProductCodeAll();

                // Read device id from temporary db
                airDevice.ID = qpdManager.FindRecordIDWithProductCode(productCode, airDevice.Class, false, qpdExcludeApp);
                // The device lookup may exclude an application value, but the variant lookup never
                // does.
                airDevice.Variants[0].ID = qpdManager.FindRecordIDWithProductCode(variantCode, airDevice.Class, true, "");

                // Adds the records from the customer's QPD database to the project before the
                // terminal device that uses the same IDs is created.
                magiComUtils.AddDeviceToBelviLixProject(customerData.QpdDBFilename,
                                           airDevice.Class,
                                           devicePackage.UserCode,
                                           airDevice.ID,
                                           airDevice.Variants[0].ID);

                // Exhaust devices get the exhaust system ID and airflow, and every other class
                // gets the outdoor ones. The device sits at the origin raised to HeightLevel, with
                // its direction along X and its normal along Z.
                deviceId = magiComUtils.CreateAirTerminalDevice(airDevice.Class,
                             devicePackage.UserCode,
                             airDevice.ID,
                             airDevice.Variants[0].ID,
                             MagiDefines.GetTypeDefineByQPDClassName(airDevice.Class),
                             airDevice.Class == "dExhaustType" ? devicePackage.ExhaustSystemID : devicePackage.OutdoorSystemID,
                             new Point3D(0, 0, devicePackage.HeightLevel),
                             new Vector3D(1, 0, 0),
                             new Vector3D(0, 0, 1),
                             airDevice.Class == "dExhaustType" ? devicePackage.ExhaustAirflow : devicePackage.OutdoorAirflow,
                             90,
                             1);

                magiComUtils.SetPartAttribute(deviceId, "/part/behavior/list/append", "131001");
                #endregion Create device item
            }
            catch (Exception) { throw; }
            return deviceId;
        }

        /// <summary>
        /// Builds an exhaust terminal device plus an outdoor connection stub on it. The exhaust
        /// device is created first through CreateAirDevice, and then the IDs of the outdoor device
        /// and the exhaust variant are looked up. Connection ports 789 to 799 are read from the
        /// exhaust qmodel, resized from dimension data, raised by HeightLevel and merged into one
        /// stub with the outdoor flow, pressure and attenuation. If the variant record or the
        /// dimension data is not found, only the exhaust device is created and its ID is returned.
        /// </summary>
        private string CreateCombinationDevice(AirDevicePackage devicePackage, CustomerData customerData, ref AcadHandlesList list, ref string variantCode)
        {
            string deviceId;
            // If either class is absent from Devices, Find returns null and the resulting
            // exception ends the package insert with an empty string.
            AirDevice exhaustDevice = devicePackage.Devices.Find(device => device.Class == "dExhaustType");

            deviceId = CreateAirDevice(devicePackage, exhaustDevice, customerData, ref variantCode, customerData.QPDExcludeApplicationValue);
            list.Add(deviceId);

            AirDevice outdoorDevice = devicePackage.Devices.Find(device => device.Class == "dOutdoorType");

            string outdoorDevUserCode = outdoorDevice.GetAirDeviceProductCodeAll();
            string outdoorVariantUserCode = outdoorDevice.Variants[0].GetAirDeviceProductCodeAll();

            // Sets variantCode to the exhaust variant code that CreateAirDevice already wrote,
            // which the package then returns; the lookup below also needs it.
            variantCode = exhaustDevice.Variants[0].GetAirDeviceProductCodeAll();

            outdoorDevice.ID = qpdManager.FindRecordIDWithProductCode(outdoorDevUserCode, outdoorDevice.Class, false);  // Read device id from temporary db
            outdoorDevice.Variants[0].ID = qpdManager.FindRecordIDWithProductCode(outdoorVariantUserCode, outdoorDevice.Class, true);
            // The exhaust variant ID is looked up again here, this time without the exclude value.
            exhaustDevice.Variants[0].ID = qpdManager.FindRecordIDWithProductCode(variantCode, exhaustDevice.Class, true);

            System.IO.MemoryStream ms = qpdManager.GetQmodelStreamForRecord(5784897u, exhaustDevice.ID);

            // Get width and height for stubs from exhaust outdoorVariant's outdoorConnectionShapeItem -attribute by fetching matching variant from 
            // BelviLix new hood tree item
            if (qpdManager.FetchEqualRec(5784897u, exhaustDevice.Variants[0].ID))
            {
                string olderHoodItem = qpdManager.GetStringAttribute(1507);
                // GetStringAttribute takes no record argument, so it reads the record
                // FetchEqualRec just fetched, and its text serves as the qmodel parameter string.
                List<BelviLixConnectionStub> partConnectionStubs = GetPartConnections(ref ms, olderHoodItem, exhaustDevice.Class, 789, 799);

                double height = 0, width = 0;
                int shapeID = 0;

                if (qpdManager.GetConnectionInfoFromAirDeviceDimData(ref shapeID,
                                                            ref height,
                                                            ref width))
                {
                    foreach (BelviLixConnectionStub conStub in partConnectionStubs)
                    {
                        // Adding HeightLevel matches the device placement at (0, 0, HeightLevel);
                        // for example, a port at Z 0.2 with HeightLevel 3 ends at Z 3.2.
                        conStub.Position = new Point3D(conStub.Position.X, conStub.Position.Y, conStub.Position.Z + devicePackage.HeightLevel);
                        conStub.ShapeID = shapeID;
                        conStub.Height = height;
                        conStub.Width = width;

                        // A zero width marks a circular connection, so height doubles as the
                        // diameter; for example, height 250 with width 0 gives diameter 250.
                        if (width == 0)
                        {
                            conStub.Diameter = height;
                        }
                    }

                    // The defaults stay in place when the outdoor variant record is not found, so
                    // the stub is still created.
                    DpCurve dpCurve = new DpCurve();
                    List<double> myAttenuation = new List<double>();
                    if (qpdManager.FetchEqualRec(4476737u, outdoorDevice.Variants[0].ID))
                    {
                        dpCurve = qpdManager.GetDpCurveAttribute();
                        myAttenuation = qpdManager.GetAttenuationAttribute();
                    }

                    // Get outdoor outdoorConnectionShapeItem flow and pressure
                    string outdoorConnectorId = magiComUtils.CreateConnectionStub("TerminalDevice",
                                                                deviceId,
                                                                Convert.ToInt32(devicePackage.OutdoorSystemID),
                                                                3,
                                                                string.Empty,
                                                                devicePackage.OutdoorAirflow,
                                                                0,
                                                                dpCurve.FlowRef,
                                                                dpCurve.DpRef,
                                                                0,
                                                                null,
                                                                myAttenuation,
                                                                partConnectionStubs);

                    // The outdoor device is added to the project and linked to the stub only when
                    // GetVersion reports at least 20200800; otherwise the stub has no product
                    // link. This add takes its database path from
                    // CustomerData.CustomerSpecificData, not from the customerData parameter that
                    // the exhaust device used.
                    if (magiComUtils.GetVersion() >= 20200800)
                    {
                        magiComUtils.AddDeviceToBelviLixProject(CustomerData.CustomerSpecificData.QpdDBFilename,
                                               "dOutdoorType",
                                               "PLUGIN",
                                               outdoorDevice.ID,
                                               outdoorDevice.Variants[0].ID);

                        magiComUtils.LinkStubToProduct(outdoorConnectorId,
                                           outdoorDevice.ID,
                                           outdoorDevice.Variants[0].ID,
                                           "AOD");
                    }
                    // The connector handle joins the list whether or not it was linked, so the
                    // product package always includes it.
                    list.Add(outdoorConnectorId);

                    if (devicePackage.IncludesRoofInlet)
                    {
                        RoofInletService roofInletService = new RoofInletService(qpdManager, this);
                        // The roof inlet is attached through the outdoor connector as well as the
                        // device.
                        roofInletService.CreateRoofInletForCombinationCowl(devicePackage, deviceId, ref list, outdoorConnectorId);
                    }
                }
            }

            return deviceId;
        }

        /// <summary>
        /// Replaces the shared qpdManager and leaves the temporary database on disk for the project
        /// add, and DeleteTempDatabase later runs on this same instance. Fresh records are created
        /// when DatabaseExistent is null or false, otherwise existing ones are copied, which
        /// matches the createRecords choice in InsertAirDevice.
        /// </summary>
        private void CreateTempDatabase(ref AirDevice airDevice)
        {
            qpdManager = new QPDManager();

            // Set partclassname from selected device
            qpdManager.SetAirDevicePartClassName(ref airDevice);

            // Open temporary db or create new one
            qpdManager.OpenTempDb(ref airDevice);

            if (airDevice.DatabaseExistent == null || airDevice.DatabaseExistent == false)
            {
                qpdManager.CreateAirDeviceRecords(airDevice);
            }
            else
            {
                qpdManager.CopyAirDeviceRecords(ref airDevice);
            }
            qpdManager.CloseDB();   // Close only QPD database while install operation is ongoing
        }

        private void DeleteTempDatabase(AirDevice airDevice)
        {
            qpdManager.DeleteDB(airDevice.QpdTempFileName);
        }

        /// <summary>
        /// Queues the outdoor command and its answers as separate lines, each ending in a newline
        /// that acts as Enter. The values are fed in this order: ID, user code, variant size index,
        /// install mode, a fixed 0, the selected variant's airflow and the collar length.
        /// </summary>
        private void BelviLixCommandLineOutdoorTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIOUTX" + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installMode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0 + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.Variants[airDevice.GetSelectedVariantIndex()].AirFlow + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength + "\n", false, false, false);
        }

        /// <summary>
        /// Same answer sequence as the outdoor method, under the supply command name.
        /// </summary>
        private void BelviLixCommandLineSupplyTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIDSUX" + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installMode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0 + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.Variants[airDevice.GetSelectedVariantIndex()].AirFlow + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength + "\n", false, false, false);
        }

        /// <summary>
        /// Same answer sequence as the outdoor method, under the extract command name.
        /// </summary>
        private void BelviLixCommandLineExtractTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIDEXX" + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installMode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0 + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.Variants[airDevice.GetSelectedVariantIndex()].AirFlow + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength + "\n", false, false, false);
        }

        /// <summary>
        /// Same answer sequence as the outdoor method, under the exhaust command name.
        /// </summary>
        private void BelviLixCommandLineExhaustTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIDETX" + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installMode + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0 + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.Variants[airDevice.GetSelectedVariantIndex()].AirFlow + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength + "\n", false, false, false);
        }

        /// <summary>
        /// Other components get only the ID and user code, with no size, mode, airflow or collar
        /// answers.
        /// </summary>
        private void BelviLixCommandLineOtherDuctComponent(AirDevice airDevice, string devUserCode)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIOTHX" + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
        }

        /// <summary>
        /// Classes not listed queue nothing, so such a device is added to the project but no
        /// command follows.
        /// </summary>
        private void BelviLixCommandLine(AirDevice airDevice, string selectedVariantUserCode)
        {
            switch (airDevice.Class)
            {
                case "dOutdoorType":
                    BelviLixCommandLineOutdoorTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dSupplyType":
                    BelviLixCommandLineSupplyTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dExtractType":
                    BelviLixCommandLineExtractTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dExhaustType":
                    BelviLixCommandLineExhaustTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dOtherComponentType":
                    BelviLixCommandLineOtherDuctComponent(airDevice, selectedVariantUserCode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the first letter of the installation definition to a mode: C gives 0, W gives 10, F
        /// gives 20, S gives 30, and any other letter gives 0. A definition starting with 'W'
        /// therefore gives 10. Matching is case-sensitive, and the string needs at least one
        /// character because index 0 is read.
        /// </summary>
        private int InstallationDefToInstallationMode(string installationDef)
        {
            switch (installationDef[0])
            {
                case 'C':
                    return 0;
                case 'W':
                    return 10;
                case 'F':
                    return 20;
                case 'S':
                    return 30;
                default:
                    return 0;
            }
        }

        #endregion Private methods
    }
}

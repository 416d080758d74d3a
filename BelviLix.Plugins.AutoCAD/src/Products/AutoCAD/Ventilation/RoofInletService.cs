/*
 * Places a roof inlet under a roof cowl or combination hood, gives it geometry from the product
 * database, adds connection stubs to it and draws ducts from the cowl's connections down to those
 * stubs, appending each created handle to the caller's list. Both public methods follow the same
 * path. They resolve the inlet's record IDs and read its model and connection stubs.
 * UpdateInletConnectionData then rotates, places and sizes each stub, with help from
 * CalculateInletConnPosition and DetermineSystemTypeForInletConnection. The stubs are grouped,
 * created in the drawing, and joined by ducts whose series comes from GetSuitableDuctSerie. The
 * attribute reads that take no record ID run only after FetchEqualRec has selected the variant
 * record.
 */
using BelviLix.Plugins.AutoCAD.BL.Utils;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.Products.AutoCAD.Ventilation
{
    /// <summary>
    /// Shares the database manager, the drawing utility instance and the ventilation service
    /// between both creation paths and their private helpers.
    /// </summary>
    public class RoofInletService
    {
        QPDManager qpdManager;
        MagiComUtils magiComUtils;
        VentilationACADService ventilationService;


        public RoofInletService(QPDManager manager, VentilationACADService ventService)
        {
            qpdManager = manager;
            magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
            ventilationService = ventService;
        }

        /// <summary>
        /// Handles a cowl with one connection or with two. With two connections it builds two stubs
        /// and two ducts, one per cowl connection. Returns true only when the inlet, its stubs and
        /// its ducts were all created. Handles added before a later step fails stay in the list
        /// when false is returned.
        /// </summary>
        public bool CreateRoofInlet(AirDevicePackage roofCowl, string cowlHandle, ref AcadHandlesList list)
        {
            // The inlet sits this far below the cowl connection, and the same value is passed as
            // inletDist so that vertical stubs end up the same distance below their cowl
            // connection.
            int INLET_OFFSET = 2;
            // A count of exactly 2 selects the two-connection path throughout this method. Any
            // other count takes the single-connection path.
            int cowlConnectionCount = magiComUtils.GetPartAttribute<int>(cowlHandle, "count(/part/connection)");
            string cowlPcode = roofCowl.Inlet.GetAirDeviceProductCodeAll();
            string cowlVarPcode = roofCowl.Inlet.Variant.GetAirDeviceProductCodeAll();
            // The product lookup filters with the customer's exclude value, while the variant
            // lookup passes true and an empty filter.
            roofCowl.Inlet.ID = qpdManager.FindRecordIDWithProductCode(cowlPcode, roofCowl.Inlet.Class, false, CustomerSpecificData.QPDExcludeApplicationValue);
            roofCowl.Inlet.Variant.ID = qpdManager.FindRecordIDWithProductCode(cowlVarPcode, roofCowl.Inlet.Class, true, "");

            //Generate custom object with geometry
            MemoryStream qmodelStream = qpdManager.GetQmodelStreamForRecord(5724225, roofCowl.Inlet.ID);

            if (qpdManager.FetchEqualRec(5724225, roofCowl.Inlet.Variant.ID))
            {
                string geometryAttribute = qpdManager.GetStringAttribute(1507);

                // Reads Devices[0], so the package must hold at least one device.
                List<BelviLixConnectionStub> connectionStubList = ventilationService.GetPartConnections(ref qmodelStream, geometryAttribute, roofCowl.Devices[0].Class, 100, 799);
                DpCurve dpCurveAttribute = qpdManager.GetDpCurveAttribute();

                Point3D cowlPosition = magiComUtils.GetPartAttribute<Point3D>(cowlHandle, "/part/position/wcs");
                PartConnectionData cowlConnData = magiComUtils.GetPartConnectionData(cowlHandle, 0);
                Point3D cowlConnectionPos = new Point3D();
                // The second cowl connection is read only for two-connection cowls. Otherwise this
                // stays at the origin and null is passed to the helpers instead.
                if (cowlConnectionCount == 2)
                    cowlConnectionPos = magiComUtils.GetPartAttribute<Point3D>(cowlHandle, "/part/connection[1]/position/wcs");

                // Takes X and Y from the cowl position and Z from its first connection. For
                // example, a cowl at (10, 20, 0) with its connection at Z 300 gives an inlet at
                // (10, 20, 298).
                Point3D inletPos = new Point3D(cowlPosition.X, cowlPosition.Y, cowlConnData.Position.Z - INLET_OFFSET);
                Vector3D inletDirDrw = new Vector3D(0, 0, -1);
                // The inlet always points straight down. A two-connection cowl gets a fixed X-axis
                // normal, while a single-connection cowl copies its connection's normal.
                Vector3D inletNromDrw = cowlConnectionCount == 2 ? new Vector3D(1, 0, 0) : cowlConnData.Normal;

                // The inlet goes on the exhaust system when the package includes an exhaust
                // device, otherwise on the outdoor system. The same choice is repeated for the
                // stubs and ducts.
                string inletHandle = magiComUtils.CreateCustomObject(roofCowl.IncludesExhaustDevice ? roofCowl.ExhaustSystemID : roofCowl.OutdoorSystemID,
                    inletPos, inletDirDrw, inletNromDrw, "Roof inlet", cowlVarPcode, "0");

                // An empty handle means the custom object was not created, and the method falls
                // through to false.
                if (inletHandle != string.Empty)
                {
                    list.Add(inletHandle);
                    magiComUtils.SetGeometryForCustomObject_QModel(inletHandle, qmodelStream, geometryAttribute);

                    // The direction read back from the created object, rather than the requested
                    // one, drives the stub rotation below.
                    Vector3D inletDirection = magiComUtils.GetPartAttribute<Vector3D>(inletHandle, "/part/direction/wcs");
                    Vector3D inletNormal = magiComUtils.GetPartAttribute<Vector3D>(inletHandle, "/part/normal/wcs");
                    Point3D inletPosition = magiComUtils.GetPartAttribute<Point3D>(inletHandle, "/part/position/wcs");

                    //Geometry connections
                    BelviLixConnectionStub stub1 = new BelviLixConnectionStub();
                    BelviLixConnectionStub stub2 = new BelviLixConnectionStub();
                    List<BelviLixConnectionStub> stub1ConnList = new List<BelviLixConnectionStub>();
                    List<BelviLixConnectionStub> stub2ConnList = new List<BelviLixConnectionStub>();
                    List<BelviLixConnectionStub> sideConnList = new List<BelviLixConnectionStub>();

                    double flowReference = 0.0;
                    double dpReference = 0.0;
                    int shapeId = 0;
                    // Acts as a state flag: it is 1 until the first upward stub is taken and 2
                    // afterwards.
                    int cowlStub1 = 1;
                    // If no dimension data is found, stub1 and stub2 stay as new empty stubs and
                    // the grouped lists stay empty.
                    if (qpdManager.GetConnectionInfoFromAirDeviceDimData(ref shapeId, ref flowReference, ref dpReference))
                    {
                        foreach (BelviLixConnectionStub conn in connectionStubList)
                        {
                            // Passing null for the second cowl position makes
                            // DetermineSystemTypeForInletConnection classify every stub as
                            // exhaust.
                            if (cowlConnectionCount == 2)
                                UpdateInletConnectionData(conn, cowlConnData, cowlConnectionPos, inletDirection, inletPos, INLET_OFFSET, flowReference, dpReference, shapeId);
                            else
                                UpdateInletConnectionData(conn, cowlConnData, null, inletDirection, inletPos, INLET_OFFSET, flowReference, dpReference, shapeId);

                            // Exact equality with (0, 0, 1) is reliable because
                            // UpdateInletConnectionData has rounded the direction to whole
                            // numbers. The first upward stub becomes stub1. Each later upward stub
                            // replaces stub2 and is also appended to stub2ConnList.
                            if (conn.Direction.Equals(new Vector3D(0, 0, 1)) && cowlStub1 == 1)
                            {
                                stub1 = conn;
                                stub1ConnList.Add(conn);
                                cowlStub1 = 2;
                            }
                            else if (conn.Direction.Equals(new Vector3D(0, 0, 1)) && cowlStub1 == 2)
                            {
                                stub2 = conn;
                                stub2ConnList.Add(conn);

                            }
                            else
                            {
                                // Non-upward stubs are collected only for two-connection cowls.
                                // The single-connection path passes the whole connectionStubList
                                // to one stub instead.
                                if (cowlConnectionCount == 2)
                                    sideConnList.Add(conn);

                            }
                        }

                        // Each side stub joins the group of the nearer upward stub, and a tie goes
                        // to stub2. For example, distances of 40 to stub1 and 60 to stub2 put the
                        // side stub in stub1's group.
                        foreach (BelviLixConnectionStub conn in sideConnList)
                        {
                            double distToStub1 = ACADUtils.CalculateDistance(conn.Position, stub1.Position);
                            double distToStub2 = ACADUtils.CalculateDistance(conn.Position, stub2.Position);

                            if (distToStub1 < distToStub2)
                                stub1ConnList.Add(conn);
                            else
                                stub2ConnList.Add(conn);
                        }
                    }

                    // These fallback reference values apply unless the curve exists and both its
                    // flow and pressure references are positive.
                    double Q_ref = 5000, DP_ref = 0.00001;
                    if (dpCurveAttribute != null && dpCurveAttribute.FlowRef > 0 && dpCurveAttribute.DpRef > 0)
                    {
                        Q_ref = dpCurveAttribute.FlowRef;
                        DP_ref = dpCurveAttribute.DpRef;
                    }

                    List<double> attenuationValues = qpdManager.GetAttenuationAttribute();
                    string systemId = roofCowl.IncludesExhaustDevice ? roofCowl.ExhaustSystemID : roofCowl.OutdoorSystemID;
                    // The system type follows the same exhaust-or-outdoor choice as systemId.
                    int airDeviceSysType = roofCowl.IncludesExhaustDevice ? (int)MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST : (int)MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR;

                    string stub1Handle = string.Empty, stub2Handle = string.Empty;

                    int belviLixVersion = magiComUtils.GetVersion();
                    // GetVersion returns numbers in the yyyymm00 form, so only builds numbered
                    // 20200800 or higher register the device in the project and link the stubs to
                    // it.
                    bool linkStubsToProduct = belviLixVersion >= 20200800;
                    if (linkStubsToProduct)
                        magiComUtils.AddDeviceToBelviLixProject(CustomerSpecificData.QpdDBFilename, "dOtherComponentType", "PLUGIN", roofCowl.Inlet.ID, roofCowl.Inlet.Variant.ID);

                    // Both stubs use the same system, system type, reference values and
                    // attenuation, and differ only in their connection group.
                    if (cowlConnectionCount == 2)
                    {
                        stub1Handle = magiComUtils.CreateConnectionStub("Component", inletHandle, stub1ConnList, Convert.ToInt32(systemId), airDeviceSysType, string.Empty, 0.0, 0.0, Q_ref, DP_ref, 0.0, null, attenuationValues);
                        stub2Handle = magiComUtils.CreateConnectionStub("Component", inletHandle, stub2ConnList, Convert.ToInt32(systemId), airDeviceSysType, string.Empty, 0.0, 0.0, Q_ref, DP_ref, 0.0, null, attenuationValues);
                        if (linkStubsToProduct)
                        {
                            magiComUtils.LinkStubToProduct(stub1Handle, roofCowl.Inlet.ID, roofCowl.Inlet.Variant.ID, "AXW");
                            magiComUtils.LinkStubToProduct(stub2Handle, roofCowl.Inlet.ID, roofCowl.Inlet.Variant.ID, "AXW");
                        }
                    }
                    else
                    {
                        stub1Handle = magiComUtils.CreateConnectionStub("Component", inletHandle, connectionStubList, Convert.ToInt32(systemId), airDeviceSysType, string.Empty, 0.0, 0.0, Q_ref, DP_ref, 0.0, null, attenuationValues);
                        if (linkStubsToProduct)
                            magiComUtils.LinkStubToProduct(stub1Handle, roofCowl.Inlet.ID, roofCowl.Inlet.Variant.ID, "AXW");
                    }


                    // Continues once stub1Handle is non-empty. stub2Handle is added to the list
                    // only after the first duct has been created.
                    if (stub1Handle != string.Empty || (cowlConnectionCount == 2 && stub1Handle != string.Empty && stub2Handle != string.Empty))
                    {
                        list.Add(stub1Handle);

                        MagiProjDuctSerie defaultDuctSerie = null;
                        // The duct series is chosen from the cowl's first connection: shape 0
                        // passes its diameter, and any other shape passes its width.
                        if (GetSuitableDuctSerie(cowlConnData.ShapeId, cowlConnData.ShapeId == 0 ? cowlConnData.Diameter : cowlConnData.Width,
                            cowlConnData.Height, ref defaultDuctSerie))
                        {

                            // Runs from the cowl's first connection to stub1. A round stub
                            // (ShapeID 0) passes its diameter with height 0, while other shapes
                            // pass width and height.
                            string duct1Handle = magiComUtils.CreateDuct(cowlHandle,
                                cowlConnData.Position, stub1Handle, stub1.Position,
                                roofCowl.IncludesExhaustDevice ? roofCowl.ExhaustSystemID : roofCowl.OutdoorSystemID,
                                -1,
                                cowlConnData.Direction, cowlConnData.Normal, defaultDuctSerie.ID,
                                stub1.ShapeID == 0,
                                stub1.ShapeID == 0 ? stub1.Diameter : stub1.Width, stub1.ShapeID == 0 ? 0 : stub1.Height,
                                0, false);

                            if (duct1Handle != string.Empty)
                            {
                                list.Add(duct1Handle);
                                if (cowlConnectionCount == 2)
                                {
                                    list.Add(stub2Handle);
                                    // Starts at the second cowl connection but reuses the first
                                    // connection's direction, normal and duct series.
                                    string duct2Handle = magiComUtils.CreateDuct(cowlHandle,
                                        cowlConnectionPos, stub2Handle, stub2.Position,
                                        roofCowl.IncludesExhaustDevice ? roofCowl.ExhaustSystemID : roofCowl.OutdoorSystemID,
                                        -1,
                                        cowlConnData.Direction, cowlConnData.Normal, defaultDuctSerie.ID,
                                        stub2.ShapeID == 0,
                                        stub2.ShapeID == 0 ? stub2.Diameter : stub2.Width, stub2.ShapeID == 0 ? 0 : stub2.Height,
                                        0, false);

                                    if (duct2Handle != string.Empty)
                                    {
                                        list.Add(duct2Handle);
                                        return true;
                                    }
                                }
                                else
                                    return true;

                            }

                        }

                    }

                }

            }

            // Reached by every path that did not complete both the stubs and the ducts.
            return false;
        }

        /// <summary>
        /// For a combination cowl, exhaust-type stubs are joined to the hood's first connection and
        /// outdoor-type stubs to the part named by extraConnectionHandle. The whole creation runs
        /// inside a try, and any exception ends in a false return. As in CreateRoofInlet, handles
        /// added before a failure remain in the list.
        /// </summary>
        public bool CreateRoofInletForCombinationCowl(AirDevicePackage roofCowl, string hoodHandle, ref AcadHandlesList list, string extraConnectionHandle = "")
        {
            // A larger offset than the single-cowl path. It places both the inlet and the vertical
            // stubs 5 units below their connections.
            int INLET_OFFSET = 5;

            string cowlPcode = roofCowl.Inlet.GetAirDeviceProductCodeAll();
            string cowlVarPcode = roofCowl.Inlet.Variant.GetAirDeviceProductCodeAll();
            roofCowl.Inlet.ID = qpdManager.FindRecordIDWithProductCode(cowlPcode, roofCowl.Inlet.Class, false, CustomerSpecificData.QPDExcludeApplicationValue);
            roofCowl.Inlet.Variant.ID = qpdManager.FindRecordIDWithProductCode(cowlVarPcode, roofCowl.Inlet.Class, true, "");

            try
            {
                //Generate custom object with geometry
                MemoryStream qmodelStream = qpdManager.GetQmodelStreamForRecord(5724225, roofCowl.Inlet.ID);

                if (qpdManager.FetchEqualRec(5724225, roofCowl.Inlet.Variant.ID))
                {
                    string geometryAttribute = qpdManager.GetStringAttribute(1507);
                    List<BelviLixConnectionStub> connectionStubList = ventilationService.GetPartConnections(ref qmodelStream, geometryAttribute, roofCowl.Devices[0].Class, 0, 1000);
                    Point3D hoodPosition = magiComUtils.GetPartAttribute<Point3D>(hoodHandle, "/part/position/wcs");
                    // The extra connection's position is read unconditionally and later decides
                    // each stub's system type.
                    Point3D extraConnectionPosition = magiComUtils.GetPartAttribute<Point3D>(extraConnectionHandle, "/part/position/wcs");

                    PartConnectionData hoodConnData = magiComUtils.GetPartConnectionData(hoodHandle, 0);

                    Vector3D inletDirDrw = new Vector3D(0, 0, -1);
                    // Direction and normal are fixed here rather than taken from the hood, and the
                    // fixed direction is also used for the stub rotation.
                    Vector3D inletNromDrw = new Vector3D(1, 0, 0);

                    Point3D inletPos = new Point3D(hoodPosition.X, hoodPosition.Y, hoodConnData.Position.Z - INLET_OFFSET);

                    //Geometry connections
                    List<BelviLixConnectionStub> stub1ConnList = new List<BelviLixConnectionStub>();
                    List<BelviLixConnectionStub> stub2ConnList = new List<BelviLixConnectionStub>();

                    double flowReference = 0.0;
                    double dpReference = 0.0;
                    int shapeId = 0;
                    if (qpdManager.GetConnectionInfoFromAirDeviceDimData(ref shapeId, ref flowReference, ref dpReference))
                    {

                        foreach (BelviLixConnectionStub conn in connectionStubList)
                        {
                            // Because a non-null outdoor position is passed, each stub is classed
                            // as exhaust or outdoor by whichever of the two connections is nearer.
                            UpdateInletConnectionData(conn, hoodConnData, extraConnectionPosition, inletDirDrw, inletPos, INLET_OFFSET, flowReference, dpReference, shapeId);

                            // Groups the stubs by system type rather than by direction.
                            if (conn.SysType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST)
                                stub1ConnList.Add(conn);
                            else
                                stub2ConnList.Add(conn);


                        }

                    }

                    // Always placed on the exhaust system, whatever IncludesExhaustDevice says.
                    string inletHandle = magiComUtils.CreateCustomObject(roofCowl.ExhaustSystemID, inletPos, inletDirDrw, inletNromDrw, "Roof inlet", cowlVarPcode, "0");
                    list.Add(inletHandle);
                    magiComUtils.SetGeometryForCustomObject_QModel(inletHandle, qmodelStream, geometryAttribute);

                    // The same fallback reference values as in CreateRoofInlet.
                    double Q_ref = 5000, DP_ref = 0.00001;
                    DpCurve dpCurveAttribute = qpdManager.GetDpCurveAttribute();
                    if (dpCurveAttribute != null && dpCurveAttribute.FlowRef > 0 && dpCurveAttribute.DpRef > 0)
                    {
                        Q_ref = dpCurveAttribute.FlowRef;
                        DP_ref = dpCurveAttribute.DpRef;
                    }

                    List<double> attenuationValues = qpdManager.GetAttenuationAttribute();
                    int exhaustSystemId = Convert.ToInt32(roofCowl.ExhaustSystemID);
                    int outdoorSystemId = Convert.ToInt32(roofCowl.OutdoorSystemID);

                    int belviLixVersion = magiComUtils.GetVersion();
                    bool linkStubsToProduct = belviLixVersion >= 20200800;
                    if (linkStubsToProduct)
                        magiComUtils.AddDeviceToBelviLixProject(CustomerSpecificData.QpdDBFilename, "dOtherComponentType", "PLUGIN", roofCowl.Inlet.ID, roofCowl.Inlet.Variant.ID);

                    // Each stub takes its system type from the first entry of its group. An empty
                    // group throws here, and the catch turns that into false.
                    string stub1Handle = magiComUtils.CreateConnectionStub("Component", inletHandle, stub1ConnList, exhaustSystemId, (int)stub1ConnList[0].SysType, string.Empty, 0.0, 0.0, Q_ref, DP_ref, 0.0, null, attenuationValues);
                    string stub2Handle = magiComUtils.CreateConnectionStub("Component", inletHandle, stub2ConnList, outdoorSystemId, (int)stub2ConnList[0].SysType, string.Empty, 0.0, 0.0, Q_ref, DP_ref, 0.0, null, attenuationValues);

                    if (stub1Handle != string.Empty && stub2Handle != string.Empty)
                    {
                        list.Add(stub1Handle);
                        list.Add(stub2Handle);

                        if (linkStubsToProduct)
                        {
                            magiComUtils.LinkStubToProduct(stub1Handle, roofCowl.Inlet.ID, roofCowl.Inlet.Variant.ID, "AXW");
                            magiComUtils.LinkStubToProduct(stub2Handle, roofCowl.Inlet.ID, roofCowl.Inlet.Variant.ID, "AXW");
                        }

                        // Find returns the first upward stub in each group; its position is where
                        // that group's duct ends.
                        BelviLixConnectionStub stub1 = stub1ConnList.Find(conn => conn.Direction.Equals(new Vector3D(0, 0, 1)));
                        BelviLixConnectionStub stub2 = stub2ConnList.Find(conn => conn.Direction.Equals(new Vector3D(0, 0, 1)));
                        MagiProjDuctSerie defaultDuctSerie = null;
                        // Here the series is chosen from the first stub in the model's list rather
                        // than from the hood connection.
                        if (GetSuitableDuctSerie(connectionStubList[0].ShapeID, connectionStubList[0].ShapeID == 0 ? connectionStubList[0].Diameter : connectionStubList[0].Width, connectionStubList[0].Height, ref defaultDuctSerie))
                        {
                            string duct1Handle = magiComUtils.CreateDuct(hoodHandle,
                            hoodConnData.Position, stub1Handle, stub1.Position,
                            roofCowl.ExhaustSystemID,
                            -1,
                            hoodConnData.Direction, hoodConnData.Normal, defaultDuctSerie.ID,
                            stub1.ShapeID == 0,
                            stub1.ShapeID == 0 ? stub1.Diameter : stub1.Width, stub1.ShapeID == 0 ? 0 : stub1.Height,
                            0, false);

                            // Starts at the extra connection but takes its direction and normal
                            // from the hood's first connection.
                            string duct2Handle = magiComUtils.CreateDuct(extraConnectionHandle,
                                extraConnectionPosition, stub2Handle, stub2.Position,
                                roofCowl.OutdoorSystemID,
                                -1,
                                hoodConnData.Direction, hoodConnData.Normal, defaultDuctSerie.ID,
                                stub2.ShapeID == 0,
                                stub2.ShapeID == 0 ? stub2.Diameter : stub2.Width, stub2.ShapeID == 0 ? 0 : stub2.Height,
                                0, false);

                            // Both ducts must exist before either one is listed.
                            if (duct1Handle != string.Empty && duct2Handle != string.Empty)
                            {
                                list.Add(duct1Handle);
                                list.Add(duct2Handle);

                                return true;
                            }

                        }

                    }

                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Asks the ventilation service for the first series that matches the shape and size. When
        /// none is found, the service's message is shown in a blocking message box and the result
        /// is false. When a series matches but lacks the size, the size is added to it, and a
        /// negative result from that call counts as failure.
        /// </summary>
        private bool GetSuitableDuctSerie(int shapeId, double widthOrDiameter, double height, ref MagiProjDuctSerie serie)
        {
            string message = string.Empty;
            bool shouldAddSize = false;
            serie = ventilationService.GetFirstMatchingDuctSerie(ref message, ref shouldAddSize, shapeId, widthOrDiameter, height);
            if (serie == null)
            {
                MessageBox.Show(message, CustomerSpecificData.GetApplicationNameVersion());
                return false;
            }

            if (shouldAddSize)
            {
                string sizeName = string.Empty;
                // Shape 1 gets a "width x height" name, for example 400 and 200 give "400x200".
                // Any other shape uses the single dimension, for example "250".
                sizeName = shapeId == 1 ? string.Format("{0}x{1}", widthOrDiameter, height) : string.Format("{0}", widthOrDiameter);

                if (magiComUtils.AddDuctSizeToDuctSerie(serie.ID, sizeName, "1", "0", "15") < 0)
                {
                    MessageBox.Show("Failed to add required duct size to serie.", CustomerSpecificData.GetApplicationNameVersion());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rotates each stub about the Y axis by the angle between the X axis and the inlet
        /// direction, then places it. Upward stubs copy the cowl connection's shape and size, while
        /// all others use the dimension data. A dim2 of 0 means a round stub with diameter dim1,
        /// and otherwise dim1 is the width and dim2 the height.
        /// </summary>
        private void UpdateInletConnectionData(BelviLixConnectionStub conn, PartConnectionData cowlConnData,
            Point3D? outdoorConnPos, Vector3D inletDirDrw, Point3D inletPos, int inletDist,
            double dim1, double dim2, int shapeID)
        {
            //Correct conn stub data regarding to stub direction
            double inletDirectionAngle = ACADUtils.GetAngle(new Vector3D(1, 0, 0), inletDirDrw);
            conn.Direction = ACADUtils.RotateVector(conn.Direction, inletDirectionAngle, new Vector3D(0, 1, 0));
            // Rounding to whole numbers clears floating-point noise from the rotation, for example
            // 0.9999999 becomes 1. This is what lets the exact equality tests against (0, 0, 1)
            // succeed.
            conn.Direction = new Vector3D(Math.Round(conn.Direction.X, 0), Math.Round(conn.Direction.Y, 0), Math.Round(conn.Direction.Z, 0));
            // Every stub takes the cowl connection's normal, whatever its direction.
            conn.Normal = cowlConnData.Normal;

            CalculateInletConnPosition(conn, inletDist, cowlConnData.Position, outdoorConnPos, inletPos, inletDirectionAngle);

            if (cowlConnData != null && conn.Direction.Equals(new Vector3D(0, 0, 1)))
            {
                conn.ShapeID = cowlConnData.ShapeId;
                conn.Diameter = cowlConnData.Diameter;
                conn.Height = cowlConnData.Height;
                conn.Width = cowlConnData.Width;
            }
            else
            {
                conn.ShapeID = shapeID;
                // A round stub leaves Width and Height untouched, and a rectangular one leaves
                // Diameter untouched.
                if (dim2 == 0)
                    conn.Diameter = dim1;
                else
                {
                    conn.Height = dim2;
                    conn.Width = dim1;
                }
            }

        }

        /// <summary>
        /// Applies the same Y-axis rotation to the stub position. An upward stub is then moved to
        /// lie exactly under its system's cowl connection, inletDistance below it. Any other stub
        /// has only its Z offset by the inlet's Z. For example, with the exhaust connection at (10,
        /// 20, 300) and a distance of 2, an upward exhaust stub lands at (10, 20, 298), and a side
        /// stub with rotated Z 50 under an inlet at Z 298 gets Z 348.
        /// </summary>
        private void CalculateInletConnPosition(BelviLixConnectionStub conn, int inletDistance, Point3D cowlConnPos,
            Point3D? outdoorConnPos, Point3D inletPos, double angle)
        {
            Vector3D distance = new Vector3D();
            Vector3D rotatedStubPosition = ACADUtils.RotateVector(new Vector3D(conn.Position.X, conn.Position.Y, conn.Position.Z), angle, new Vector3D(0, 1, 0));
            conn.Position = new Point3D(rotatedStubPosition.X, rotatedStubPosition.Y, rotatedStubPosition.Z);

            //Only for Vertical connections
            conn.SysType = DetermineSystemTypeForInletConnection(conn, cowlConnPos, outdoorConnPos);
            // The system type is set for every stub before this check, so side stubs carry one as
            // well.
            if (conn.Direction.Equals(new Vector3D(0, 0, 1)))
            {
                if (conn.SysType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST)
                    distance = new Vector3D(cowlConnPos.X - conn.Position.X, cowlConnPos.Y - conn.Position.Y, cowlConnPos.Z - inletDistance - conn.Position.Z);
                else
                {
                    // An outdoor type is returned only when outdoorConnPos is non-null, so Value
                    // is present here.
                    Point3D postProposedCoordinates = outdoorConnPos.Value;
                    distance = new Vector3D(postProposedCoordinates.X - conn.Position.X, postProposedCoordinates.Y - conn.Position.Y, postProposedCoordinates.Z - inletDistance - conn.Position.Z);
                }

                conn.Position = ACADUtils.MovePointByVector(conn.Position, distance);
            }
            else //Horizontal connection
                conn.Position = new Point3D(conn.Position.X, conn.Position.Y, inletPos.Z + conn.Position.Z);
        }

        /// <summary>
        /// With no outdoor position every stub is exhaust. Otherwise the nearer connection wins and
        /// a tie goes to exhaust. For example, 30 to the outdoor connection and 50 to the exhaust
        /// one gives outdoor.
        /// </summary>
        private MagiDefines.EWA_SystemType DetermineSystemTypeForInletConnection(BelviLixConnectionStub conn, Point3D cowlExhaustConnPos, Point3D? cowlOutdoorConnPos)
        {
            //Connection system type: get the closest system to exhaust default system: exhaust OR outdoor
            if (cowlOutdoorConnPos == null)
                return MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST;

            double distToOutdoorSys = ACADUtils.CalculateDistance(conn.Position, cowlOutdoorConnPos.Value);
            double distToExhaustSys = ACADUtils.CalculateDistance(conn.Position, cowlExhaustConnPos);
            return distToOutdoorSys < distToExhaustSys ? MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR : MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST;
        }
    }
}

/*
 * Wraps AutoCAD editor prompts, drawing-database edits and coordinate conversions behind static
 * helpers that trade in WPF Point3D/Vector3D/Matrix3D values and hexadecimal handle strings.
 * Methods that touch the drawing lock the active document, run one transaction, and either commit
 * their change or abort when they only read. Objects are identified between calls by
 * Handle.ToString() strings, which GetObjectId parses back, so InsertDxfBlock's result can feed
 * InsertBlockToDrawing. MeasureDistance and Editor_PointMonitor share the static tracked-point
 * fields during a distance prompt, and InsertDxfBlock saves the UCS into zmCurrentUCS, which
 * RestoreCurrentCoordinateSystem later reapplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Geometry;
using Colors = Autodesk.AutoCAD.Colors;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    /// <summary>
    /// Stateless apart from the three static fields mTrackedPoint, mTrackPoint and zmCurrentUCS, so
    /// every member is called through the type and any state is shared by all callers.
    /// </summary>
    public class ACADUtils
    {

        /// <summary>
        /// Prompts for a point in the active document and converts the AutoCAD Point3d into a WPF
        /// Point3D, keeping X, Y and Z unchanged.
        /// </summary>
        public static Point3D AcquirePoint(string text)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;

                PromptPointResult ppr;
                PromptPointOptions ppo = new PromptPointOptions("");
                // The leading newline puts the prompt text on a fresh command-line line.
                ppo.Message = "\n" + text;
                ppr = doc.Editor.GetPoint(ppo);

                Autodesk.AutoCAD.Geometry.Point3d acadPoint = ppr.Value;

                return new Point3D(ppr.Value.X, ppr.Value.Y, ppr.Value.Z);
            }
            catch (System.Exception ex)
            {
                ApplicationException exc = new ApplicationException(ex.Message);
            }
            // Reached only when an exception was caught above; that exception is not rethrown, so
            // callers get the origin instead.
            return new Point3D(0, 0, 0);
        }

        /// <summary>
        /// Places a reference to an existing block definition, named by its hex handle, into model
        /// space at insertPos and returns the new reference's hex handle.
        /// </summary>
        public static string InsertBlockToDrawing(Point3d insertPos, string blockHandle)
        {
            // An unknown handle yields a null ObjectId here, whereas a string that is not
            // hexadecimal throws FormatException before any lock is taken.
            ObjectId oid = GetObjectId(blockHandle);

            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = AcApp.DocumentManager.MdiActiveDocument.Database;
            // Writing to model space from outside a command context needs the document lock; the
            // using block releases it after the transaction ends.
            DocumentLock loc = AcApp.DocumentManager.MdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);

            using (loc)
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    ObjectId acBlkTblId = acCurDb.BlockTableId;
                    BlockTable acBlkTbl = acBlkTblId.GetObject(OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                    // insertPos is handed to the reference unchanged, so it is taken as a WCS
                    // position with no UCS conversion.
                    BlockReference br = new BlockReference(insertPos, oid);
                    acBlkTblRec.AppendEntity(br);
                    acTrans.AddNewlyCreatedDBObject(br, true);
                    acTrans.Commit();
                    // The handle is read after Commit, while the reference is still in scope, and
                    // is the same hex form GetObjectId accepts.
                    Handle hndl = br.Handle;
                    return hndl.ToString();
                }
            }
        }

        /// <summary>
        /// Like AcquirePoint but returns the raw AutoCAD point and reports through the bool whether
        /// the user actually picked a point.
        /// </summary>
        internal static bool AcquirePoint3d(string text, out Point3d point)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;

                PromptPointResult ppr;
                PromptPointOptions ppo = new PromptPointOptions("");
                ppo.Message = "\n" + text;
                ppr = doc.Editor.GetPoint(ppo);

                // Any status other than OK, such as a cancel, falls through to the default point
                // and false.
                if (ppr.Status == PromptStatus.OK)
                {
                    point = ppr.Value;
                    return true;
                }                
            }
            catch (System.Exception ex)
            {
                ApplicationException exc = new ApplicationException(ex.Message);
            }
            // The out parameter has to be assigned on every path, so failures hand back a default
            // point with the false result.
            point = new Point3d();
            return false;
        }

        /// <summary>
        /// Prompts for a distance and returns it, queuing an escape to the command line afterwards;
        /// 0 is returned when an exception is caught.
        /// </summary>
        public static double GetDistance(string text)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;

                PromptDistanceOptions ppo = new PromptDistanceOptions(text + "\n");
                // Registers a hidden but enabled keyword whose global name is a carriage return,
                // so that input can end the prompt with a Keyword status.
                ppo.Keywords.Add("\r", "", "", false, true);
                PromptDoubleResult pdr = doc.Editor.GetDistance(ppo);

                // Queued before the return regardless of the prompt's status.
                CancelCommand();

                return pdr.Value;
            }
            catch (System.Exception ex)
            {
                ApplicationException exc = new ApplicationException(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Latest raw cursor position, in WCS, written by Editor_PointMonitor while
        /// MeasureDistance's distance prompt is open.
        /// </summary>
        private static Point3d mTrackedPoint;
        /// <summary>
        /// Private and only ever assigned false in this class, so the guard in Editor_PointMonitor
        /// always passes.
        /// </summary>
        private static bool mTrackPoint = false;

        /// <summary>
        /// Point-monitor handler that MeasureDistance subscribes for the length of its prompts; it
        /// copies the cursor's raw point into mTrackedPoint on each event.
        /// </summary>
        public static void Editor_PointMonitor(object sender, PointMonitorEventArgs e)
        {
            if (!mTrackPoint)
            {
                mTrackedPoint = e.Context.RawPoint;
                mTrackPoint = false;
            }
        }

        /// <summary>
        /// Asks for a start point, then for a distance from it, and returns the start and the
        /// start-to-cursor vector through the ref parameters, both in UCS coordinates.
        /// </summary>
        public static bool MeasureDistance(string text, ref Point3D startPoint, ref Vector3D vector)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
            bool retVal = true;

            try
            {
                mTrackPoint = false;
                // Subscribed before the first prompt, so mTrackedPoint keeps tracking the cursor
                // through both prompts and still holds the last cursor position when GetDistance
                // returns.
                doc.Editor.PointMonitor += new Autodesk.AutoCAD.EditorInput.PointMonitorEventHandler(Editor_PointMonitor);

                Point3d acquiredPoint;             
                retVal = AcquirePoint3d(text, out acquiredPoint);
                if (retVal)
                {
                    // The start point is flattened onto Z = 0 before it serves as the rubber-band
                    // base point and as the vector origin.
                    acquiredPoint = new Point3d(acquiredPoint.X, acquiredPoint.Y, 0.0);
                    PromptDistanceOptions ppo = new PromptDistanceOptions("");
                    // With UseBasePoint set, AutoCAD draws a rubber-band line from the start point
                    // while the second point is chosen.
                    ppo.BasePoint = acquiredPoint;
                    ppo.UseBasePoint = true;
                    ppo.Keywords.Add("\r", "", "", false, true);
                    PromptDoubleResult pdr = doc.Editor.GetDistance(ppo);
             
                    // During getDistance, Editor.PointMonitor event occurs. This event save the latest location of the cursor (mTrackedPoint)
                    if (pdr.Status == PromptStatus.OK || pdr.Status == PromptStatus.Keyword)
                    {                       
                        // RawPoint is in WCS and GetPoint returns UCS coordinates, so the inverse
                        // UCS matrix moves the cursor into the same system as acquiredPoint before
                        // subtracting.
                        Point3d source = mTrackedPoint.TransformBy(AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());

                        bool isOrthOn = ACADUtils.IsOrthModeOn();
                        

                        // Because acquiredPoint.Z was zeroed, h.Z is the cursor's full UCS Z.
                        Vector3D h = new Vector3D(source.X - acquiredPoint.X, source.Y - acquiredPoint.Y, source.Z - acquiredPoint.Z);
                        // With ortho on, the smaller planar component is zeroed: base (0,0,0) and
                        // cursor (3,5,0) give lengths 3 and 5, so h becomes (0,5,0); on a tie
                        // neither component is cleared.
                        if (isOrthOn)
                        {
                            // Trying if current leg is more of a horizontal or vertical leg -> force this leg to be horizontal or vertical            
                            double horizontalL = new Vector2d(source.X - acquiredPoint.X, 0).Length;
                            double verticalL = new Vector2d(0, source.Y - acquiredPoint.Y).Length;               
                            if (horizontalL < verticalL)
                                h.X = 0;
                            else if (verticalL < horizontalL)
                                h.Y = 0;        
                        }
                        // The ref parameters are written only on success; on any other path the
                        // caller's values stay as they were.
                        vector = h;
                        startPoint = ACADUtils.AcadPointToDotNetPoint(acquiredPoint);                
                        retVal = true;
                    }
                    else
                    {
                        retVal = false;
                    }                    
                }              
            }
            catch (System.Exception ex)
            {
                ApplicationException exc = new ApplicationException(ex.Message);
            }
            // A freshly created delegate for the same static method compares equal to the
            // subscribed one, so this removes the earlier subscription on every exit path that
            // reaches it.
            doc.Editor.PointMonitor -= new Autodesk.AutoCAD.EditorInput.PointMonitorEventHandler(Editor_PointMonitor);

            // A failed or cancelled measurement also queues escapes to end whatever command is
            // running.
            if(!retVal)
                CancelCommand();

            return retVal;
        }

        /// <summary>
        /// Euclidean distance; (0,0,0) and (3,4,0) give sqrt(9+16+0) = 5. Math.Abs has no effect on
        /// the squares.
        /// </summary>
        public static double CalculateDistance(Point3D point1, Point3D point2)
        {
            return Math.Sqrt(Math.Pow((Math.Abs(point1.X - point2.X)), 2) + Math.Pow(Math.Abs(point1.Y - point2.Y), 2) + Math.Pow((Math.Abs(point1.Z - point2.Z)), 2));
        }

        /// <summary>
        /// Runs an on-screen selection and returns the hex handles of the selected entities, with
        /// the outcome in retVal; bSingleOnly limits it to one pick.
        /// </summary>
        public static AcadHandlesList SelectObjects(string prompt, ref SelectObjectsRetVal retVal, bool bSingleOnly)
        {
            AcadHandlesList handleList = new AcadHandlesList();
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;

                DocumentLock loc = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);
                using (loc)
                {
                    using (Transaction trans = doc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            // SingleOnly ends the prompt after one selection, and
                            // SinglePickInSpace makes a pick in empty space end it too rather than
                            // start a window.
                            PromptSelectionOptions pso = new PromptSelectionOptions();
                            pso.SingleOnly = bSingleOnly;
                            pso.SinglePickInSpace = bSingleOnly;
                            pso.MessageForAdding = prompt;
                            PromptSelectionResult pr = doc.Editor.GetSelection(pso);

                            // Only an OK status fills the list; for the other statuses the list
                            // stays empty.
                            if (pr.Status == PromptStatus.OK)
                            {
                                foreach (Autodesk.AutoCAD.EditorInput.SelectedObject acSelObj in pr.Value)
                                {                                   
                                    if (acSelObj != null)
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.Entity ent = trans.GetObject(acSelObj.ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                        if (ent != null)
                                        {
                                            // Handle.ToString() gives the hexadecimal form that
                                            // GetObjectId parses back.
                                            handleList.Add(ent.Handle.ToString());
                                        }
                                    }
                                }
                                retVal = SelectObjectsRetVal.OK;
                            }
                            else if(pr.Status == PromptStatus.Cancel)
                            {
                                retVal = SelectObjectsRetVal.Cancelled;
                            }
                            else if (pr.Status == PromptStatus.Error)
                            {
                                retVal = SelectObjectsRetVal.Error;
                            }
                            else
                            {
                                // Any status other than OK, Cancel or Error is also reported as
                                // OK, with an empty list.
                                retVal = SelectObjectsRetVal.OK;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // transaction clean up
                            trans.Abort();
                            ApplicationException exc = new ApplicationException(ex.Message);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ApplicationException exc = new ApplicationException(ex.Message);
            }
            return handleList;
        }

        /// <summary>
        /// Sends two ESC characters; SendStringToExecute queues them to run when the command line
        /// is next idle instead of running them at once.
        /// </summary>
        public static void CancelCommand()
        {
            AcApp.DocumentManager.MdiActiveDocument.SendStringToExecute("\x1B\x1B", false, false, false);
        }


        /// <summary>
        /// Adds a line to model space whose end points are taken as UCS coordinates and returns its
        /// hex handle, or an empty string on failure.
        /// </summary>
        public static string AddLine(Point3D startPoint, Point3D endPoint)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
                DocumentLock loc = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);
              
                using (loc)
                {
                    using (Transaction trans = doc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockTable bt = trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;

                            //Open the ModelSpace table for write
                            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace],
                                OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                            //Create and add the line with the supplied points
                            Line l = new Line(new Point3d(startPoint.X, startPoint.Y, startPoint.Z), new Point3d(endPoint.X, endPoint.Y, endPoint.Z));
                            // CurrentUserCoordinateSystem maps UCS to WCS, so this moves both end
                            // points into WCS before the line is stored.
                            l.TransformBy(doc.Editor.CurrentUserCoordinateSystem);

                            ObjectId oid = btr.AppendEntity(l);

                            trans.AddNewlyCreatedDBObject(l, true);
                            trans.Commit();

                            Handle hndl = oid.Handle;
                            return hndl.ToString();
                        }
                        catch (System.Exception ex)
                        {
                             // transaction clean up
                            trans.Abort();
                            ApplicationException exc = new ApplicationException(ex.Message);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                ApplicationException exc = new ApplicationException(e.Message);
            }
            // Reached only after an exception, since the success path returns from inside the
            // transaction.
            return "";
        }

        /// <summary>
        /// Builds an arrow as two 3D solids, a shaft cylinder and a head cone, and appends them to
        /// entities without adding them to any database; direction and normal fix its orientation.
        /// </summary>
        public static void CreateArrow(ref List<Autodesk.AutoCAD.DatabaseServices.Entity> entities, Point3D start_pt, Vector3D arrow_direction, Vector3D arrow_normal, double length, int color, bool mirror)
        {
            // For length 10: cone_length = cone_radius = 2, cylinder_length = 10 - 4 = 6,
            // cylinder_radius = 2/3.
            double cone_length = length / 5;
            double cone_radius = cone_length;
            double cylinder_length = length - cone_length * 2;
            double cylinder_radius = cone_radius / 3;
            
            // Unmirrored, the shaft begins two cone lengths along the direction, e.g. start +
            // 4·direction for length 10.
            Point3D arrow_start = new Point3D(start_pt.X + arrow_direction.X * cone_length * 2, start_pt.Y + arrow_direction.Y * cone_length * 2, start_pt.Z + arrow_direction.Z * cone_length * 2);
            // Mirrored, the arrow begins at start + length·direction and points back toward
            // start_pt; Vector3D is a struct, so negating it does not reach the caller.
            if (mirror)
            {
                Point3D dif = new Point3D(arrow_direction.X * length, arrow_direction.Y * length, arrow_direction.Z * length);

                arrow_start= new Point3D(start_pt.X + dif.X, start_pt.Y + dif.Y, start_pt.Z + dif.Z);
                arrow_direction.X = -arrow_direction.X;
                arrow_direction.Y = -arrow_direction.Y;
                arrow_direction.Z = -arrow_direction.Z;
            }

            Autodesk.AutoCAD.DatabaseServices.Solid3d cone = new Autodesk.AutoCAD.DatabaseServices.Solid3d();
            Autodesk.AutoCAD.DatabaseServices.Solid3d cylinder = new Autodesk.AutoCAD.DatabaseServices.Solid3d();

            // A frustum with top radius 0 is a cone of height cone_length; the cylinder below has
            // equal bottom and top radii.
            cone.CreateFrustum(cone_length, cone_radius, cone_radius, 0);
            // CreateFrustum builds each solid about its origin along its own Z axis, which the
            // alignments below map onto arrow_direction.
            cylinder.CreateFrustum(cylinder_length, cylinder_radius, cylinder_radius, cylinder_radius);

            cylinder.ColorIndex = color;
            cone.ColorIndex = color;
            // Solid Z goes to arrow_direction and solid X to arrow_normal; the shaft's centre goes
            // halfway along it, e.g. arrow_start + 3·direction for length 10.
            cylinder.TransformBy(dotNetMatrixToAcadMatrix(AlignCoordinateSystem(new Point3D(0, 0, 0), new Vector3D(0, 0, 1), new Vector3D(1, 0, 0), MovePointByVector(arrow_start, arrow_direction * cylinder_length / 2), arrow_direction, arrow_normal)));
            // The cone's centre is placed at the far end of the shaft, arrow_start +
            // cylinder_length·direction.
            cone.TransformBy(dotNetMatrixToAcadMatrix(AlignCoordinateSystem(new Point3D(0, 0, 0), new Vector3D(0, 0, 1), new Vector3D(1, 0, 0), MovePointByVector(arrow_start, arrow_direction * cylinder_length), arrow_direction, arrow_normal)));

            entities.Add(cylinder);
            entities.Add(cone);

        }

        /// <summary>
        /// Reads a DXF file into a temporary database and copies it into the active drawing as a
        /// block definition called BlockName, returning that definition's hex handle or an empty
        /// string.
        /// </summary>
        public static string InsertDxfBlock(string DxfFileName, string BlockName)
        {
            // The UCS is saved first and put back at the end, and the saved matrix stays in
            // zmCurrentUCS for RestoreCurrentCoordinateSystem.
            zmCurrentUCS = AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            string newBlockHandle = "";
            // A missing file returns before the UCS restore below, though zmCurrentUCS has already
            // been overwritten.
            if (!File.Exists(DxfFileName))
            {
                return string.Empty;
            }

            try
            {
                Autodesk.AutoCAD.DatabaseServices.Database destDb = AcApp.DocumentManager.MdiActiveDocument.Database;

                // An empty database, with no default objects, that is disposed once its contents
                // have been copied.
                using (Autodesk.AutoCAD.DatabaseServices.Database sourceDb = new Autodesk.AutoCAD.DatabaseServices.Database(false, false))
                {
                    // We open the target DXF file
                    sourceDb.DxfIn(DxfFileName, System.IO.Path.GetTempPath() + "\\InsertDxfBlock.log" );
                    // Insert with preserveSourceDatabase true copies the whole source database in
                    // as one block table record and returns that record's id.
                    ObjectId blkId = destDb.Insert(BlockName, sourceDb, true);
                    
                    if (!blkId.IsNull && blkId.IsValid)
                    {
                        newBlockHandle = blkId.Handle.ToString();
                    }
                }
            }
            catch (System.Exception e)
            {
                ApplicationException exc = new ApplicationException(e.Message);
            }
            // Runs after both success and a caught exception.
            AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem = zmCurrentUCS;
            return newBlockHandle;
        }

        /// <summary>
        /// Turns a DXF path into a block name: the symbol name is taken from the file name with its
        /// dxf extension, then characters not allowed in a symbol name are repaired.
        /// </summary>
        public static string GetSafeBlockNameFromDxfFileName(string dxf_file_name)
        {
            return Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.RepairSymbolName(Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetSymbolNameFromPathName(dxf_file_name, "dxf"), false);
        }

        /// <summary>
        /// Looks up a block definition by name and returns its hex handle, or an empty string when
        /// there is no such block.
        /// </summary>
        public static string FindBlockByName(string BlockName)
        {
            string handle = string.Empty;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = AcApp.DocumentManager.MdiActiveDocument.Database;
            DocumentLock loc = AcApp.DocumentManager.MdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);
            using (loc)
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // The final true lets objects on locked layers be opened; erased objects
                        // are not opened.
                        BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;
                        if (acBlkTbl != null)
                        {
                            if (acBlkTbl.Has(BlockName))
                            {
                                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockName], OpenMode.ForRead, false, true) as BlockTableRecord;
                                if (acBlkTblRec != null)
                                {
                                    handle = acBlkTblRec.Handle.ToString();
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ApplicationException exc = new ApplicationException(ex.Message);
                    }
                    finally
                    {
                        acTrans.Abort(); // no transaction to commit
                    }
                }
            }
            return handle;
        }

        /// <summary>
        /// Measures a named block definition by building a temporary reference to it at the WCS
        /// origin; ext_min and ext_max are written only when true is returned.
        /// </summary>
        public static bool GetBlockExtentsBlockByName(string BlockName, ref Point3D ext_min, ref Point3D ext_max)
        {
            bool retVal = false;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = AcApp.DocumentManager.MdiActiveDocument.Database;
            DocumentLock loc = AcApp.DocumentManager.MdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);
            using (loc)
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    try
                    {
                        BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;
                        if (acBlkTbl != null)
                        {
                            if (acBlkTbl.Has(BlockName))
                            {
                                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockName], OpenMode.ForRead, false, true) as BlockTableRecord;

                                if (acBlkTblRec != null)
                                {
                                    // The reference is never added to the database and exists only
                                    // to ask for its extents.
                                    BlockReference blk_ref = new BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(), acBlkTblRec.Id);
                                    if (blk_ref != null)
                                    {
                                        // A block without geometry has no bounds, so the extents
                                        // are left unset and false is returned.
                                        if (blk_ref.Bounds != null)
                                        {
                                            Extents3d bounds = blk_ref.GeometricExtents;
                                            ext_min = new Point3D(bounds.MinPoint.X, bounds.MinPoint.Y, bounds.MinPoint.Z);
                                            ext_max = new Point3D(bounds.MaxPoint.X, bounds.MaxPoint.Y, bounds.MaxPoint.Z);
                                            retVal = true;
                                        }
                                        // Being outside any database, the temporary reference is
                                        // disposed here instead of by the transaction.
                                        blk_ref.Dispose();
                                        blk_ref = null;
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ApplicationException exc = new ApplicationException(ex.Message);
                    }
                    finally
                    {
                        acTrans.Abort(); // no transaction to commit
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the block name of the reference with the given hex handle, or an empty string if
        /// the handle does not resolve to a block reference.
        /// </summary>
        public static string GetBlockNameByBlockReferenceHandle(string block_reference_handle)
        {
            string name = string.Empty;
            DocumentLock loc = AcApp.DocumentManager.MdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);
                      
            using (loc)
            {
                using (Transaction tr = AcApp.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Sits inside the try, so a non-hex handle or one that does not resolve
                        // ends up as the empty name.
                        BlockReference br = tr.GetObject(GetObjectId(block_reference_handle), OpenMode.ForRead) as BlockReference;
                        if (br != null)
                            name = br.Name;
                    }
                    catch (System.Exception ex)
                    {
                        ApplicationException exc = new ApplicationException(ex.Message);
                    }
                    finally
                    {
                        tr.Abort();
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Explodes the reference and every nested reference it produces inside one transaction
        /// that this overload commits.
        /// </summary>
        public static void ExplodeBlock(Database db, ObjectId id, bool erase)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ExplodeBlock(tr, db, id, erase);
                tr.Commit();
            }
        }

        /// <summary>
        /// Recursive worker that runs inside the caller's transaction: it explodes the reference
        /// into its owner space, then explodes any block references the explosion created.
        /// </summary>
        public static void ExplodeBlock(Transaction tr, Database db,
                                ObjectId id, bool erase)
        {
            BlockReference br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
            if (br == null)
                return;

            // Record block reference inserted by the explosion of the innermost ones
            // (so that we can explode them also)

            ObjectIdCollection toExplode = new ObjectIdCollection();

            // Captures each newly appended object that is a block reference, i.e. the nested
            // references that come out of this explosion.
            ObjectEventHandler handler =
                delegate(object s, ObjectEventArgs e)
                {
                    if (e.DBObject is BlockReference)
                    {
                        toExplode.Add(e.DBObject.ObjectId);
                    }
                };

            // Add the event handler
            db.ObjectAppended += handler;

            // Explode the block to the model space (could be modified to explode to another btr)
            br.ExplodeToOwnerSpace();

            // Remove the event handler
            db.ObjectAppended -= handler;

            // The explosion of the inner blocks could take place now. We use recursion here, but
            // it wouldn't work with nested block references of over 1000 levels

            foreach (ObjectId bid in toExplode)
            {
                // The handler was removed before this loop, so deeper explosions cannot add to
                // toExplode while it is being iterated; each level collects into its own list.
                ExplodeBlock(tr, db, bid, erase);
            }
            toExplode.Clear();

            // The original block can be erased now if required
            if (erase)
            {
                // Opened for read above, so the reference is upgraded to write to erase it and
                // then downgraded again.
                br.UpgradeOpen();
                br.Erase();
                br.DowngradeOpen();
            }
        }

        /// <summary>
        /// Erases the entity with the given hex handle; a failed lookup or open is caught and
        /// leaves the drawing unchanged.
        /// </summary>
        public static void RemoveObject(string handle)
        {
            try
            {
                ObjectId oid = GetObjectId(handle);

                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
                DocumentLock loc = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);

                using (loc)
                {
                    using (Transaction trans = doc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            // The direct cast throws if the object is not an Entity, which the
                            // catch below turns into an aborted transaction.
                            Entity block_oid = (Entity)trans.GetObject(oid, OpenMode.ForWrite);

                            block_oid.Erase();

                            trans.Commit();
                        }
                        catch (System.Exception ex)
                        {
                            // transaction clean up
                            trans.Abort();
                            ApplicationException exc = new ApplicationException(ex.Message);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ApplicationException exc = new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Converts a hex handle string into an ObjectId in the active drawing, or a null ObjectId
        /// when the lookup fails.
        /// </summary>
        public static ObjectId GetObjectId(string handleStr)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
            // Handles are hexadecimal, so "1F" parses to 31; a string that is not hex throws here,
            // outside the try, and reaches the caller.
            long temp = Convert.ToInt64(handleStr, 16);
            Autodesk.AutoCAD.DatabaseServices.Handle hndlStr = new Autodesk.AutoCAD.DatabaseServices.Handle(temp);

            ObjectId objId = new ObjectId();
            try
            {
                // createIfNotFound false means an unknown handle throws rather than creating an
                // entry; that throw is caught below.
                objId = doc.Database.GetObjectId(false, hndlStr, 0);
            }
            catch (System.Exception)
            {
                return new ObjectId();
            }
            return objId;
        }

        /// <summary>
        /// Reads the ORTHOMODE system variable; any value above 0 counts as on.
        /// </summary>
        public static bool IsOrthModeOn()
        {
            return Convert.ToInt32(AcApp.GetSystemVariable("ORTHOMODE")) > 0;
        }
        
        /// <summary>
        /// Converts a WPF colour to an AutoCAD colour index, dropping its alpha channel.
        /// </summary>
        public static short GetACADColorIndexFromRGB(System.Windows.Media.Color rgb_color)
        {
            return Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.FromArgb(rgb_color.R, rgb_color.G, rgb_color.B)).ColorIndex;
        }

        /// <summary>
        /// Looks up the RGB value of an AutoCAD colour index through the AutoCAD colour object.
        /// </summary>
        public static System.Windows.Media.Color GetRGBFromACADColorIndex(short color_index)
        {
            Autodesk.AutoCAD.Colors.Color c = Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, color_index);
            return System.Windows.Media.Color.FromRgb(c.Red, c.Green, c.Blue);
        }

        /// <summary>
        /// Reads the active tiled viewport's height, width, target, view direction and twist from
        /// the viewport table into the ref parameters; it returns true whenever it runs to the end.
        /// </summary>
        public static bool GetActiveViewPortInfo(ref double height, ref double width, ref Point3d target, ref Vector3d viewDir, ref double viewTwist, bool getViewCenter)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
            // Writes the on-screen view state into the viewport table so the *Active record read
            // below is current.
            doc.Editor.UpdateTiledViewportsInDatabase();

            Database db = HostApplicationServices.WorkingDatabase;

            DocumentLock loc = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true);

            using (loc)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ViewportTable vpTable = (ViewportTable)tr.GetObject(db.ViewportTableId, OpenMode.ForRead);
                    // "*Active" names the active viewport's record in the viewport table.
                    ViewportTableRecord vpTableRecord = (ViewportTableRecord)tr.GetObject(vpTable["*Active"], OpenMode.ForRead);

                    height = vpTableRecord.Height;
                    width = vpTableRecord.Width;
                    target = vpTableRecord.Target;
                    viewDir = vpTableRecord.ViewDirection;
                    viewTwist = vpTableRecord.ViewTwist;

                    tr.Abort(); //this is read only transaction so abort it
                }

                return true;
            }
        }

        /// <summary>
        /// Converts a UCS point to WCS by building the matrix that carries the world axes onto the
        /// current UCS origin and axes.
        /// </summary>
        public static Point3D TransformPointToWCS(Point3D pointToTransform)
        {
            Point3d temPoint = dotNetPointToAcadPoint(pointToTransform);

            Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
            Matrix3d trans = new Matrix3d();
            Matrix3d curUCS = ed.CurrentUserCoordinateSystem;
            CoordinateSystem3d cs = curUCS.CoordinateSystem3d;
            // Aligning world axes onto the UCS axes produces the same UCS-to-WCS mapping as
            // CurrentUserCoordinateSystem.
            trans = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    cs.Origin, cs.Xaxis, cs.Yaxis, cs.Zaxis);

            return AcadPointToDotNetPoint(temPoint.TransformBy(trans));
        }

        /// <summary>
        /// AutoCAD-typed twin of the overload above, with no WPF conversions.
        /// </summary>
        public static Point3d TransformPointToWCS(Point3d pointToTransform)
        {
            Point3d temPoint = pointToTransform;
            Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
            Matrix3d trans = new Matrix3d();
            Matrix3d curUCS = ed.CurrentUserCoordinateSystem;
            CoordinateSystem3d cs = curUCS.CoordinateSystem3d;
            trans = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    cs.Origin, cs.Xaxis, cs.Yaxis, cs.Zaxis);

            return temPoint.TransformBy(trans);
        }

        /// <summary>
        /// Converts a UCS vector to WCS; for a vector the UCS origin offset has no effect, only the
        /// axes.
        /// </summary>
        public static Vector3D TransformVectorToWCS(Vector3D vectorToTransForm)
        {
            Vector3d temVector = dotNetVectorToAcadVector(vectorToTransForm);
            Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
            Matrix3d trans = new Matrix3d();
            Matrix3d curUCS = ed.CurrentUserCoordinateSystem;
            CoordinateSystem3d cs = curUCS.CoordinateSystem3d;
            trans = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    cs.Origin, cs.Xaxis, cs.Yaxis, cs.Zaxis);

            return AcadVectorToDotNetVector(temVector.TransformBy(trans));
        }

        /// <summary>
        /// Applies the UCS matrix to a vector, i.e. UCS to WCS, the same result as
        /// TransformVectorToWCS.
        /// </summary>
        public static Vector3D TransformByUCS(Vector3D vector)
        {
            Vector3d vectorToTransForm = dotNetVectorToAcadVector(vector);

            vectorToTransForm = vectorToTransForm.TransformBy(AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);

            return AcadVectorToDotNetVector(vectorToTransForm);
        }

        /// <summary>
        /// Applies the UCS matrix to a point, i.e. UCS to WCS, including the origin offset.
        /// </summary>
        public static Point3D TransformByUCSNoInverse(Point3D point)
        {
            Point3d pointToTransForm = dotNetPointToAcadPoint(point);
            pointToTransForm = pointToTransForm.TransformBy(AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
            
            return AcadPointToDotNetPoint(pointToTransForm);
        }

        /// <summary>
        /// UCS saved by InsertDxfBlock; until something assigns it, it is the struct's default
        /// matrix.
        /// </summary>
        static Matrix3d zmCurrentUCS = new Matrix3d();

        /// <summary>
        /// Reapplies the UCS saved by InsertDxfBlock, skipping matrices whose X, Y and Z axes are
        /// all equal, as in one never assigned.
        /// </summary>
        public static void RestoreCurrentCoordinateSystem()
        {
            if (zmCurrentUCS.CoordinateSystem3d.Xaxis.Equals(zmCurrentUCS.CoordinateSystem3d.Yaxis) && zmCurrentUCS.CoordinateSystem3d.Xaxis.Equals(zmCurrentUCS.CoordinateSystem3d.Zaxis))
            { }
            else
            {
                AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem = zmCurrentUCS;
            }
        }

        /// <summary>
        /// Despite sharing the name with the vector overload, this applies the inverse UCS matrix,
        /// converting a WCS point into UCS coordinates.
        /// </summary>
        public static Point3D TransformByUCS(Point3D point)
        {
            Point3d pointToTransForm = dotNetPointToAcadPoint(point);

            pointToTransForm = pointToTransForm.TransformBy(AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());

            return AcadPointToDotNetPoint(pointToTransForm);
        }
        
        /// <summary>
        /// The four converters below copy X, Y and Z between WPF and AutoCAD types without any
        /// transformation.
        /// </summary>
        public static Point3D AcadPointToDotNetPoint(Point3d acadPoint)
        {
            return new Point3D(acadPoint.X, acadPoint.Y, acadPoint.Z);
        }

        public static Point3d dotNetPointToAcadPoint(Point3D dotNetPoint)
        {
            return new Point3d(dotNetPoint.X, dotNetPoint.Y, dotNetPoint.Z);
        }

        public static Vector3D AcadVectorToDotNetVector(Vector3d acadVector)
        {
            return new Vector3D(acadVector.X, acadVector.Y, acadVector.Z);
        }

        public static Vector3d dotNetVectorToAcadVector(Vector3D dotNetVector)
        {
            return new Vector3d(dotNetVector.X, dotNetVector.Y, dotNetVector.Z);
        }

        /// <summary>
        /// WPF Matrix3D stores its translation in the offset row (row-vector convention), while
        /// AutoCAD Matrix3d keeps it in the fourth column, so the elements are transposed.
        /// </summary>
        public static Matrix3d dotNetMatrixToAcadMatrix(Matrix3D m)
        {
            // The array is in row-major order: each AutoCAD row is a WPF column, with OffsetX/Y/Z
            // ending up in the fourth column and M14, M24, M34, M44 in the last row.
            double[] d = { m.M11, m.M21, m.M31, m.OffsetX, m.M12, m.M22, m.M32, m.OffsetY, m.M13, m.M23, m.M33, m.OffsetZ, m.M14, m.M24, m.M34, m.M44 };
            return new Matrix3d(d);
        }

        /// <summary>
        /// Inverse of dotNetMatrixToAcadMatrix: AutoCAD element (row, col) becomes WPF element
        /// (col, row), so column 3 lands in OffsetX/Y/Z.
        /// </summary>
        public static Matrix3D AcadMatrixToDotNetMatrix(Matrix3d m)
        {
            return new Matrix3D(m.get_ElementAt(0, 0), m.get_ElementAt(1, 0), m.get_ElementAt(2, 0), m.get_ElementAt(3, 0),
                                                  m.get_ElementAt(0, 1), m.get_ElementAt(1, 1), m.get_ElementAt(2, 1), m.get_ElementAt(3, 1),
                                                  m.get_ElementAt(0, 2), m.get_ElementAt(1, 2), m.get_ElementAt(2, 2), m.get_ElementAt(3, 2),
                                                  m.get_ElementAt(0, 3), m.get_ElementAt(1, 3), m.get_ElementAt(2, 3), m.get_ElementAt(3, 3));
        }

        /// <summary>
        /// Rotates the point's X and Y about the origin by the planar angle from angleFrom to
        /// angleTo, keeping Z; from (1,0) to (0,1) turns (1,0,5) into (0,1,5).
        /// </summary>
        public static Point3D RotateVectorByAngle(Vector3D angleFrom, Vector3D angleTo, Point3D rotateByAngle)
        {
            Vector2d from = new Vector2d(angleFrom.X, angleFrom.Y);
            Vector2d to = new Vector2d(angleTo.X, angleTo.Y);
            Vector2d rotatePoint = new Vector2d(rotateByAngle.X, rotateByAngle.Y);
            
            // Only the X and Y parts of both vectors take part in the angle.
            double angle = from.GetAngleTo(to);
            rotatePoint = rotatePoint.RotateBy(angle);
            rotateByAngle.X = rotatePoint.X;
            rotateByAngle.Y = rotatePoint.Y;
            return rotateByAngle;
        }

        /// <summary>
        /// Returns the component of point - surfacePoint1 that is perpendicular to the line through
        /// the two surface points, i.e. the offset from the line to the point.
        /// </summary>
        public static Vector3D GetDistanceFromLineVector(Point3D point, Point3D surfacePoint1, Point3D surfacePoint2)
        {
            Vector3D distance_1 = new Vector3D(point.X - surfacePoint1.X, point.Y - surfacePoint1.Y, point.Z - surfacePoint1.Z);
            Vector3D line = new Vector3D(surfacePoint2.X - surfacePoint1.X, surfacePoint2.Y - surfacePoint1.Y, surfacePoint2.Z - surfacePoint1.Z);

            double d = Vector3D.DotProduct(distance_1, line);

            // Subtracts the projection onto the line: point (1,1,0) with line (0,0,0)-(2,0,0)
            // gives d = 2, projection (1,0,0), result (0,1,0). Coincident line points give
            // LengthSquared 0 and NaN components.
            return distance_1 - (d / line.LengthSquared * line); 
        }

        /// <summary>
        /// Rotates only X and Y by angle radians, counterclockwise, leaving Z unchanged.
        /// </summary>
        public static Vector3D RotateVector(Vector3D vector, double angle)
        {
            Vector2d toRotate = new Vector2d(vector.X, vector.Y);
            Vector2d result = toRotate.RotateBy(angle);
            vector.X = result.X;
            vector.Y = result.Y;
            return vector;
        }

        /// <summary>
        /// Rotates the full vector by angle radians about axis, using AutoCAD's vector rotation.
        /// </summary>
        public static Vector3D RotateVector(Vector3D vector, double angle, Vector3D axis)
        {
            Vector3d toRotate = new Vector3d(vector.X, vector.Y,vector.Z);
            Vector3d axisVec = new Vector3d(axis.X, axis.Y, axis.Z);
            Vector3d result = toRotate.RotateBy(angle, axisVec);
            vector.X = result.X;
            vector.Y = result.Y;
            vector.Z = result.Z;
            return vector;
        }

        /// <summary>
        /// Unsigned angle in radians between the two vectors, from 0 to π.
        /// </summary>
        public static double GetAngle(Vector3D vector1, Vector3D vector2)
        {
            Vector3d toRotate = new Vector3d(vector1.X, vector1.Y, vector1.Z);
            Vector3d axisVec = new Vector3d(vector2.X, vector2.Y, vector2.Z);
            return toRotate.GetAngleTo(axisVec);
        }

        /// <summary>
        /// Translates the point by the vector: (1,2,3) moved by (4,0,-1) gives (5,2,2).
        /// </summary>
        public static Point3D MovePointByVector(Point3D position, Vector3D moveByVector)
        {
            // Row-major AutoCAD layout, so the translation sits in the fourth column.
            double[] d = { 1, 0, 0, moveByVector.X, 
                           0, 1, 0, moveByVector.Y,
                           0, 0, 1, moveByVector.Z,
                           0, 0, 0, 1
                         };

            Matrix3d mTrans = new Matrix3d(d);
            Point3d pointToMove = new Point3d(position.X, position.Y, position.Z);
            pointToMove = pointToMove.TransformBy(mTrans);
            return new Point3D(pointToMove.X, pointToMove.Y, pointToMove.Z);
        }

        /// <summary>
        /// Builds the matrix carrying frame (p0, dir0, nor0) onto frame (p1, dir1, nor1), where dir
        /// is each frame's X axis, nor its Z axis and nor×dir its Y axis.
        /// </summary>
        static public Matrix3D AlignCoordinateSystem(Point3D p0, Vector3D dir0, Vector3D nor0, Point3D p1, Vector3D dir1, Vector3D nor1)
        {
            Vector3d v0 = new Vector3d(dir0.X, dir0.Y, dir0.Z);
            Vector3d v1 = new Vector3d(nor0.X, nor0.Y, nor0.Z);
            Vector3d v2 = new Vector3d(dir1.X, dir1.Y, dir1.Z);
            Vector3d v3 = new Vector3d(nor1.X, nor1.Y, nor1.Z);
            // The Y axes are derived as normal × direction, which completes a right-handed frame
            // when the direction and normal are perpendicular.
            return AcadMatrixToDotNetMatrix(Matrix3d.AlignCoordinateSystem(new Point3d(p0.X, p0.Y, p0.Z), v0, v1.CrossProduct(v0), v1, new Point3d(p1.X, p1.Y, p1.Z), v2, v3.CrossProduct(v2), v3));
        }

        /// <summary>
        /// Builds the matrix carrying the world frame onto one at pos whose X axis is dir and Z
        /// axis is nor.
        /// </summary>
        public static Matrix3D GetTransformationMatrix(Point3D pos, Vector3D dir, Vector3D nor)
        {
            Point3d po = dotNetPointToAcadPoint(pos);
            Vector3d dc = dotNetVectorToAcadVector(dir);
            Vector3d no = dotNetVectorToAcadVector(nor);

            // nor × dir gives the frame's Y axis, as in AlignCoordinateSystem.
            Vector3d cz = no.CrossProduct(dc);           
            return AcadMatrixToDotNetMatrix(Matrix3d.AlignCoordinateSystem(new Point3d(0, 0, 0), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1), po, dc, cz, no));
        }

        /// <summary>
        /// Returns the current view's direction, normalised to unit length.
        /// </summary>
        public static Vector3D GetViewPortViewDirection()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
            ViewTableRecord vtr = doc.Editor.GetCurrentView();
            string name = doc.Editor.GetCurrentView().Name;
            return AcadVectorToDotNetVector(vtr.ViewDirection.GetNormal());
        }

    }




}

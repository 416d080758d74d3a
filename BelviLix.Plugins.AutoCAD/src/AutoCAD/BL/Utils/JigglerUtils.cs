/*
 * Runs an interactive move-and-rotate of drawing entities, given as hexadecimal handle strings,
 * from a start position, and commits the result to the active drawing. Jigg holds a document lock,
 * opens the entities for write in a transaction and calls the editor's Drag with a Jiggler again
 * and again. It switches the jig from the displacement prompt to the rotation prompt until both
 * have been given. Some keyword answers commit the current transform and reopen the entities in a
 * new transaction, while a cancel or a second empty response aborts. CancelJiggling reads the
 * shared static flag and sends escape characters only while a jiggle is running.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    public class JigglerUtils
    {
        public enum JigglingResult
        {
            JigglingResultOk,
            JigglingResultCancelled
        }

        /// <summary>
        /// Static flags shared between Jigg and CancelJiggling; Jigg resets both before it returns,
        /// whatever the outcome.
        /// </summary>
        private static bool jigglinStarted = false;
        private static bool cancelCalled = false;

        /// <summary>
        /// Returns Ok when the loop ends after both a position and a rotation were picked. It
        /// returns Cancelled on a cancel, a second empty response or any exception, and shows the
        /// exception message in a message box.
        /// </summary>
        public static JigglingResult Jigg(AcadHandlesList handles, Point3D position)
        {
            JigglingResult result = JigglingResult.JigglingResultOk;
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc =
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
                using (DocumentLockSwitch lockSwitch = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
                {
                    Jiggler jigger = new Jiggler(new Point3d(position.X, position.Y, position.Z));
                    jigger.JigAction = Jiggler.JigglerAction.JigglerActionMove;
                    Autodesk.AutoCAD.EditorInput.PromptResult promptResult;
                    bool cancellationCalled = false;
                    // True when a new transaction must be opened and the entities loaded into it.
                    // This happens on the first pass and after each mid-loop commit, since objects
                    // opened in a committed transaction can no longer be used; ClearEntities drops
                    // the old objects first.
                    bool getTransaction = true;
                    Autodesk.AutoCAD.DatabaseServices.Transaction tr = null;
                    do
                    {
                        jigglinStarted = true;
                        try
                        {
                            if (getTransaction == true)
                            {
                                tr = db.TransactionManager.StartTransaction();
                                jigger.ClearEntities();
                                List<string> allHandles = handles.GetHandlesList();
                                foreach (string hName in allHandles)
                                {
                                    // Handles are parsed as hexadecimal, so "1A3" becomes 419. A
                                    // string that is not hex, or a handle of an object that is not
                                    // an Entity, throws and ends the loop as cancelled.
                                    long number = Convert.ToInt64(hName, 16);
                                    Autodesk.AutoCAD.DatabaseServices.Handle objhandle =
                                        new Autodesk.AutoCAD.DatabaseServices.Handle(number);
                                    Autodesk.AutoCAD.DatabaseServices.ObjectId oid = db.GetObjectId(false, objhandle, 0);

                                    Autodesk.AutoCAD.DatabaseServices.Entity ent =
                                        (Autodesk.AutoCAD.DatabaseServices.Entity) tr.GetObject(oid,
                                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                    jigger.AddEntity(ent);
                                }

                                getTransaction = false;
                            }

                            promptResult = doc.Editor.Drag(jigger);
                            if (promptResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                if (jigger.IsPositionSelected && jigger.IsRotationSelected) //done both prompts
                                {
                                    jigger.TransformEntities();
                                    tr.Commit();
                                }
                            }
                            else if (promptResult.Status ==
                                     Autodesk.AutoCAD.EditorInput.PromptStatus
                                         .Keyword)
                            {
                                // The BasePoint keyword and the hidden "\r" keyword apply the
                                // transform built so far and commit it, so the next stage starts
                                // from the entities' new positions in a fresh transaction. Other
                                // keywords only change the prompt, which the jig has already done.
                                if (promptResult.StringResult.CompareTo("BasePoint") == 0 ||
                                    promptResult.StringResult.CompareTo("\r") == 0)
                                {
                                    jigger.TransformEntities();
                                    tr.Commit();
                                    getTransaction = true;
                                }
                            }
                            else if (promptResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None)
                            {
                                // The first empty response is tolerated and the loop prompts
                                // again; a second one aborts the transaction and reports
                                // cancellation.
                                if (cancellationCalled)
                                {
                                    tr.Abort();
                                    result = JigglingResult.JigglingResultCancelled;
                                    break;
                                }
                                else
                                    cancellationCalled = true;
                            }
                            else
                            {
                                tr.Abort();
                                result = JigglingResult.JigglingResultCancelled;
                                break;
                            }

                            // After an accepted point or angle, the next drag asks for whatever is
                            // still missing, the position first and then the rotation. So an
                            // accepted position with no rotation yet moves on to the angle prompt.
                            if (promptResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK &&
                                jigger.IsPositionSelected == false)
                                jigger.JigAction = Jiggler.JigglerAction.JigglerActionMove;
                            else if (promptResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK &&
                                     jigger.IsRotationSelected == false)
                                jigger.JigAction = Jiggler.JigglerAction.JigglerActionRotate;
                        }
                        catch (System.Exception ex)
                        {
                            // The loop ends after an exception, because the transaction has
                            // already been aborted.
                            tr.Abort();
                            result = JigglingResult.JigglingResultCancelled;
                            MessageBox.Show(ex.Message);
                            break;
                        }
                    } while (!(jigger.IsPositionSelected && jigger.IsRotationSelected));
                }
            }
            catch (System.Exception ex)
            {
                result = JigglingResult.JigglingResultCancelled;
                MessageBox.Show(ex.Message);
            }

            jigglinStarted = false;
            cancelCalled = false;
            return result;
        }

        /// <summary>
        /// Sends two escape characters to the active document's command line so that a running Drag
        /// ends as cancelled; when no jiggle is running, nothing is sent.
        /// </summary>
        public static void CancelJiggling()
        {
            if (jigglinStarted)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc =
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (cancelCalled == false)
                {
                    doc.SendStringToExecute("\x1B\x1B", false, false, false);
                }
            }
        }
    }
}

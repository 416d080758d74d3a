/*
 * Previews a set of entities being moved and rotated inside an AutoCAD drag jig, then applies the
 * chosen move and rotation to the entities themselves. Each Sampler call reads one kind of input
 * for the current action: a displacement point, a rotation angle or a new base point. Keywords
 * typed at each prompt switch the action and clear the matching selection flags. WorldDraw draws
 * the entities under the transform built from the sampled values, and TransformEntities later
 * applies that same transform for real. The caller runs repeated drags and reads the position and
 * rotation flags to decide when input is complete.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    public class Jiggler : DrawJig
    {
        public enum JigglerAction
        {
            JigglerActionMove = 1,
            JigglerActionRotate = 2,
            JigglerActionBasePoint = 3
        }

        /// <summary>
        /// Angle in radians from the rotation prompt; it stays zero until an angle is sampled, so
        /// earlier previews show pure displacement.
        /// </summary>
        private double rotationAngle;
        //Flags about the User's input at each stage for the Sampler operation
        private bool positionSelected;
        private bool rotationSelected;
        /// <summary>
        /// Set once TransformEntities has applied the rotation and cleared whenever the rotation
        /// prompt runs; while set, the preview and TransformEntities leave the rotation out, so
        /// entities that already carry it are not turned twice.
        /// </summary>
        private bool rotationDone;
        private bool basePointSelected;
        private List<Entity> entitiesList = new List<Entity>();
        private JigglerAction jigglerAction = JigglerAction.JigglerActionMove;
        private Point3d displacementPoint = new Point3d(0, 0, 0); //current mouse position UCS -> pixels
        private Point3d basePointBeforeSelection = new Point3d(0, 0, 0); //base point

        public Jiggler(Point3d startPoint)
        {
            basePointBeforeSelection = startPoint; //can Jig the BasePoint too!
            // The start point is mapped through the current UCS matrix; with the world UCS
            // (identity) the displacement vector starts at zero, so the first preview draws the
            // entities where they are.
            displacementPoint = startPoint.TransformBy(UCS);
        }

        #region Public_Methods

        public bool IsPositionSelected
        {
            get { return positionSelected; }
            set { positionSelected = value; }
        }

        public bool IsRotationSelected
        {
            get { return rotationSelected; }
        }

        public bool IsBasePointSelected
        {
            get { return basePointSelected; }
        }

        public JigglerAction JigAction
        {
            get { return jigglerAction; }
            set { jigglerAction = value; }
        }

        /// <summary>
        /// Gets current User Coordinate System of active document.
        /// </summary>
        private Matrix3d UCS
        {
            // Read afresh on each use from the active document, so a document must be active
            // whenever the constructor, preview or transform runs.
            get { return Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem; }
        }

        /// <summary>
        /// Adds an entity to the list of entites to Jig.
        /// </summary>
        /// <param name="ent">the entity to be added.</param>
        public void AddEntity(Entity ent)
        {
            entitiesList.Add(ent);
        }

        /// <summary>
        /// Clears the list of entities.
        /// </summary>
        public void ClearEntities()
        {
            entitiesList.Clear();
        }

        /// <summary>
        /// Builds the same matrix as the preview and calls TransformBy on every entity, so the
        /// entities must be open for write. PostMultiplyBy makes the displacement act first and the
        /// rotation second, about displacementPoint, where the base point lands. With base (0,0,0),
        /// displacement point (10,0,0) and an angle of π/2, an entity point at (1,0,0) moves to
        /// (11,0,0) and then turns to (10,1,0).
        /// </summary>
        public void TransformEntities()
        {
            Matrix3d transformation = Matrix3d.Displacement(basePointBeforeSelection.GetVectorTo(displacementPoint));
            if (!rotationDone)
            {
                Matrix3d rotateMatrix3D = Matrix3d.Rotation(rotationAngle, Vector3d.ZAxis.TransformBy(UCS),
                    displacementPoint);
                transformation = rotateMatrix3D.PostMultiplyBy(transformation);
                rotationDone = true;
            }

            double[] transformData = transformation.ToArray();
            Matrix3d transform = new Matrix3d(transformData);
            foreach (Entity ent in entitiesList)
            {
                ent.TransformBy(transform);
            }
        }

        #endregion //of Public_Methods

        #region Protected_Methods

        /// <summary>
        /// Draws the preview on each redraw without changing the entities. The displacement, plus
        /// the rotation while rotationDone is clear, is pushed as a model transform only around the
        /// draws and popped afterwards. In the BasePoint action nothing is drawn.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {
            if (jigglerAction != JigglerAction.JigglerActionBasePoint)
            {
                Matrix3d transformation = Matrix3d.Displacement(basePointBeforeSelection.GetVectorTo(displacementPoint));
                WorldGeometry geo = draw.Geometry;
                if (jigglerAction != JigglerAction.JigglerActionBasePoint)
                {
                    if (!rotationDone)
                    {
                        // The axis is the UCS Z axis mapped to world coordinates, so the preview
                        // turns the entities in the current UCS plane.
                        Matrix3d rotateMatrix3D = Matrix3d.Rotation(rotationAngle, Vector3d.ZAxis.TransformBy(UCS),
                            displacementPoint);
                        transformation = rotateMatrix3D.PostMultiplyBy(transformation);
                    }
                }

                if (null != geo)
                {
                    geo.PushModelTransform(transformation);
                    foreach (Entity ent in entitiesList)
                    {
                        geo.Draw(ent);
                    }
                    geo.PopModelTransform();
                }
            }

            return true;
        }

        protected SamplerStatus SamplerActionMove(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\nDisplacement point:");
            jigOpts.Keywords.Add("Rotation");
            jigOpts.Keywords.Add("BasePoint");
            // A hidden but enabled keyword named "\r"; no switch in this class handles it, so here
            // it only clears positionSelected and the keyword result is left for the caller to act
            // on.
            jigOpts.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates
                                        | UserInputControls.GovernedByUCSDetect
                                        | UserInputControls.UseBasePointElevation
                                        | UserInputControls.NullResponseAccepted;
            jigOpts.UseBasePoint = false;
            PromptPointResult postionPromt = prompts.AcquirePoint(jigOpts);
            if (postionPromt.Status == PromptStatus.Keyword)
            {
                switch (postionPromt.StringResult)
                {
                    case "Rotation":
                        jigglerAction = JigglerAction.JigglerActionRotate;
                        rotationSelected = false;
                        break;
                    case "BasePoint":
                        jigglerAction = JigglerAction.JigglerActionBasePoint;
                        basePointSelected = false;
                        break;
                }

                positionSelected = false;
                return SamplerStatus.OK;
            }

            if (postionPromt.Status == PromptStatus.OK)
            {
                // Points closer to the last sample than the global point tolerance return
                // NoChange, which skips a redraw and leaves positionSelected as it was.
                if ((displacementPoint - postionPromt.Value).Length >
                    Tolerance.Global.EqualPoint /* The point is different */)
                {
                    displacementPoint = postionPromt.Value;
                    positionSelected = true;
                    return SamplerStatus.OK;
                }
            }
            else
                return SamplerStatus.Cancel;

            return SamplerStatus.NoChange;
        }

        /// <summary>
        /// The angle is measured around displacementPoint, the spot where the moved base point now
        /// sits, so the rubber band starts there.
        /// </summary>
        protected SamplerStatus SamplerActionRotate(JigPrompts prompts)
        {
            JigPromptAngleOptions jigOpts = new JigPromptAngleOptions("\nRotation angle:");
            jigOpts.Keywords.Add("Displacement");
            jigOpts.Keywords.Add("BasePoint");
            jigOpts.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates
                                        | UserInputControls.GovernedByUCSDetect
                                        | UserInputControls.UseBasePointElevation;

            jigOpts.BasePoint = displacementPoint;
            // Clearing rotationDone brings the rotation back into the preview and the next
            // TransformEntities, even after an earlier rotation was applied.
            rotationDone = false;
            jigOpts.UseBasePoint = true;
            PromptDoubleResult angle = prompts.AcquireAngle(jigOpts);
            if (angle.Status == PromptStatus.Keyword)
            {
                switch (angle.StringResult)
                {
                    case "Displacement":
                        jigglerAction = JigglerAction.JigglerActionMove;
                        positionSelected = false;
                        rotationSelected = false;
                        break;
                    case "BasePoint":
                        jigglerAction = JigglerAction.JigglerActionBasePoint;
                        basePointSelected = false;
                        positionSelected = false;
                        break;
                }

                return SamplerStatus.OK;
            }

            if (angle.Status == PromptStatus.OK)
            {
                // Angles are compared against the point tolerance. Giving the same angle again
                // still marks the rotation as chosen, but returns NoChange so no redraw happens.
                if (Math.Abs(rotationAngle - angle.Value) > Tolerance.Global.EqualPoint) //The angle is different
                {
                    rotationAngle = angle.Value;
                    rotationSelected = true;
                    return SamplerStatus.OK;
                }

                rotationSelected = true;
            }
            else
                return SamplerStatus.Cancel;

            return SamplerStatus.NoChange;
        }

        /// <summary>
        /// Unlike the other prompts there is no change check, so every sampled base point returns
        /// OK and shifts the displacement vector at once.
        /// </summary>
        protected SamplerStatus SamplerActionBasePoint(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\nBase point:");
            jigOpts.Keywords.Add("Displacement");
            jigOpts.Keywords.Add("Rotation");
            jigOpts.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates
                                        | UserInputControls.GovernedByUCSDetect
                                        | UserInputControls.UseBasePointElevation;
            PromptPointResult basePointPromt = prompts.AcquirePoint(jigOpts);

            if (basePointPromt.Status == PromptStatus.Keyword)
            {
                switch (basePointPromt.StringResult)
                {
                    case "Displacement":
                        jigglerAction = JigglerAction.JigglerActionMove;
                        positionSelected = false;
                        basePointSelected = false;
                        break;
                    case "Rotation":
                        jigglerAction = JigglerAction.JigglerActionRotate;
                        rotationSelected = false;
                        basePointSelected = false;
                        break;
                }

                return SamplerStatus.OK;
            }

            if (basePointPromt.Status == PromptStatus.OK)
            {
                basePointBeforeSelection = basePointPromt.Value;
                basePointSelected = true;
                return SamplerStatus.OK;
            }

            return SamplerStatus.Cancel;
        }

        /// <summary>
        /// Called by the jig for each input sample; it routes to the prompt for the current action,
        /// and an unknown action value returns NoChange.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            if (jigglerAction == JigglerAction.JigglerActionMove)
            {
                return SamplerActionMove(prompts);
            }

            if (jigglerAction == JigglerAction.JigglerActionRotate)
            {
                return SamplerActionRotate(prompts);
            }

            if (jigglerAction == JigglerAction.JigglerActionBasePoint)
            {
                return SamplerActionBasePoint(prompts);
            }

            return SamplerStatus.NoChange;
        }

        #endregion //of Protected_Methods
    }
}

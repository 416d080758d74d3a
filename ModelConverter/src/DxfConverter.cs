/*
 * Loads a DXF drawing from a file path and rebuilds its geometry in a C3dGmodel, which is then
 * written into a caller's memory stream. ConvertToGmModel drives the work: ToGmModel loads the
 * document, and GetModel walks its top-level inserts, 3D faces, lines, splines and circles in that
 * fixed order, each group gated by a flag set in the constructor. Inserts recurse through their
 * block entities, so nested blocks are flattened into the one model. The flags and file name are
 * the only instance state, and all drawing helpers are static.
 */
using Qdraw;
using System.Collections.Generic;
using System.IO;

namespace ModelConverter
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once ArrangeTypeModifiers
    public class DxfConverter
    {
        /// <summary>
        /// May be null or empty, in which case ToGmModel returns -1 without attempting a load.
        /// </summary>
        private readonly string dxfFileName;

        /// <summary>
        /// Each Draw flag only gates top-level entities in GetModel; entities reached through block
        /// definitions are drawn regardless of these flags.
        /// </summary>
        private bool DrawInserts;

        private bool DrawFace3d;

        private bool DrawSplines;

        private bool DrawLines;

        private bool DrawCircles;

        public DxfConverter(string fileNameForDXF, bool drawInserts, bool draw3dFaces, bool drawSplines, bool drawLines,
            bool drawCircles)
        {
            dxfFileName = fileNameForDXF;
            DrawInserts = drawInserts;
            DrawFace3d = draw3dFaces;
            DrawSplines = drawSplines;
            DrawLines = drawLines;
            DrawCircles = drawCircles;
        }

        /// <summary>
        /// Returns the node count of the model that was written to the stream. The status code from
        /// ToGmModel is not checked, so on -1 or -2 the freshly created model is serialized as it
        /// stands.
        /// </summary>
        public int ConvertToGmModel(ref MemoryStream ms)
        {
            var model = new C3dGmodel();
            ToGmModel(ref model);
            model.getGmModel(ref ms);
            var nmbOfNodes = model.nmbOfNodes();
            return nmbOfNodes;
        }

        /// <summary>
        /// Returns 0 on success, -1 for a missing file name and -2 when loading yields null.
        /// </summary>
        private int ToGmModel(ref C3dGmodel model)
        {
            if (string.IsNullOrEmpty(dxfFileName)) return -1;


            var dxfFile = netDxf.DxfDocument.Load(dxfFileName);
            if (dxfFile == null) return -2;            
            
            var importedModel = new C3dGmodel();
            // The colour is registered on the new model before any geometry is appended to it.
            importedModel.addSurfaceColor(100, 169, 172, 182);
            GetModel(importedModel, dxfFile);
            // The ref parameter is what lets the caller see the replacement: the old model is
            // reset, then the caller's variable is pointed at the imported one.
            model.reset();
            model = importedModel;
            return 0;
        }

        /// <summary>
        /// Top-level LwPolylines are not handled here; they are only drawn when they appear inside
        /// a block.
        /// </summary>
        private void GetModel(C3dGmodel model, netDxf.DxfDocument dxfFile)
        {
            if (DrawInserts)
                foreach (var insert in dxfFile.Inserts)
                    DrawInsert(model, insert);

            if (DrawFace3d)
            foreach (var face3d in dxfFile.Faces3d)
            {
                DrawFace3D(model, face3d);
            }

            if (DrawLines)
                foreach (var line in dxfFile.Lines)
                {
                    DrawLine(model, line);
                }
            if (DrawSplines)
                foreach (var spline in dxfFile.Splines)
                {
                    DrawSpline(model, spline);
                }

            if (DrawCircles)
                foreach (var circle in dxfFile.Circles)
                {
                    DrawCircle(model, circle);
                }
        }

        /// <summary>
        /// Separate if checks are safe because an entity has one runtime type; nested inserts
        /// recurse back through DrawInsert with no depth limit.
        /// </summary>
        private static void ConvertToGModel(C3dGmodel model, netDxf.Blocks.Block block)
        {
            foreach (netDxf.Entities.EntityObject entity in block.Entities)
            {
                if (entity is netDxf.Entities.Insert) DrawInsert(model, entity as netDxf.Entities.Insert);

                if (entity is netDxf.Entities.LwPolyline) DrawPolyLine(model, entity as netDxf.Entities.LwPolyline);

                if (entity is netDxf.Entities.Circle) DrawCircle(model, entity);

                if (entity is netDxf.Entities.Face3d) DrawFace3D(model, entity);
            }
        }

        private static void DrawInsert(C3dGmodel model, netDxf.Entities.Insert insert)
        {
            // The block is built in its own model first, so the transform below moves only the
            // block's geometry and not what is already in the target model.
            var tempModel = new C3dGmodel();
            if (insert.Block != null)
            {
                ConvertToGModel(tempModel, insert.Block);
                var point = new C3dPoint {x = insert.Position.X, y = insert.Position.Y, z = insert.Position.Z};
                var xVec = new C3dVector {dx = 1.0};
                var normVec = new C3dVector
                    {dx = insert.Normal.X, dy = insert.Normal.Y, dz = insert.Normal.Z};
                // Maps the block frame (origin, x axis, z up) onto the insert frame (insert
                // position, x axis, insert normal). For a normal of (0,0,1) this reduces to a
                // translation by the insert position.
                tempModel.moveAndRotate(new C3dPoint(), new C3dVector { dx = 1.0}, new C3dVector { dz = 1.0}, point, xVec, normVec);
                model.appendModeldataFrom(tempModel);
            }
        }

        private static void DrawPolyLine(C3dGmodel model, netDxf.Entities.LwPolyline line)
        {
            var lines = new List<C3dPoint>();
            foreach (var pLineVertex in line.Vertexes)
            {
                // Only X and Y are copied, so each vertex keeps the default z of C3dPoint.
                lines.Add(new C3dPoint { x = pLineVertex.Position.X, y = pLineVertex.Position.Y});
            }

            model.addPolyLine(lines.ToArray(), 1);
        }

        private static void DrawPolyLine(C3dGmodel model, netDxf.Entities.Polyline line)
        {
            var lines = new List<C3dPoint>();
                foreach (var pLineVertex in line.Vertexes)
                {
                    lines.Add(new C3dPoint { x = pLineVertex.Position.X, y = pLineVertex.Position.Y, z = pLineVertex.Position.Z});
                }

                model.addPolyLine(lines.ToArray(), 1);
        }

        private static void DrawLine(C3dGmodel model, netDxf.Entities.Line line)
        {
            var lines = new List<C3dPoint>();
            lines.Add(new C3dPoint { x = line.StartPoint.X, y = line.StartPoint.Y, z = line.StartPoint.Z});
            lines.Add(new C3dPoint { x = line.EndPoint.X, y = line.EndPoint.Y, z = line.EndPoint.Z});
            
            model.addPolyLine(lines.ToArray(), 1);
        }

        private static void DrawSpline(C3dGmodel model, netDxf.Entities.Spline spline)
        {
            // The spline is approximated as a polyline with a precision argument of 3, then drawn
            // through the 3D polyline overload.
            DrawPolyLine(model, spline.ToPolyline(3));
        }

        private static void DrawFace3D(C3dGmodel model, netDxf.Entities.EntityObject entity)
        {
            // The cast is not null-checked, so a non-Face3d entity would fail on the first vertex
            // read.
            var face3d = entity as netDxf.Entities.Face3d;

            var points = new List<C3dPoint>();

            var tempPoint = new C3dPoint
            {
                x = face3d.FirstVertex.X,
                y = face3d.FirstVertex.Y,
                z = face3d.FirstVertex.Z
            };

            var tempPoint2 = new C3dPoint
            {
                x = face3d.SecondVertex.X,
                y = face3d.SecondVertex.Y,
                z = face3d.SecondVertex.Z
            };

            var tempPoint3 = new C3dPoint
            {
                x = face3d.ThirdVertex.X,
                y = face3d.ThirdVertex.Y,
                z = face3d.ThirdVertex.Z
            };

            var tempPoint4 = new C3dPoint
            {
                x = face3d.FourthVertex.X,
                y = face3d.FourthVertex.Y,
                z = face3d.FourthVertex.Z
            };
            points.Add(tempPoint);
            points.Add(tempPoint2);
            points.Add(tempPoint3);
            // All four corners are always passed; a triangular DXF face repeats its third vertex
            // as the fourth, so it still yields four points.
            points.Add(tempPoint4);

            model.addPolyFace(points.ToArray(), 1);
        }

        private static void DrawCircle(C3dGmodel model, netDxf.Entities.EntityObject entity)
        {
            var circle = entity as netDxf.Entities.Circle;
            if (circle != null)
            {
                // A value differs from itself only when it is NaN, so any NaN coordinate resets
                // the centre to the origin.
                if (circle.Center.X != circle.Center.X || circle.Center.Y != circle.Center.Y ||
                    circle.Center.Z != circle.Center.Z)
                {
                    // This writes back into the loaded document's entity, not just into a local
                    // copy.
                    circle.Center = netDxf.Vector3.Zero;
                }

                if (circle.Normal.X != circle.Normal.X || circle.Normal.Y != circle.Normal.Y ||
                    circle.Normal.Z != circle.Normal.Z)
                {
                    // A NaN normal falls back to the Z axis, matching the default frame used for
                    // inserts.
                    circle.Normal = netDxf.Vector3.UnitZ;
                }

                // The second radius is 2.5 percent larger than the first, so a radius of 10 gives
                // 10 and 10.25.
                model.addCircularFace(new C3dPoint {x = circle.Center.X, y = circle.Center.Y, z = circle.Center.Z},
                    new C3dVector {dx = circle.Normal.X, dy = circle.Normal.Y, dz = circle.Normal.Z},
                    circle.Radius,
                    circle.Radius * 1.025, 1);
            }
        }
    }
}

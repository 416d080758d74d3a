// Stand-in for the CAD host's managed API (not the real product), kept in memory: the drawing
// context a jig previews into. Nothing is shown; WorldGeometry records each entity it is asked
// to draw together with the model transform in effect at that moment.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }

    public class WorldGeometry
    {
        private readonly Stack<Matrix3d> transforms = new Stack<Matrix3d>();

        /// <summary>Test hook: every Draw call, with the product of the pushed model transforms.</summary>
        public List<(Entity Entity, Matrix3d Transform)> Drawn { get; } = new List<(Entity, Matrix3d)>();

        /// <summary>Test hook: how many transforms are pushed and not yet popped.</summary>
        public int TransformDepth => transforms.Count;

        private Matrix3d ModelTransform => transforms.Count == 0 ? Matrix3d.Identity : transforms.Peek();

        /// <summary>The new transform applies inside the ones already pushed.</summary>
        public bool PushModelTransform(Matrix3d matrix)
        {
            transforms.Push(ModelTransform.PostMultiplyBy(matrix));
            return true;
        }

        public bool PopModelTransform()
        {
            if (transforms.Count == 0)
                throw new InvalidOperationException("No model transform to pop.");
            transforms.Pop();
            return true;
        }

        public bool Draw(Entity entity)
        {
            Drawn.Add((entity, ModelTransform));
            return true;
        }
    }
}

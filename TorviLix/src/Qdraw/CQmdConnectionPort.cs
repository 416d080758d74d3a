/*
 * Stores one connection port of a drawing: an id, a position, a direction, a normal, and a
 * connection size made of a shape id, a width and a height. Unlike the connection point class, its
 * getters return whether the copied value is meaningful. A position counts only when the id is
 * above zero, a direction or normal only when some component exceeds 0.01 in magnitude, and a size
 * only when its dimensions are above zero. The size is exchanged with CConnectionSize. The getters
 * treat a shape id above zero as rectangular and anything else as circular, with the width as its
 * diameter.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using TorviLix;

namespace Qdraw
{
	public class CQmdConnectionPort  : IDisposable
	{
        protected Int16     m_id        	= 0;
        protected double    m_pos_x     	= 0.0;
        protected double    m_pos_y     	= 0.0;
        protected double    m_pos_z     	= 0.0;
        protected double    m_dir_x		    = 0.0;
        protected double    m_dir_y		    = 0.0;
        protected double    m_dir_z		    = 0.0;
        protected double    m_normal_x	    = 0.0;
        protected double    m_normal_y	    = 0.0;
        protected double    m_normal_z	    = 0.0;
        /// <summary>
        /// Above zero means rectangular, using both width and height; zero or below means circular,
        /// where m_connWidth is the diameter and m_connHeight is not read by the getters.
        /// </summary>
        protected Int16     m_connShapeId	= 0;
        protected Int16     m_connWidth		= 0;
        protected Int16     m_connHeight    = 0;

        public CQmdConnectionPort()
        {
            reset();
        }

        ~CQmdConnectionPort() { Dispose(false); }

        private void jCQmdConnectionPort_Destructor() {}

        public void reset()
        {
            m_id            = 0;
            m_pos_z         = 0.0;
            m_pos_y         = 0.0;
            m_pos_x         = 0.0;
            m_dir_z         = 0.0;
            m_dir_y         = 0.0;
            m_dir_x         = 0.0;
            m_normal_z      = 0.0;
            m_normal_y      = 0.0;
            m_normal_x      = 0.0;
            m_connShapeId   = 0;
            m_connHeight    = 0;
            m_connWidth     = 0;
        }

        public Int16 connectionId()
        {
            return m_id;
        }

        public void setConnectionId (Int16 id)
        {
            m_id = id;
        }

        public C3dPoint position()
        {
            C3dPoint pt = new C3dPoint();


            if (pt != null) {
                pt.x = m_pos_x;
                pt.y = m_pos_y;
                pt.z = m_pos_z;
            }
            return pt;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getPosition (ref C3dPoint pt)
        {
            if (pt == null) {
                C3dPoint temp = new C3dPoint();
                pt = temp;
                if (temp == null) { return false; }
            }

            pt.x = m_pos_x;
            pt.y = m_pos_y;
            pt.z = m_pos_z;

            // The coordinates are copied even when false is returned; false only says the port has
            // no positive id, such as id 0 after reset.
            if (m_id > 0) { return true; }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getPosition (ref double x, ref double y, ref double z)
        {
            x = m_pos_x;
            y = m_pos_y;
            z = m_pos_z;

            Boolean rb = (m_id > 0);
            return rb;
        }

        public void setPosition (C3dPoint pt)
        {
            if (pt != null) {
                m_pos_x = pt.x;
                m_pos_y = pt.y;
                m_pos_z = pt.z;
            }
        }

        public void setPosition (double x, double y, double z)
        {
            m_pos_x = x;
            m_pos_y = y;
            m_pos_z = z;
        }

        public C3dVector direction()
        {
            C3dVector vec = new C3dVector();

            if (vec != null) {
                vec.dx = m_dir_x;
                vec.dy = m_dir_y;
                vec.dz = m_dir_z;
            }
            return vec;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getDirection (ref C3dVector dir)
        {
            if (dir == null) {
                C3dVector temp = new C3dVector();
                dir = temp;
                if (temp == null) { return false; }
            }

            dir.dx = m_dir_x;
            dir.dy = m_dir_y;
            dir.dz = m_dir_z;

            // A direction counts as set when any component exceeds 0.01 in magnitude: (0, 0.02, 0)
            // gives true, while (0.005, -0.005, 0) gives false. The values are copied out either
            // way.
            if (Math.Abs (m_dir_x) > 0.01 || Math.Abs (m_dir_y) > 0.01 || 
                Math.Abs (m_dir_z) > 0.01) { return true; }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getDirection (ref double dx, ref double dy, ref double dz)
        {
            dx = m_dir_x;
            dy = m_dir_y;
            dz = m_dir_z;

            Boolean rb;
            // Same 0.01 test as the object overload, applied to the values just copied out.
            if (Math.Abs (dx) > 0.01 || Math.Abs (dy) > 0.01 || Math.Abs (dz) > 0.01)
            { rb = true; } else { rb = false; }
            return rb;
        }

        public void setDirection (C3dVector dir)
        {
            if (dir != null) {
                m_dir_x = dir.dx;
                m_dir_y = dir.dy;
                m_dir_z = dir.dz;
            }
        }

        public void setDirection (double dx, double dy, double dz)
        {
            m_dir_x = dx;
            m_dir_y = dy;
            m_dir_z = dz;
        }

        public C3dVector normal()
        {
            C3dVector vec = new C3dVector();

            if (vec != null) {
                vec.dx = m_normal_x;
                vec.dy = m_normal_y;
                vec.dz = m_normal_z;
            }
            return vec;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getNormal (ref C3dVector normal)
        {
            if (normal == null) {
                C3dVector temp = new C3dVector();
                normal = temp;
                if (temp == null) { return false; }
            }

            normal.dx = m_normal_x;
            normal.dy = m_normal_y;
            normal.dz = m_normal_z;

            // Same 0.01 rule as getDirection: the normal is copied out either way, and true means
            // at least one component is large enough to count.
            if (Math.Abs (m_normal_x) > 0.01 || Math.Abs (m_normal_y) > 0.01 || 
                Math.Abs (m_normal_z) > 0.01) { return true; }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getNormal (ref double dx, ref double dy, ref double dz)
        {
            dx = m_normal_x;
            dy = m_normal_y;
            dz = m_normal_z;

            Boolean rb;
            if (Math.Abs (dx) > 0.01 || Math.Abs (dy) > 0.01 || Math.Abs (dz) > 0.01)
            { rb = true; } else { rb = false; }
            return rb;
        }

        public void setNormal (C3dVector normal)
        {
            if (normal != null) {
                m_normal_x = normal.dx;
                m_normal_y = normal.dy;
                m_normal_z = normal.dz;
            }
        }

        public void setNormal (double dx, double dy, double dz)
        {
            m_normal_x = dx;
            m_normal_y = dy;
            m_normal_z = dz;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getConnectionSize (ref CConnectionSize connSize)
        {
            // connSize is dereferenced without a null check, so the caller must pass an object.
            // For example, shape 1 with width 10 and height 0 sets a 10 by 0 rectangle and returns
            // false, while shape 0 with width 8 sets a circle of diameter 8 and returns true.
            if (m_connShapeId > 0) {
                connSize.setRectangular (m_connWidth, m_connHeight);
                if (m_connWidth > 0 && m_connHeight > 0) { return true; } else { return false; }
            } else {
                connSize.setCircular (m_connWidth);
                Boolean rb = (m_connWidth > 0);
                return rb;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getConnectionSize (ref Int16 shapeId, ref Int16 width, ref Int16 height)
        {
            // shapeId is always written, whereas width and height depend on the shape branch
            // below.
            shapeId = m_connShapeId;
            if (m_connShapeId > 0) {
                width   = m_connWidth;
                height  = m_connHeight;
                if (m_connWidth > 0 && m_connHeight > 0) { return true; } else { return false; }
            } else {
                // For a circular port both outputs receive the width, since the diameter is the
                // extent in both directions.
                height  = m_connWidth;
                width   = m_connWidth;
                Boolean rb = (m_connWidth > 0);
                return rb;
            }
        }


        public void setConnectionSize (CConnectionSize connSize)
        {
            // Only a CConnectionSize whose isRectangular is true is stored as shape 1. Any other
            // shape value is stored as circular with shape 0, and its width goes into both fields.
            if (connSize.isRectangular()) {
                m_connShapeId = 1;
                m_connWidth     = connSize.width;
                m_connHeight    = connSize.height;
            } else {
                m_connShapeId = 0;
                Int16 temp  = connSize.width;
                m_connWidth     = temp;
                m_connHeight    = temp;
            }
        }

        public void setConnectionSize (Int16 shapeId, Int16 width, Int16 height)
        {
            // The values are stored as given, without normalizing. For a shape of zero or below,
            // the getters later ignore the height passed here.
            m_connShapeId   = shapeId;
            m_connWidth       = width;
            m_connHeight      = height;
        }

        public CConnectionSize connectionSize()
        {
            // Builds a new size with the same shape rule as getConnectionSize, but does not report
            // whether the dimensions are positive.
            CConnectionSize connSize = new CConnectionSize();

            if (connSize != null) {
                if (m_connShapeId > 0) {
                    connSize.setRectangular (m_connWidth, m_connHeight);
                } else {
                    connSize.setCircular ((m_connWidth));
                }
                return connSize;
            }
            return null;
        }

        void jCQmdConnectionPort_FinalRelease()
		{
		}

        //-------------------------------------------------------------------------------------
        // IDisposable Support
        //-------------------------------------------------------------------------------------
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing) {
                // Cleanup resources
                jCQmdConnectionPort_Destructor();
                return;
            }

            jCQmdConnectionPort_FinalRelease();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

	}									// end CQmdConnectionPort class
}										// end namespace

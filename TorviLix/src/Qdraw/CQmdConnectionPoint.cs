/*
 * Managed value holders for drawing geometry. C3dPoint and C3dVector each store three doubles, and
 * CQmdConnectionPoint stores an id, a position, a direction, a normal, a connection type id and a
 * three-part size as separate double and Int16 fields. The connection point hands out its
 * position, direction and normal either as freshly built C3dPoint or C3dVector objects or by
 * copying them into objects the caller passes in, so callers never share its fields. Every class
 * here implements IDisposable, but its release methods have empty bodies, so Dispose only
 * suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Qdraw
{

    public class C3dPoint  : IDisposable
    {
        protected double    m_x = 0.0;
        protected double    m_y = 0.0;
        protected double    m_z = 0.0;

        public C3dPoint()
        {
            m_x = 0.0;
            m_y = 0.0;
            m_z = 0.0;
        }

        ~C3dPoint() { Dispose(false); }
        private void jC3dPoint_Destructor() { }

        public void reset()
        {
            m_x = 0.0;
            m_y = 0.0;
            m_z = 0.0;
        }

        /// <summary>
        /// Builds a new point with the same coordinates, so later changes to either one leave the
        /// other untouched.
        /// </summary>
        public C3dPoint copy()
        {
            C3dPoint pt = new C3dPoint();

            pt.m_x = m_x;
            pt.m_y = m_y;
            pt.m_z = m_z;
            return pt;
        }

        public double x
        {
            get { return m_x; }
            set { m_x = value; }
        }

        public double y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        public double z
        {
            get { return m_z; }
            set { m_z = value; }
        }

        /// <summary>
        /// Copies the coordinates out through ref parameters, for callers that want plain doubles
        /// rather than three property reads.
        /// </summary>
        public void get (ref double x, ref double y, ref double z)
        {
            x = m_x;
            y = m_y;
            z = m_z;
        }

        public void set (double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        void jC3dPoint_FinalRelease()
        { }



        //-------------------------------------------------------------------------------------
        // IDisposable Support
        //-------------------------------------------------------------------------------------
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing) {
                // Cleanup code
                jC3dPoint_Destructor();
                return;
            }

            jC3dPoint_FinalRelease();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }



    public partial class C3dVector : IDisposable
    {
        protected double    m_dx = 0.0;
        protected double    m_dy = 0.0;
        protected double    m_dz = 0.0;

        public C3dVector()
        {
            m_dx = 0.0;
            m_dy = 0.0;
            m_dz = 0.0;
        }

        ~C3dVector() { Dispose(false); }
        private void jC3dVector_Destructor() { }

        public void reset()
        {
            m_dx = 0.0;
            m_dy = 0.0;
            m_dz = 0.0;
        }

        /// <summary>
        /// Builds a new vector with the same components, independent of this one.
        /// </summary>
        public C3dVector copy()
        {
            C3dVector vec = new C3dVector();

            vec.m_dx = m_dx;
            vec.m_dy = m_dy;
            vec.m_dz = m_dz;
            return vec;
        }

        public double dx
        {
            get { return m_dx; }
            set { m_dx = value; }
        }

        public double dy
        {
            get { return m_dy; }
            set { m_dy = value; }
        }

        public double dz
        {
            get { return m_dz; }
            set { m_dz = value; }
        }

        public void get (ref double dx, ref double dy, ref double dz)
        {
            dx = m_dx;
            dy = m_dy;
            dz = m_dz;
        }

        public void set (double dx, double dy, double dz)
        {
            m_dx = dx;
            m_dy = dy;
            m_dz = dz;
        }

        /// <summary>
        /// Flips the vector in place; for example, (1, -2, 0) becomes (-1, 2, 0).
        /// </summary>
        public void negate()
        {
            m_dx = -m_dx;
            m_dy = -m_dy;
            m_dz = -m_dz;
        }

        /// <summary>
        /// Builds the cross product with crossProductWith and normalizes that result in place. A
        /// null cross product is returned as null without normalizing, and this vector and v are
        /// not modified here.
        /// </summary>
        public C3dVector normalizedCrossProductWith (C3dVector v)
        {
            C3dVector cp = crossProductWith (v);
            if (cp != null) { cp.normalize(); }
            return cp;
        }


        void jC3dVector_FinalRelease()
        { }

        //-------------------------------------------------------------------------------------
        // IDisposable Support
        //-------------------------------------------------------------------------------------
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing) {
                // Cleanup resources
                jC3dVector_Destructor();
                return;
            }

            jC3dVector_FinalRelease();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }                                   // end 3dVector



	public class CQmdConnectionPoint  : IDisposable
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
        protected Int16     m_connTypeId	= 0;

        /// <summary>
        /// Hold the three size values that getSize and setSize exchange; nothing else in the class
        /// reads them.
        /// </summary>
        protected double    m_cx            = 0.0;
        protected double    m_cy            = 0.0;
        protected double    m_cz            = 0.0;

        public CQmdConnectionPoint()
        {
            // reset sets every field to zero, so a newly constructed point and a reset one are
            // identical.
            reset();
        }

        ~CQmdConnectionPoint() { Dispose(false); }

        private void jCQmdConnectionPoint_Destructor() {}

        public void reset()
        {
            m_id        = 0;
            m_pos_z		= 0.0;
            m_pos_y		= 0.0;
            m_pos_x		= 0.0;
            m_dir_z		= 0.0;
            m_dir_y		= 0.0;
            m_dir_x		= 0.0;
            m_normal_z	= 0.0;
            m_normal_y	= 0.0;
            m_normal_x	= 0.0;
            m_connTypeId = 0;

            m_cz        = 0.0;
            m_cy        = 0.0;
            m_cx        = 0.0;
        }

        public Int16 connectionId()
        {
            return m_id;
        }

        public void setConnectionId (Int16 id)
        {
            m_id = id;
        }

        /// <summary>
        /// Each call returns a new C3dPoint, so changing it does not move the connection point;
        /// call setPosition to store a change.
        /// </summary>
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

        public void getPosition (ref C3dPoint pt)
        {
            // A null pt is replaced by a new point, so the caller always receives a filled object;
            // an existing point is overwritten in place.
            if (pt == null) { 
                C3dPoint temp = new C3dPoint();
                pt = temp;
                if (temp == null) { return; }
            }
            pt.x = m_pos_x;
            pt.y = m_pos_y;
            pt.z = m_pos_z;
        }

        public void getPosition (ref double x, ref double y, ref double z)
        {
            x = m_pos_x;
            y = m_pos_y;
            z = m_pos_z;
        }

        public void setPosition (C3dPoint pt)
        {
            // A null point is ignored, and the stored position is kept unchanged.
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

        /// <summary>
        /// Same copy semantics as position: the returned vector is new on each call and does not
        /// share storage with this object.
        /// </summary>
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

        public void getDirection (ref C3dVector dir)
        {
            // A null dir is replaced by a new vector; an existing one has its components
            // overwritten.
            if (dir == null) {
                C3dVector temp = new C3dVector();
                dir = temp;
                if (temp == null) { return; }
            }
            dir.dx = m_dir_x;
            dir.dy = m_dir_y;
            dir.dz = m_dir_z;
        }

        public void getDirection (ref double dx, ref double dy, ref double dz)
        {
            dx = m_dir_x;
            dy = m_dir_y;
            dz = m_dir_z;
        }

        public void setDirection (C3dVector dir)
        {
            // A null vector is ignored, and the stored direction is kept.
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

        /// <summary>
        /// Returns a fresh copy of the stored normal, like direction.
        /// </summary>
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

        public void getNormal (ref C3dVector normal)
        {
            if (normal == null) { 
                C3dVector temp = new C3dVector();
                normal = temp;
                if (temp == null) { return; }
            }
            normal.dx = m_normal_x;
            normal.dy = m_normal_y;
            normal.dz = m_normal_z;
        }

        public void getNormal (ref double dx, ref double dy, ref double dz)
        {
            dx = m_normal_x;
            dy = m_normal_y;
            dz = m_normal_z;
        }

        public void setNormal (C3dVector normal)
        {
            // A null normal leaves the stored normal unchanged.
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

        public Int16 connectionTypeId()
        {
            return m_connTypeId;
        }

        /// <summary>
        /// The type id is stored as given, with no range check.
        /// </summary>
        public void setConnectionTypeId (Int16 typeId)
        {
            m_connTypeId = typeId;
        }

        public void getSize (ref double cx, ref double cy, ref double cz)
        {
            cx = m_cx;
            cy = m_cy;
            cz = m_cz;
        }

        /// <summary>
        /// The ref parameters are only read, never written back, so this behaves like a setter that
        /// takes values.
        /// </summary>
        public void setSize (ref double cx, ref double cy, ref double cz)
        {
            m_cx = cx;
            m_cy = cy;
            m_cz = cz;
        }

        void jCQmdConnectionPoint_FinalRelease()
		{
		}

        //-------------------------------------------------------------------------------------
        // IDisposable Support
        //-------------------------------------------------------------------------------------
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in empty methods, so disposal leaves every stored value in place
            // and readable.
            if (disposing) {
                // Cleanup resources
                jCQmdConnectionPoint_Destructor();
                return;
            }

            jCQmdConnectionPoint_FinalRelease();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }



	}									// end CQmdConnectionPoint class

}										// end namespace

/*
 * Plain managed data holders for plugin code. CMaterial stores a material's id, name, RGB parts
 * and shininess and transparency amounts. CProfilePoint stores a type id, a parameter value and an
 * optional 3D position. Both Dispose methods have empty bodies, and only
 * CMaterial.nearestAcadColor calls into Module1.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Qmodel;
using Qdraw;

namespace Qmodel
{
    /// <summary>
    /// Unlike CQmdMaterialColor, the id here is 32-bit. Every field starts at zero or the empty
    /// string, and reset restores that.
    /// </summary>
    public class CMaterial : IDisposable
    {
        protected Int32 MaterialId;   //material color id
        protected string m_name;     //name of material
        protected Int16 m_rgbRed;    //color red part of this material
        protected Int16 m_rgbGreen;  //color green part of this material
        protected Int16 m_rgbBlue;   //color blue part of this material
        protected Int16 m_shininessPrs;
        protected Int16 m_transparencyPrs;

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public CMaterial()
        {
            this.MaterialId = 0;
            this.m_name = "";
            this.m_rgbRed = 0;
            this.m_rgbGreen = 0;
            this.m_rgbBlue = 0;
            this.m_shininessPrs = 0;
            this.m_transparencyPrs = 0;
        }

        public void reset() 
        {
            this.MaterialId = 0;
            this.m_name = "";
            this.m_rgbRed = 0;
            this.m_rgbGreen = 0;
            this.m_rgbBlue = 0;
            this.m_shininessPrs = 0;
            this.m_transparencyPrs = 0;
        }

        public System.Int32 Id { get { return this.MaterialId; } set { this.MaterialId = value; } }
        public string Name { get { return this.m_name; } set { this.m_name = value; } }
        public System.Int16 rgbRed { get { return this.m_rgbRed; } set { this.m_rgbRed = value; } }
        public System.Int16 rgbBlue { get { return this.m_rgbBlue; } set { this.m_rgbBlue = value; } }
        public System.Int16 rgbGreen { get { return this.m_rgbGreen; } set { this.m_rgbGreen = value; } }
        /// <summary>
        /// Computed from the current RGB fields on every read and has no setter, so it always
        /// follows later rgb changes.
        /// </summary>
        public System.Int16 nearestAcadColor { get { return Module1.NearestAcadColor(m_rgbRed, m_rgbGreen, m_rgbBlue); } }
        public System.Int16 shininessPrs { get { return this.m_shininessPrs; } set { this.m_shininessPrs = value; } }
        public System.Int16 transparencyPrs { get { return this.m_transparencyPrs; } set { this.m_transparencyPrs = value; } }
    }

    public class CProfilePoint : IDisposable
    {
        protected sbyte ProfileTypeId;	// profile point type (profilePointTypeId)
        protected double m_value;
        /// <summary>
        /// Stays null until setPosition runs; position and Copy both handle the null case.
        /// </summary>
        protected C3dPoint PointData;      // position in 3d space

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public CProfilePoint()
        {
            this.ProfileTypeId = 0;
            this.m_value = 0;
            this.PointData = null;
        }
        /// <summary>
        /// Calls PointData.copy() instead of sharing the reference, and a missing point stays null
        /// in the clone.
        /// </summary>
        public CProfilePoint Copy()
        {
            CProfilePoint p = new CProfilePoint();
            p.ProfileTypeId = ProfileTypeId;
            p.m_value = m_value;
            p.PointData = (PointData != null) ? PointData.copy() : null;
            return p;
        }

        /// <summary>
        /// Casts the stored sbyte to the enum with no check that it names a defined member.
        /// </summary>
        public profilePointTypeId typeId { get { return (profilePointTypeId)ProfileTypeId; } }
        /// <summary>
        /// Builds a new point on every read. With no position set, it is left as new C3dPoint()
        /// creates it. Changes to the returned point never reach PointData.
        /// </summary>
        public Qdraw.C3dPoint position { get { Qdraw.C3dPoint p = new Qdraw.C3dPoint(); if (PointData != null) p.set(PointData.x, PointData.y, PointData.z); return p; } }
        public double parameterValue { get { return m_value; } }
        public void setTypeId(System.SByte ptyId) { this.ProfileTypeId = ptyId; }
        /// <summary>
        /// Creates the point on first use; later calls overwrite the same object.
        /// </summary>
        public void setPosition(double x, double y, double z) { if (PointData == null) PointData = new C3dPoint(); PointData.set(x, y, z); }
        public void setValue(double v) { this.m_value = v; }
    }
}

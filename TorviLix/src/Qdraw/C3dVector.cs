using System;

namespace Qdraw
{
    public partial class C3dVector
    {
        /// <summary>
        /// The cross product this x v as a new vector; null when v is null.
        /// </summary>
        public C3dVector crossProductWith (C3dVector v)
        {
            if (v == null) { return null; }

            C3dVector cp = new C3dVector();
            cp.m_dx = m_dy * v.m_dz - m_dz * v.m_dy;
            cp.m_dy = m_dz * v.m_dx - m_dx * v.m_dz;
            cp.m_dz = m_dx * v.m_dy - m_dy * v.m_dx;
            return cp;
        }

        /// <summary>
        /// Scales this vector to unit length in place. A zero vector is left as it is and false
        /// is returned.
        /// </summary>
        public bool normalize()
        {
            double len = Math.Sqrt(m_dx * m_dx + m_dy * m_dy + m_dz * m_dz);
            if (len <= 0.0) { return false; }

            m_dx /= len;
            m_dy /= len;
            m_dz /= len;
            return true;
        }
    }
}

/*
 * Holds a connection cross-section as a shape code plus width and height, where shape 0 means
 * circular and shape 1 rectangular. setCircular and setRectangular set the code and both
 * dimensions together, while the properties write any single field directly, with no checks.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace TorviLix
{

	public class CConnectionSize  : IDisposable
	{
        /// <summary>
        /// 0 means circular and 1 rectangular. The shape setter also accepts other values, for
        /// which isCircular and isRectangular both return false; for example, shape 2 is neither.
        /// </summary>
        protected Int16     m_shape = 0;
        protected Int16     m_w     = 0;
        protected Int16     m_h     = 0;

        public CConnectionSize()
        {
            m_shape = 0;
            m_w		= 0;
            m_h     = 0;
        }

        ~CConnectionSize() { Dispose(false); }

        private void jCConnectionSize_Destructor() {}

        public void reset()
        {
            m_shape = 0;
            m_w		= 0;
            m_h     = 0;
        }

        public void setCircular (Int16 diameter)
        {
            // A circle of diameter 12 stores 12 as both width and height, so width and height read
            // the diameter without the caller checking the shape first.
            m_shape     = 0;
            m_h         = diameter;
            m_w         = diameter;
        }

        public void setRectangular (Int16 width, Int16 height)
        {
            // Sets the shape code and both dimensions in one call, so no intermediate mix of old
            // and new values is left behind.
            m_shape     = 1;
            m_w         = width;
            m_h         = height;
        }

        public Int16 shape
        {
            get {  return m_shape; }
            set { m_shape = value; }
        }

        public Int16 width
        {
            get {  return m_w; }
            set { m_w = value; }
        }

        public Int16 height
        {
            get {  return m_h; }
            set { m_h = value; }
        }



        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean isCircular()
        {
            Boolean rb = (m_shape == 0);
            return rb;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean isRectangular()
        {
            Boolean rb = (m_shape == 1);
            return rb;
        }



        void jCConnectionSize_FinalRelease()
        {
        }


        //-------------------------------------------------------------------------------------
        // IDisposable Support
        //-------------------------------------------------------------------------------------
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches run empty methods, so disposal changes no field.
            if (disposing) {
                // Cleanup resources
                jCConnectionSize_Destructor();
                return;
            }

            jCConnectionSize_FinalRelease();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}									// end CConnectionSize class

}										// end namespace

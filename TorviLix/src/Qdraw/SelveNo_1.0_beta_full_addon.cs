using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Diagnostics.Contracts;

namespace Qdraw
{
	/// <summary>
	/// Qdraw calculation parameter ("qmd variable"). 
	/// </summary>
	public class CQmdParameter : IDisposable
	{
		protected string m_id;
		protected string m_desc;
		protected string m_value;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qdraw.CQmdParameter"/> class.
		/// </summary>
		public CQmdParameter()
		{
			m_id= m_desc= m_value= "";
		}

		~CQmdParameter()
		{
			// Calls Dispose(false).
			Dispose(false); //!disposing
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void reset()
		{
			m_id= m_desc= m_value= "";
		}

		public string id
		{
			get 
			{
				return m_id;
			}
			set 
			{
				m_id= value;
			}
		}
		
		public string desc
		{
			get 
			{
				return m_desc;
			}
			set 
			{
				m_desc= value;
			}
		}
		
		public string value
		{
			get 
			{
				return m_value;
			}
			set 
			{
				m_value= value;
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Qdraw.CQmdParameter"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this); 
		}

		#region protected Methods

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally 
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c>if both unmanaged and managed resources are to be released, <c>false</c>
		/// if only unmanaged resources are to be freed.</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) { 
				// Dispose managed resources.
				reset();
			}
		}
		#endregion
	}//end of class


	/// <summary>
	/// Qdraw calculation variable. 
	/// </summary>
	public class CQmdVariable : IDisposable
	{
		protected string m_id;
		protected string m_desc;
		protected double m_value;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qdraw.CQmdVariable"/> class.
		/// </summary>
		public CQmdVariable()
		{
			m_id= m_desc= "";
			m_value= 0.0;
		}

		~CQmdVariable()
		{
			// Calls Dispose(false).
			Dispose(false); //!disposing
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void reset()
		{
			m_id= m_desc= "";
			m_value= 0.0;
		}

		public string id
		{
			get 
			{
				return m_id;
			}
			set 
			{
				m_id= value;
			}
		}
		
		public string desc
		{
			get 
			{
				return m_desc;
			}
			set 
			{
				m_desc= value;
			}
		}
		
		public double value
		{
			get 
			{
				return m_value;
			}
			set 
			{
				m_value= value;
			}
		}
		
		/// <summary>
		/// Releases all resources used by this <see cref="Qdraw.CQmdVariable"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this); 
		}

		#region protected Methods

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally 
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c>if both unmanaged and managed resources are to be released, <c>false</c>
		/// if only unmanaged resources are to be freed.</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) { 
				// Dispose managed resources.
				reset();
			}
		}
		#endregion
	}//end of class
}

namespace Qdraw
{
	/// <summary>
	/// Represents a variable-node-model.
	/// </summary>
	public class C3dGmodel : IDisposable
	{
		/// <summary>
		/// The pointer to the model.
		/// </summary>
		protected unsafe CGmModel* nativeModelHandle;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qdraw.C3dGmodel"/> class.
		/// </summary>
		public unsafe C3dGmodel()
		{
			// The native model is allocated raw first and then constructed by xq; if construction
			// throws, the raw block is freed and the exception rethrown, so no half-built object
			// leaks. A null allocation leaves the handle null, and every method then falls back to
			// its no-op or false result.
			CGmModel* model= (CGmModel*)Module1.@new(16ul);
			try
			{
				nativeModelHandle= (model != null) ? Module1.xq(model) : null;
			}
			catch
			{
				Module1.delete((void*)model);
				throw;
			}
		}
 
		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		~C3dGmodel()
		{
			// Calls Dispose(false).
			Dispose(false); //!disposing
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public unsafe void reset()
		{
			CGmModel* gm;
			gm= nativeModelHandle;
			if (gm != null) {
				Module1.xs(gm);
			}
		}

		/// <summary>
		/// Gets the number of nodes.
		/// </summary>
		/// <returns></returns>
		public unsafe int nmbOfNodes()
		{
			CGmModel* gm;
			gm= nativeModelHandle;
			if (gm != null) {
				return Module1.ki(gm);
			}
			return 0;
		}

		/// <summary>
		/// Appends the model data from another model.
		/// </summary>
		/// <param name="gmFrom">The gm from.</param>
		/// <returns>
		/// <c>true</c> if the data was appended, <c>false</c> otherwise.
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool appendModeldataFrom(C3dGmodel gmFrom)
		{
			CGmModel* gm;
			CGmModel* gmSrc;
			gm= nativeModelHandle;
			// A null source wrapper and a source whose native model is already released both yield
			// false, just like a released target.
			gmSrc= (gmFrom != null) ? gmFrom.nativeModelHandle : null;
			if (gm != null && gmSrc != null) {
				return Module1.xt(gm, gmSrc);
			}
			return false;
		}

		/// <summary>
		/// Scales the specified kx.
		/// </summary>
		/// <param name="kx">The kx.</param>
		/// <param name="ky">The ky.</param>
		/// <param name="kz">The kz.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool scale(double kx, double ky, double kz)
		{
			CGmModel* gm;
			gm= nativeModelHandle;
			if (gm != null) {
				return Module1.xx(gm, kx, ky, kz);
			}
			return false;
		}

		/// <summary>
		/// Writes the model's nodes to the stream, 28 bytes a node.
		/// </summary>
		/// <param name="ms">The stream; emptied first, or created when null.</param>
		/// <returns>
		/// <c>true</c> if the model had nodes to write, <c>false</c> otherwise.
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getGmModel(ref MemoryStream ms)
		{
			CGmModel* gm;
			CQbStreamBuffer* sb;
			if (ms != null) {
				ms.SetLength(0);
			}
			else {
				ms= new MemoryStream();
			}
			gm= nativeModelHandle;
			if (gm != null) {
				sb= Module1.GetGmModelStream(gm);
				if (Module1.pf(sb)>0 && Module1.iw(ref ms, Module1.ph(sb), Module1.pf(sb), true)) {
					ms.Seek(0, SeekOrigin.Begin);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Adds a surface colour, used by the faces added after it.
		/// </summary>
		/// <param name="colorId">The colour id.</param>
		/// <param name="r">The red part, 0 to 255.</param>
		/// <param name="g">The green part.</param>
		/// <param name="b">The blue part.</param>
		public unsafe void addSurfaceColor(int colorId, int r, int g, int b)
		{
			CGmModel* gm;
			gm= nativeModelHandle;
			if (gm != null) {
				Module1.AddGmModelSurfaceColor(gm, colorId, r, g, b);
			}
		}
		/// <summary>
		/// Moves and rotates the model so that the frame (origin, x axis, z axis) given first
		/// lands on the frame given second.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool moveAndRotate(C3dPoint fromOrigin, C3dVector fromX, C3dVector fromZ, C3dPoint toOrigin, C3dVector toX, C3dVector toZ)
		{
			CGmModel* gm;
			gm= nativeModelHandle;
			if (gm != null && fromOrigin != null && fromX != null && fromZ != null && toOrigin != null && toX != null && toZ != null) {
				double* from= stackalloc double[9] { fromOrigin.x, fromOrigin.y, fromOrigin.z, fromX.dx, fromX.dy, fromX.dz, fromZ.dx, fromZ.dy, fromZ.dz };
				double* to= stackalloc double[9] { toOrigin.x, toOrigin.y, toOrigin.z, toX.dx, toX.dy, toX.dz, toZ.dx, toZ.dy, toZ.dz };
				return Module1.MoveAndRotateGmModel(gm, from, to);
			}
			return false;
		}
		/// <summary>
		/// Adds a polyline through the points.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="pen">The pen.</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool addPolyLine(C3dPoint[] points, int pen)
		{
			return addPoints(points, pen, false);
		}
		/// <summary>
		/// Adds a face with the points as its corners.
		/// </summary>
		/// <param name="points">The corners.</param>
		/// <param name="pen">The pen.</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool addPolyFace(C3dPoint[] points, int pen)
		{
			return addPoints(points, pen, true);
		}
		/// <summary>
		/// Adds a circular face (a ring from the inner to the outer radius).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool addCircularFace(C3dPoint center, C3dVector normal, double innerRadius, double outerRadius, int pen)
		{
			CGmModel* gm;
			gm= nativeModelHandle;
			if (gm != null && center != null && normal != null) {
				return Module1.AddGmModelCircularFace(gm, center.x, center.y, center.z, normal.dx, normal.dy, normal.dz, innerRadius, outerRadius, pen);
			}
			return false;
		}
		private unsafe bool addPoints(C3dPoint[] points, int pen, [MarshalAs(UnmanagedType.U1)] bool face)
		{
			CGmModel* gm;
			gm= nativeModelHandle;
			// A line needs two points; an empty or null array adds nothing.
			if (gm == null || points == null || points.Length < 2) {
				return false;
			}
			double[] xyz= new double[points.Length*3];
			for (int i= 0; i<points.Length; ++i) {
				xyz[3*i]= points[i].x;
				xyz[3*i+1]= points[i].y;
				xyz[3*i+2]= points[i].z;
			}
			fixed (double* p= xyz) {
				return face ? Module1.AddGmModelPolyFace(gm, p, points.Length, pen) : Module1.AddGmModelPolyLine(gm, p, points.Length, pen);
			}
		}
		/// <summary>
		/// Returns the native model.
		/// </summary>
		/// <returns></returns>
		protected internal unsafe CGmModel* nativeModel()
		{
			return nativeModelHandle;
		}

		/// <summary>
		/// Sets the native model.
		/// </summary>
		/// <param name="gmFrom">The gm from.</param>
		protected internal unsafe void setNativeModel(CGmModel* gmFrom)
		{
			// Only the content of gmFrom is passed to wn with this model as the target; this
			// instance keeps its own handle, and gmFrom stays owned by whoever handed it in.
			CGmModel* gm= nativeModelHandle;
			if (gm != null) {
				Module1.wn(gm, gmFrom);
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Qdraw.C3dGmodel"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this); 
		}
		#region protected Methods

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally 
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c>if both unmanaged and managed resources are to be released, <c>false</c>
		/// if only unmanaged resources are to be freed.</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both paths release the native model.
			CGmModel* gm;
			// Both the finalizer and Dispose come here; the handle is cleared after xr and delete
			// so a second call finds null and does nothing, which keeps a disposed instance from
			// freeing the same block twice.
			gm= nativeModelHandle;
			if (gm != null) {
				Module1.xr(gm);
				Module1.delete((void*)gm);
				nativeModelHandle= null;
			}
		}
		#endregion
	}//end of class
}

namespace Qdraw
{
	/// <summary>
	/// Qdraw carrier for geometry definition data.
	/// </summary>
	public class C3dGeometry : IDisposable
	{
		/// <summary>
		/// Pointer to a geometry definition data object.
		/// </summary>
		protected unsafe CQ3dGeometry* nativeGeomHandle;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qdraw.C3dGeometry"/> class.
		/// </summary>
		public unsafe C3dGeometry()
		{
			// Same two-step pattern as the model wrapper: raw allocation, construction through uw,
			// and the raw block is freed if construction throws.
			CQ3dGeometry* geom= (CQ3dGeometry*)Module1.@new(153ul);
			try
			{
				nativeGeomHandle= (geom != null) ? Module1.uw(geom) : null;
			}
			catch
			{
				Module1.delete((void*)geom);
				throw;
			}
		}
 
		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		~C3dGeometry()
		{
			// Calls Dispose(false).
			Dispose(false); //!disposing
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public unsafe void reset()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.uy(pg);
			}
		}

		/// <summary>
		/// Sets the view mode.
		/// </summary>
		/// <param name="vm">The vm.</param>
		public unsafe void setViewMode(viewMode vm)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.uz(pg, (short)vm, true);
			}
		}

		/// <summary>
		/// Uses the original picture origin.
		/// </summary>
		public unsafe void useOriginalPictureOrigin()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				// Flag value 1 is set here through va; enableTextVisibilityInRenderedMode sets and
				// clears flag 2 through va and vb, so the two settings use different bits.
				Module1.va(pg, 1);
			}
		}

		/// <summary>
		/// Uses the pen definitions by qmodel.
		/// </summary>
		public unsafe void usePenDefinitionsByQmodel()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vc(pg);
			}
		}

		/// <summary>
		/// Initializes the pen.
		/// </summary>
		/// <param name="nmb">The NMB.</param>
		/// <param name="styleId">The style id.</param>
		/// <param name="width">The width.</param>
		/// <param name="widthIsPixels">if set to <c>true</c> [width is pixels].</param>
		/// <param name="rgbRed">The RGB red.</param>
		/// <param name="rgbGreen">The RGB green.</param>
		/// <param name="rgbBlue">The RGB blue.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool initPen(penNmb nmb, penStyle styleId, short width, [MarshalAs(UnmanagedType.U1)] bool widthIsPixels, short rgbRed, short rgbGreen, short rgbBlue)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				return Module1.vd(pg, (short)nmb, (short)styleId, width, widthIsPixels, rgbRed, rgbGreen, rgbBlue);
			}
			return false;
		}

		/// <summary>
		/// Uses all dimtext settings by qmodel.
		/// </summary>
		public unsafe void useAllDimtextSettingsByQmodel()
		{
			// Equivalent to calling useDimtextHeightByQmodel, useDimlineArrowLengthByQmodel and
			// useDimtextColorByQmodel in that order.
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.ve(pg);
				Module1.vi(nativeGeomHandle);
				Module1.vg(nativeGeomHandle);
			}
		}

		/// <summary>
		/// Uses the dimtext height by qmodel.
		/// </summary>
		public unsafe void useDimtextHeightByQmodel()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.ve(pg);
			}
		}

		/// <summary>
		/// Sets the height of the dimtext.
		/// </summary>
		/// <param name="height">The height.</param>
		/// <param name="isPixels">if set to <c>true</c> [is pixels].</param>
		public unsafe void setDimtextHeight(short height, [MarshalAs(UnmanagedType.U1)] bool isPixels)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vf(pg, height, isPixels);
			}
		}

		/// <summary>
		/// Uses the dimline arrow length by qmodel.
		/// </summary>
		public unsafe void useDimlineArrowLengthByQmodel()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vi(pg);
			}
		}

		/// <summary>
		/// Sets the length of the dimline arrow.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <param name="isPixels">if set to <c>true</c> [is pixels].</param>
		public unsafe void setDimlineArrowLength(float length, [MarshalAs(UnmanagedType.U1)] bool isPixels)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vj(pg, length, isPixels);
			}
		}

		/// <summary>
		/// Uses the dimtext color by qmodel.
		/// </summary>
		public unsafe void useDimtextColorByQmodel()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vg(pg);
			}
		}

		/// <summary>
		/// Sets the color of the dimtext.
		/// </summary>
		/// <param name="r">The r.</param>
		/// <param name="g">The g.</param>
		/// <param name="b">The b.</param>
		public unsafe void setDimtextColor(short r, short g, short b)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vh(pg, r, g, b);
			}
		}

		/// <summary>
		/// Sets the calculation resolution.
		/// </summary>
		/// <param name="cr">The cr.</param>
		public unsafe void setCalculationResolution(calculationResolution cr)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.wk(pg, (short)cr);
			}
		}

		/// <summary>
		/// Enables the text visibility in rendered mode.
		/// </summary>
		/// <param name="b">if set to <c>true</c> [b].</param>
		public unsafe void enableTextVisibilityInRenderedMode([MarshalAs(UnmanagedType.U1)] bool b)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				if (b) {
					Module1.va(pg, 2);
				} else {
					Module1.vb(pg, 2);
				}
			}
		}

		/// <summary>
		/// Enables the render perspective.
		/// </summary>
		/// <param name="b">if set to <c>true</c> [b].</param>
		public unsafe void enableRenderPerspective([MarshalAs(UnmanagedType.U1)] bool b)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.li(pg, b);
			}
		}

		/// <summary>
		/// Enables the pixel FMT optimization.
		/// </summary>
		/// <param name="b">if set to <c>true</c> [b].</param>
		public unsafe void enablePixelFmtOptimization([MarshalAs(UnmanagedType.U1)] bool b)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.lj(pg, b);
			}
		}

		/// <summary>
		/// Enables the render anti alias.
		/// </summary>
		/// <param name="b">if set to <c>true</c> [b].</param>
		public unsafe void enableRenderAntiAlias([MarshalAs(UnmanagedType.U1)] bool b)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.lk(pg, b);
			}
		}

		/// <summary>
		/// Sets the wireframe BKG color.
		/// </summary>
		/// <param name="r">The r.</param>
		/// <param name="g">The g.</param>
		/// <param name="b">The b.</param>
		public unsafe void setWireframeBkgColor(short r, short g, short b)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vw(pg, r, g, b);
			}
		}

		/// <summary>
		/// Sets the render BKG color.
		/// </summary>
		/// <param name="r">The r.</param>
		/// <param name="g">The g.</param>
		/// <param name="b">The b.</param>
		public unsafe void setRenderBkgColor(short r, short g, short b)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vv(pg, r, g, b);
			}
		}

		/// <summary>
		/// Sets the view angle.
		/// </summary>
		/// <param name="horizontal_deg">The horizontal_deg.</param>
		/// <param name="vertical_deg">The vertical_deg.</param>
		public unsafe void setViewAngle(float horizontal_deg, float vertical_deg)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vl(pg, horizontal_deg, vertical_deg);
			}
		}

		/// <summary>
		/// Sets the default view direction.
		/// </summary>
		public unsafe void setDefaultViewDirection()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vp(pg);
			}
		}

		/// <summary>
		/// Rotates the view angle horizontal.
		/// </summary>
		/// <param name="fiiDeg">The fii deg.</param>
		public unsafe void rotateViewAngleHorizontal(float fiiDeg)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vn(pg, fiiDeg);
			}
		}

		/// <summary>
		/// Rotates the view angle vertical.
		/// </summary>
		/// <param name="fiiDeg">The fii deg.</param>
		public unsafe void rotateViewAngleVertical(float fiiDeg)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vo(pg, fiiDeg);
			}
		}

		/// <summary>
		/// Zooms the specified kz.
		/// </summary>
		/// <param name="kz">The kz.</param>
		public unsafe void zoom(float kz)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vt(pg, kz);
			}
		}

		/// <summary>
		/// Sets the zoom plus point.
		/// </summary>
		/// <param name="xPix">The x pix.</param>
		/// <param name="yPix">The y pix.</param>
		/// <param name="kZoom">The k zoom.</param>
		public unsafe void setZoomPlusPoint(int xPix, int yPix, float kZoom)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.vu(pg, xPix, yPix, kZoom);
			}
		}

		/// <summary>
		/// Determines whether this geometry has a qmodel.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this geometry has a qmodel; otherwise, <c>false</c>.
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasQmodel()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			// A geometry counts as having a qmodel only when wr returns false for its qmodel; a
			// released geometry always reports false.
			if (pg != null && Module1.wr(Module1.ToQmodelNative(pg))==false) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the Model.
		/// </summary>
		/// <param name="qm">The Qm.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getQModel(ref MemoryStream qm)
		{
			CQ3dGeometry* pg;
			CQbStreamBuffer* sb;
			MemoryStream qmLoc;
			// The caller's stream is emptied first, or a new one is created when none is given; on
			// every failure path the caller is therefore left with an empty stream, never the
			// previous content.
			qmLoc= qm;
			if (qmLoc != null) {
				qmLoc.SetLength(0);
			}
			else {
				qm= new MemoryStream();
			}
			pg= nativeGeomHandle;
			if (pg != null && qm != null) {
				sb= Module1.le(pg);
				// An empty native buffer counts as failure, so a true result always means at least
				// one byte was copied.
				if (Module1.pf(sb)>0) {
					if (Module1.iw(ref qm, Module1.ph(sb), Module1.pf(sb), true)) {
						// The stream is rewound so the caller can read from the start straight
						// away.
						qm.Seek(0, SeekOrigin.Begin);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the qmodel from a stream, read from its start.
		/// </summary>
		/// <param name="qm">The qmodel stream.</param>
		/// <returns>
		/// <c>true</c> if the stream held a model, <c>false</c> otherwise.
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setQModel(ref MemoryStream qm)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null && qm != null && qm.Length > 0) {
				byte[] data= qm.ToArray();
				fixed (byte* p= data) {
					return Module1.SetGeometryModelStream(pg, p, data.Length);
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the qmodel parameter set values ("key=value;..." text).
		/// </summary>
		/// <param name="prs">The parameter set values.</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setQmodelParameterSetValues(string prs)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				fixed (char* p= prs ?? string.Empty) {
					return Module1.SetGeometryParameterSetValues(pg, p);
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the connection ports of the evaluated model. The array is resized to the number
		/// of ports.
		/// </summary>
		/// <param name="ports">The ports.</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getConnectionPorts(ref CQmdConnectionPort[] ports)
		{
			CQ3dGeometry* pg;
			Qutil.CGmConnectionPointArray* cps;
			pg= nativeGeomHandle;
			cps= (pg != null) ? Module1.GetGeometryConnectionPoints(pg) : null;
			int cnt= (cps != null) ? Module1.GetConnectionPointCount(cps) : 0;
			if (ports == null) {
				ports= new CQmdConnectionPort[cnt];
			}
			else {
				Array.Resize(ref ports, cnt);
			}
			double* v= stackalloc double[13];
			for (int i= 0; i<cnt; ++i) {
				// id, position, direction, normal, shape, width, height
				if (!Module1.GetGeometryConnectionPoint(cps, i, v)) {
					return false;
				}
				ports[i]= new CQmdConnectionPort();
				ports[i].setConnectionId((short)v[0]);
				ports[i].setPosition(v[1], v[2], v[3]);
				ports[i].setDirection(v[4], v[5], v[6]);
				ports[i].setNormal(v[7], v[8], v[9]);
				ports[i].setConnectionSize((short)v[10], (short)v[11], (short)v[12]);
			}
			return pg != null;
		}

		/// <summary>
		/// Gets the qmodel parameter set values.
		/// </summary>
		/// <param name="prs">The prs.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getQmodelParameterSetValues(ref string prs)
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				// prs is always assigned: the native text on success, an empty string when the
				// geometry has been released.
				prs= new string(Module1.lf(pg));
				return true;
			}
			prs= "";
			return false;
		}

		/// <summary>
		/// Updates the qmodel calculations.
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool updateQmodelCalculations()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				return Module1.wj(pg);
			}
			return false;
		}

		/// <summary>
		/// Appends the and scale pic from.
		/// </summary>
		/// <param name="qm">The qm.</param>
		/// <param name="minCpId">The min cp id.</param>
		/// <param name="maxCpId">The max cp id.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool appendAndScalePicFrom(ref C3dGeometry qm, short minCpId, short maxCpId)
		{
			CQ3dGeometry* pg;
			CQ3dGeometry* pgAppSrc;
			pg= nativeGeomHandle;
			// The source is taken by ref but never replaced; a null source or a released source
			// yields false.
			pgAppSrc= (qm != null) ? qm.nativeGeomHandle : null;
			if (pg != null && pgAppSrc != null) {
				return Module1.vz(pg, pgAppSrc, minCpId, maxCpId);
			}
			return false;
		}

		/// <summary>
		/// Appends the materials and picture.
		/// </summary>
		/// <param name="qm">The qm.</param>
		/// <param name="gm">The gm.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool appendMaterialsAndPicture(C3dGeometry qm, C3dGmodel gm)
		{
			// All three wrappers and the picture model handle must be live; if any is null,
			// nothing is appended and false is returned.
			if (nativeGeomHandle != null && qm != null && qm.nativeGeomHandle != null && gm != null) {
				CGmModel* g1;
				g1= gm.nativeModel();
				if (g1 != null) {
					return Module1.wa(nativeGeomHandle, qm.nativeGeomHandle, g1);
				}
			}
			return false;
		}

		/// <summary>
		/// Calculates the picture model.
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool calculatePictureModel()
		{
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null) {
				return Module1.uc(pg);
			}
			return false;
		}

		/// <summary>
		/// Gets the picture model.
		/// </summary>
		/// <param name="gm">The gm.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getPictureModel(ref C3dGmodel gm)
		{
			// A new model is created when the caller passes null, so the ref argument is non-null
			// afterwards even when false is returned.
			if (gm == null) {
				gm= new C3dGmodel();
			}
			CQ3dGeometry* pg;
			pg= nativeGeomHandle;
			if (pg != null && gm != null) {
				// The picture model's content goes into the caller's model through wn; the
				// returned wrapper owns its own native model and does not alias the geometry's.
				gm.setNativeModel(Module1.lh(pg));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pictures the model.
		/// </summary>
		/// <returns></returns>
		public unsafe C3dGmodel pictureModel()
		{
			C3dGmodel gm;
			CQ3dGeometry* pg;
			// A fresh model is created on every call; when the geometry has been released it is
			// dropped and null is returned, leaving it to the finalizer.
			gm= new C3dGmodel();
			pg= nativeGeomHandle;
			if (pg != null && gm != null) {
				gm.setNativeModel(Module1.lh(pg));
				return gm;
			}
			return null;
		}

		/// <summary>
		/// Sets the picture model.
		/// </summary>
		/// <param name="gm">The gm.</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setPictureModel(C3dGmodel gm)
		{
			if (nativeGeomHandle != null && gm != null) {
				CGmModel* g1;
				g1= gm.nativeModel();
				if (g1 != null) {
					// The reverse of getPictureModel: gm's content goes into the geometry's
					// picture model, and gm keeps its own handle.
					Module1.wn(Module1.lh(nativeGeomHandle), g1);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the native geometry.
		/// </summary>
		/// <returns></returns>
		protected internal unsafe CQ3dGeometry* nativeGeom()
		{
			return nativeGeomHandle;
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Qdraw.C3dGeometry"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this); 
		}
		#region protected Methods

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally 
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c>if both unmanaged and managed resources are to be released, <c>false</c>
		/// if only unmanaged resources are to be freed.</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both paths release the native geometry.
			CQ3dGeometry* pg;
			// Shared release path for the finalizer and Dispose; nulling the handle makes repeated
			// disposal a no-op and turns every later call into its null-handle fallback.
			pg= nativeGeomHandle;
			if (pg != null) {
				Module1.ux(pg);
				Module1.delete((void*)pg);
				nativeGeomHandle= null;
			}
		}
		#endregion
	}//end of class
}

namespace Qdraw
{
	/// <summary>
	/// Qdraw carrier for 3d control related data.
	/// </summary>
	public partial class C3dControl
	{
		/// <summary>
		/// m_hqd.
		/// </summary>
		private unsafe qd_handle_type* m_hqd;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qdraw.C3dControl"/> class.
		/// </summary>
		/// <param name="hwndQd">The hwnd qd.</param>
		public unsafe C3dControl(IntPtr hwndQd)
		{
			// If the native control cannot be created, m_hqd stays null and every method on this
			// instance does nothing.
			m_hqd= Module1.qd_init_qd_ctrl((HWND__*)hwndQd.ToPointer(), null);
			if (m_hqd != null) {
				Module1.qd_grid_set_mode(m_hqd, 0);
				Module1.qd_set_text3Dmode(m_hqd, 1);
				// 32512 is the Win32 predefined arrow cursor id, passed as a resource pointer.
				Module1.qd_cursor_set(m_hqd, Module1.LoadCursorW(null, (char*)32512 /*IDC_ARROW*/), 0);
				// This combines the bits the enable and disable methods below use one by one:
				// 131072 for left-button rotate and 64 for perspective in rendered mode, plus 2
				// and 1. Bit 65536, text in rendered mode, is not in this set.
				Module1.qd_enable_fnc(m_hqd, 131072 | 64 | 2 | 1);
				Module1.qd_facepicbkg_set(m_hqd, 50, 180, 230);
				Module1.qd_dragallowedmode_set(m_hqd, 2);
				Module1.qd_facepicmousemode_set(m_hqd, 1|2|4|8);
				// Picture mode 1 is the rendered mode, matching setRenderedMode; setEdgepicMode
				// switches it to 0.
				Module1.qd_picmode_set(m_hqd, 1);
			}
		}

		/// <summary>
		/// Sets the color of the rendered BKG.
		/// </summary>
		/// <param name="r">The r.</param>
		/// <param name="g">The g.</param>
		/// <param name="b">The b.</param>
		public unsafe void setRenderedBkgColor(int r, int g, int b)
		{
			if (m_hqd != null) {
				Module1.qd_facepicbkg_set(m_hqd, (short)r, (short)g, (short)b);
			}
		}

		/// <summary>
		/// Enables the left BTN rotate.
		/// </summary>
		public unsafe void enableLeftBtnRotate()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_enable_fnc(h, 131072);
			}
		}

		/// <summary>
		/// Disables the left BTN rotate.
		/// </summary>
		public unsafe void disableLeftBtnRotate()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_disable_fnc(h, 131072);
			}
		}

		/// <summary>
		/// Enables the text in rendered mode.
		/// </summary>
		public unsafe void enableTextInRenderedMode()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_enable_fnc(h, 65536);
			}
		}

		/// <summary>
		/// Disables the text in rendered mode.
		/// </summary>
		public unsafe void disableTextInRenderedMode()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_disable_fnc(h, 65536);
			}
		}

		/// <summary>
		/// Enables the perspective in rendered mode.
		/// </summary>
		public unsafe void enablePerspectiveInRenderedMode()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_enable_fnc(h, 64);
			}
		}

		/// <summary>
		/// Disables the perspective in rendered mode.
		/// </summary>
		public unsafe void disablePerspectiveInRenderedMode()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_disable_fnc(h, 64);
			}
		}

		/// <summary>
		/// Sets the edgepic mode.
		/// </summary>
		public unsafe void setEdgepicMode()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_picmode_set(h, 0);
			}
		}

		/// <summary>
		/// Sets the rendered mode.
		/// </summary>
		public unsafe void setRenderedMode()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_picmode_set(h, 1);
			}
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public unsafe void reset()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				// Objects are deleted first and the view is invalidated after, so the next paint
				// shows an empty picture.
				Module1.qd_obj_delete_all(h);
			}
			h= m_hqd;
			if (h != null) {
				Module1.qd_invapic(h);
			}
		}

		/// <summary>
		/// Redraws this instance.
		/// </summary>
		public unsafe void redraw()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_invapic(h);
			}
		}

		/// <summary>
		/// Zooms the specified zoom ratio.
		/// </summary>
		/// <param name="zoomRatio">The zoom ratio.</param>
		public unsafe void zoom(float zoomRatio)
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				// The view is always fitted to extents first, so zoomRatio is applied relative to
				// the fitted view and not to the current zoom.
				Module1.qd_zoom_extents(h);
				// Ratios within 0.02 of 1 leave the fitted view as it is; for example 1.01 has no
				// effect, while 1.05 zooms out.
				if (Math.Abs(zoomRatio-1f) > 0.020f) {
					Module1.qd_zoom_minus(m_hqd, zoomRatio);
				}
			}
		}

		/// <summary>
		/// Views the model.
		/// </summary>
		/// <param name="gm">The gm.</param>
		/// <param name="resetZoom">if set to <c>true</c> [reset zoom].</param>
		public void viewModel(C3dGeometry gm, [MarshalAs(UnmanagedType.U1)] bool resetZoom)
		{
			viewModel(gm, resetZoom, true);
		}

		/// <summary>
		/// Processes the native window messages.
		/// </summary>
		/// <param name="hwnd">The HWND.</param>
		/// <param name="msg">The MSG.</param>
		/// <param name="wpar">The wpar.</param>
		/// <param name="lpar">The lpar.</param>
		/// <returns></returns>
		public unsafe int wndProc(IntPtr hwnd, int msg, IntPtr wpar, IntPtr lpar)
		{
			// The native window procedure is called directly, with no check of the control handle,
			// so it works even when initialization failed.
			return (int) Module1.qd_wndproc_func((HWND__*)hwnd.ToPointer(), (uint)msg, wpar.ToPointer(), lpar.ToPointer());
		}
		
		/// <summary>
		/// Initializes the pen.
		/// </summary>
		/// <param name="nmb">The NMB.</param>
		/// <param name="style">The style.</param>
		/// <param name="width_pix">The width_pix.</param>
		/// <param name="rgb">The RGB.</param>
		protected unsafe void initPen(short nmb, int style, int width_pix, uint rgb)
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				// The width is negated before it reaches the native call. rgb is read as
				// 0x00BBGGRR, low byte red, which is the Win32 COLORREF order; for example
				// 0x0000FF gives red 255, green 0, blue 0.
				Module1.qd_create_pen(h, nmb, style, -1*width_pix, (byte)(rgb&0x0000FF), (byte)((rgb&0x00FF00) >> 8), (byte)((rgb&0xFF0000) >>16));
			}
		}
		
		/// <summary>
		/// Resets the pic.
		/// </summary>
		protected unsafe void resetPic()
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_obj_delete_all(h);
			}
		}

		/// <summary>
		/// Sets the view point.
		/// </summary>
		/// <param name="vpx">The vpx.</param>
		/// <param name="vpy">The vpy.</param>
		/// <param name="vpz">The vpz.</param>
		protected unsafe void setViewPoint(double vpx, double vpy, double vpz)
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h != null) {
				Module1.qd_vpoint_set(h, vpx, vpy, vpz);
			}
		}
	}//end of class
} //end of namespace Qdraw


namespace Qmodel
{
	public class CMaterial : IDisposable
	{
		protected int m_id;
		protected string m_name;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qmodel.CMaterial"/> class.
		/// </summary>
		public CMaterial()
		{
			m_id= 0;
			m_name= "";
		}

 
		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		~CMaterial()
		{
			// Calls Dispose(false).
			Dispose(false); //!disposing
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void reset()
		{
			m_id= 0;
			m_name= "";
		}

		public int id
		{
			get 
			{
				return m_id;
			}
			set 
			{
				m_id= value;
			}
		}
		
		public string name
		{
			get 
			{
				return m_name;
			}
			set 
			{
				m_name= value;
			}
		}
		
		/// <summary>
		/// Releases all resources used by this <see cref="Qmodel.CMaterial"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this); 
		}

		#region protected Methods

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally 
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c>if both unmanaged and managed resources are to be released, <c>false</c>
		/// if only unmanaged resources are to be freed.</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		#endregion
	}//end of class

	/// <summary>
	/// glossary:
	/// i.e. point objects pos and parameter value on base curve.
	/// </summary>
	public class CProfilePoint : IDisposable
	{
		protected sbyte/*profilePointTypeId*/ pointTypeId ;
		protected double m_value ;
		protected Qdraw.C3dPoint positionPoint;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qmodel.CProfilePoint"/> class.
		/// </summary>
		public CProfilePoint()
		{
			pointTypeId = 0;
			m_value = 0.0;
			positionPoint = null;
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		~CProfilePoint()
		{
			// Calls Dispose(false).
			Dispose(false); //!disposing
		}

		/// <summary>
		/// Copies this instance.
		/// </summary>
		/// <returns></returns>
		public CProfilePoint copy()
		{
			CProfilePoint profPt = new CProfilePoint();
			profPt.pointTypeId= pointTypeId;
			profPt.m_value= m_value;
			// The position point is copied deeply so the copy and the original never share a
			// mutable point; a null position stays null.
			profPt.positionPoint= (positionPoint != null) ? positionPoint.copy() : null;
			return profPt;
		}

		/// <summary>
		/// Gets the profile point type id (profile point type enum).
		/// </summary>
		/// <value>The type id.</value>
		public profilePointTypeId typeId
		{
			get 
			{
				return (profilePointTypeId)pointTypeId;
			}
		}

		/// <summary>
		/// Gets a copy of the position.
		/// </summary>
		/// <value>The position.</value>
		public Qdraw.C3dPoint position
		{
			get
			{
				// A new point is always returned; callers never receive the stored instance.
				// Without a stored position the result is a freshly constructed point.
				Qdraw.C3dPoint pos = new Qdraw.C3dPoint();
				Qdraw.C3dPoint p = positionPoint;
				if (p != null) {
					pos.set(positionPoint.x, positionPoint.y, p.z);
				}
				return pos;
			}
		}

		/// <summary>
		/// Gets the parameter value; its meaning depends on the point type.
		/// </summary>
		/// <value>The parameter value.</value>
		public double parameterValue
		{
			get
			{
				return m_value;
			}
		}

		/// <summary>
		/// Sets the type id.
		/// </summary>
		/// <param name="ptyId">The pty id.</param>
		public void setTypeId(sbyte/*profilePointTypeId*/ ptyId)
		{
			pointTypeId= ptyId;
		}

		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="z">The z.</param>
		public void setPosition(double x, double y, double z)
		{
			// The stored point is created lazily on first set and reused after that, so existing
			// copies handed out by position do not change.
			if (null== positionPoint) {
				positionPoint = new Qdraw.C3dPoint();
			}
			positionPoint.set(x, y, z);
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="v">The v.</param>
		public void setValue(double v)
		{
			m_value= v;
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Qmodel.CProfilePoint"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this); 
		}

		#region protected Methods

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally 
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c>if both unmanaged and managed resources are to be released, <c>false</c>
		/// if only unmanaged resources are to be freed.</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		#endregion
	}//end of class

	/// <summary>
	/// glossary:
	/// i.e. point objects pos and parameter value.
	/// Curves in terms of profiles don't have a profile width.
	/// The latter is specified and must be used by the embedding curve.
	/// </summary>
	public class CProfile : IDisposable
	{
		protected int m_id;
		protected sbyte/*profileTypeId*/ m_typeId ;
		protected bool m_isClosed ;
		protected short/*just for designers*/ m_nPolygonCorners;
		protected double m_width ;
		protected Qdraw.C3dVector /*x direction*/ xAxis;
		protected Qdraw.C3dVector /*z direction*/ zAxis;//y-axis direction must be derived
		protected CProfilePoint[] pointArray;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Qmodel.CProfile"/> class.
		/// </summary>
		public CProfile()
		{
			// The constructor and reset share one initial state: closed, type 0, identity x and z
			// axes, and an empty, non-null point array.
			reset();
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void reset()
		{
			m_id = 0;
			m_typeId= 0;
			m_isClosed= true;
			m_nPolygonCorners= 0;
			m_width= 0.0;
			xAxis= new Qdraw.C3dVector();
			xAxis.set(1.0, 0.0, 0.0);
			zAxis= new Qdraw.C3dVector();
			zAxis.set(0.0, 0.0, 1.0);
			pointArray= new CProfilePoint[0];
		}
		
		/// <summary>
		/// Gets the Id.
		/// </summary>
		/// <value>The id.</value>
		public int id
		{
			get 
			{
				return m_id;
			}
		}
		
		/// <summary>
		/// Gets the type id.
		/// </summary>
		/// <value>The type id.</value>
		public profileTypeId typeId
		{
			get 
			{
				return (profileTypeId)m_typeId;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is closed.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is closed; otherwise, <c>false</c>.
		/// </value>
		public bool isClosed
		{
			get 
			{
				return m_isClosed;
			}
		}
		
		/// <summary>
		/// Gets the number of polygon corners.
		/// </summary>
		/// <value>The n polygon corners.</value>
		public short nPolygonCorners
		{
			get 
			{
				// Corner counts are reported only for polygon profiles; any other type reads 0
				// whatever was stored with setNmbOfCorners.
				return (m_typeId==(sbyte)profileTypeId.prPolygon) ? m_nPolygonCorners : (short)0;
			}
		}

		/// <summary>
		/// Gets the radius.
		/// </summary>
		/// <value>The radius.</value>
		public double radius
		{
			get 
			{
				// For circle and polygon profiles the radius is the parameter value of the first
				// point; with no points it is 0.
				if (m_typeId==(sbyte)profileTypeId.prCircle || m_typeId==(sbyte)profileTypeId.prPolygon) {
					CProfilePoint[] profPts= pointArray;
					if (profPts.Length>0) {
						return profPts[0].parameterValue;
					}
				}
				return 0.0;
			}
		}
		
		/// <summary>
		/// Gets the width of the profile.
		/// </summary>
		/// <value>The width of the profile.</value>
		public double profileWidth
		{
			get 
			{
				return m_width;
			}
		}
		
		/// <summary>
		/// Gets the center X.
		/// </summary>
		/// <value>The rectangle cx.</value>
		public double rectangleCx
		{
			get 
			{
				// For rectangle profiles the first point's parameter holds the x value and the
				// second point's the y value; missing points read 0.
				if (m_typeId==(sbyte)profileTypeId.prRectangle) {
					CProfilePoint[] profPts= pointArray;
					if (profPts.Length>0) {
						return profPts[0].parameterValue;
					}
				}
				return 0.0;
			}
		}
		
		/// <summary>
		/// Gets the center Y.
		/// </summary>
		/// <value>The rectangle cy.</value>
		public double rectangleCy
		{
			get 
			{
				if (m_typeId==(sbyte)profileTypeId.prRectangle) {
					CProfilePoint[] profPts= pointArray;
					if (profPts.Length>1) {
						return profPts[1].parameterValue;
					}
				}
				return 0.0;
			}
		}
		
		/// <summary>
		/// Gets the x direction.
		/// </summary>
		/// <value>The x direction.</value>
		public Qdraw.C3dVector xDirection
		{
			get 
			{
				return xAxis.copy();
			}
		}
		
		/// <summary>
		/// Gets the y direction.
		/// </summary>
		/// <value>The y direction.</value>
		public Qdraw.C3dVector yDirection
		{
			get 
			{
				// The y axis is never stored; it is derived as z cross x and normalized, so with
				// the default axes (1,0,0) and (0,0,1) it is (0,1,0).
				return zAxis.normalizedCrossProductWith(xAxis);
			}
		}
		
		/// <summary>
		/// Gets the z direction.
		/// </summary>
		/// <value>The z direction.</value>
		public Qdraw.C3dVector zDirection
		{
			get 
			{
				return zAxis.copy();
			}
		}

		/// <summary>
		/// Gets copies of the profile points.
		/// </summary>
		/// <value>The points.</value>
		public CProfilePoint[] points
		{
		    get 
			{
				// Each element is copied, so callers may change the returned points without
				// affecting the profile; an empty profile gives an empty array, not null.
				CProfilePoint[] pts = new CProfilePoint[0];
				int n= pointArray.Length;
				if (n>0) {
					Array.Resize(ref pts, n);
					if (pts == null) {
						return null;
					}
					int i= 0;
					foreach (CProfilePoint item in pointArray)
					{
						pts[i]= item.copy();
						++i;
					}
				}
				return pts;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is circle.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is circle; otherwise, <c>false</c>.
		/// </value>
		public bool isCircle
		{
			get
			{
				return m_typeId == (sbyte)profileTypeId.prCircle;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is polygon.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is polygon; otherwise, <c>false</c>.
		/// </value>
		public bool isPolygon
		{
			get
			{
				return m_typeId == (sbyte)profileTypeId.prPolygon;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is rectangle.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is rectangle; otherwise, <c>false</c>.
		/// </value>
		public bool isRectangle
		{
			get
			{
				return m_typeId == (sbyte)profileTypeId.prRectangle;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is curve.
		/// </summary>
		/// <value><c>true</c> if this instance is curve; otherwise, <c>false</c>.</value>
		public bool isCurve
		{
			get
			{
				return m_typeId == (sbyte)profileTypeId.prCurve;
			}
		}
		
		/// <summary>
		/// Sets the id.
		/// </summary>
		/// <param name="Id">The ID.</param>
		public void setId(int Id)
		{
			m_id= Id;
		}
		
		/// <summary>
		/// Sets the type id.
		/// </summary>
		/// <param name="typeId">The type id.</param>
		public void setTypeId(sbyte typeId)
		{
			m_typeId= typeId;
		}
		
		/// <summary>
		/// Sets the is closed.
		/// </summary>
		/// <param name="isClosed">if set to <c>true</c> [is closed].</param>
		public void setIsClosed([MarshalAs(UnmanagedType.U1)] bool isClosed)
		{
			m_isClosed= isClosed;
		}
		
		/// <summary>
		/// Sets the number of corners.
		/// </summary>
		/// <param name="nc">The nc.</param>
		public void setNmbOfCorners(short nc)
		{
			m_nPolygonCorners= nc;
		}
		
		/// <summary>
		/// Sets the width of the profile.
		/// </summary>
		/// <param name="w">The w.</param>
		public void setProfileWidth(double w)
		{
			m_width= w;
		}
		
		/// <summary>
		/// Sets the x direction.
		/// </summary>
		/// <param name="dx">The dx.</param>
		/// <param name="dy">The dy.</param>
		/// <param name="dz">The dz.</param>
		public void setVx(double dx, double dy, double dz)
		{
			// The axes can be rebuilt here if they are ever null; reset always sets both.
			if (xAxis == null) {
				xAxis = new Qdraw.C3dVector();
			}
			xAxis.set(dx, dy, dz);
		}
		
		/// <summary>
		/// Sets the z direction.
		/// </summary>
		/// <param name="dx">The dx.</param>
		/// <param name="dy">The dy.</param>
		/// <param name="dz">The dz.</param>
		public void setVz(double dx, double dy, double dz)
		{
			if (zAxis == null) {
				zAxis = new Qdraw.C3dVector();
			}
			zAxis.set(dx, dy, dz);
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Qmodel.CProfile"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this); 
		}

		#region protected Methods

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally 
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c>if both unmanaged and managed resources are to be released, <c>false</c>
		/// if only unmanaged resources are to be freed.</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		#endregion
	}//end of class
}

/*
 * Wraps a native solid model in managed classes. CSolidModel owns a pointer to a natively
 * allocated CQmodelRfa. On request it walks or looks up the native solids, profiles and materials,
 * and copies each one into a new managed CSolid, CProfile or CMaterial through
 * CQpdSrvUtil.TransferValuesToManagedType. CProfile and CSolid are value holders whose getters
 * read shared fields according to the type id: one parameter field serves as extrusion height or
 * revolve angle, and one path id as sweep path or revolve axis. The native model is freed in
 * Dispose, which clears the handle so later calls return null or do nothing.
 */
namespace Qmodel
{
    using System;
    using System.Runtime.ExceptionServices;
    using Qdraw;
    using System.Runtime.CompilerServices;


	/// <summary>
	/// Stored in CProfile as a raw sbyte in m_typeId; the getters compare that byte against these
	/// values cast to sbyte.
	/// </summary>
	public enum profileTypeId
	{
		profileTypeIdCurve = 0,
		profileTypeIdCircle = 1,
		profileTypeIdPolygon = 2,
		profileTypeIdRectangle = 3
	}

	public enum solidTypeId
	{
		/// <summary>
		/// No member has the value 0, which is the value CSolid.reset stores, so a reset solid
		/// matches none of these names.
		/// </summary>
		solidTypeIdUndefined = -1,
		solidTypeIdExtrusion = 1,
		solidTypeIdBlend = 2,
		solidTypeIdRevolve = 3,
		solidTypeIdSweep = 4
	}



	//
	// *****************************************************************************
	// **************************  CProfile                     ********************
	// *****************************************************************************

	public class CProfile : IDisposable
	{

		// Der Konstruktor
		public CProfile() {
			// Starts from the defaults that reset sets, so both axis vectors and the point array
			// are non-null before any getter runs.
			reset();
		}


		#region methods
		//-------------------   Public Methods  ------------------------
		public void reset() {
			m_id = 0;
			m_typeId = (sbyte)profileTypeId.profileTypeIdCurve;
			m_isClosed = true;
			m_nPolygonCorners = 0;
			m_width = 0.0;
			// Default frame is x = (1,0,0) and z = (0,0,1); yDirection is not stored but derived
			// from these two vectors on every read.
			XAxisVector = new C3dVector(); XAxisVector.set(1.0, 0.0, 0.0);
			ZAxisVector = new C3dVector(); ZAxisVector.set(0.0, 0.0, 1.0);
			// Empty array rather than null, so points, radius and the rectangle getters can read
			// Length without a null check.
			ProfilePoints = new CProfilePoint[0];
		}


		public void setId(int Id) {
			// not allowed
		}

		/// <summary>
		/// The raw byte is stored unchecked, so typeId can return an unnamed enum value, and in
		/// that case every isXxx getter is false.
		/// </summary>
		public void setTypeId(sbyte typeId) {
			m_typeId = typeId;
		}

		public void setIsClosed(bool isClosed) {
			m_isClosed = isClosed;
		}

		public void setNmbOfCorners(short nc) {
			m_nPolygonCorners = nc;
		}

		public void setProfileWidth(double w) {
			m_width = w;
		}

		/// <summary>
		/// Creates a new vector only when the field is null; otherwise it updates the existing
		/// instance in place.
		/// </summary>
		public void setVx(double dx, double dy, double dz) {
			if (XAxisVector == null) XAxisVector = new C3dVector();
			XAxisVector.set(dx, dy, dz);
		}

		public void setVz(double dx, double dy, double dz) {
			if (ZAxisVector == null) ZAxisVector = new C3dVector();
			ZAxisVector.set(dx, dy, dz);
		}
		#endregion methods

		#region Properties

		public int id {
			get { return m_id; }
		}
		public profileTypeId typeId {
			get { return (profileTypeId)m_typeId; }
		}

		public bool isClosed {
			get { return m_isClosed; }
		}

		public bool isCircle {
			get {
				bool ret = (m_typeId == (sbyte)profileTypeId.profileTypeIdCircle);
				return ret;
			}
		}

		public bool isPolygon {
			get {
				bool ret = (m_typeId == (sbyte)profileTypeId.profileTypeIdPolygon);
				return ret;
			}
		}

		public bool isRectangle {
			get {
				bool ret = (m_typeId == (sbyte)profileTypeId.profileTypeIdRectangle);
				return ret;
			}
		}

		public bool isCurve {
			get {
				bool ret = (m_typeId == (sbyte)profileTypeId.profileTypeIdCurve);
				return ret;
			}
		}

		public short nPolygonCorners {
			get {
				int ret;
				// Any type other than Polygon reports 0 corners, even when setNmbOfCorners stored
				// a count.
				if (m_typeId == (sbyte)profileTypeId.profileTypeIdPolygon)
					ret = m_nPolygonCorners;
				else
					ret = 0;

				return (short)ret;
			}
		}

		public double radius {
			get {
				double ret = 0.0;
				// Circle and polygon profiles keep their radius in the first point's
				// parameterValue. A circle whose point 0 holds 2.5 reports 2.5; a curve, a
				// rectangle, or a circle with no points reports 0.0.
				if ((m_typeId == (sbyte)profileTypeId.profileTypeIdCircle) || (m_typeId == (sbyte)profileTypeId.profileTypeIdPolygon))
				{
					CProfilePoint[] pts = ProfilePoints;
					if (pts.Length > 0)
						ret = pts[0].parameterValue;
				}
			
				return ret;
			}
		}

		public double profileWidth {
			get { return m_width; }
		}

		public double rectangleCx {
			get {
				double ret = 0.0;
				// A rectangle keeps its sizes by position: point 0's parameterValue gives Cx and
				// point 1's gives Cy.
				if (m_typeId == (sbyte)profileTypeId.profileTypeIdRectangle)
				{
					CProfilePoint[] pts = ProfilePoints;
					if (pts.Length > 0)
						ret = pts[0].parameterValue;
				}

				return ret;
			}
		}

		public double rectangleCy {
			get {
				double ret = 0.0;
				if (m_typeId == (sbyte)profileTypeId.profileTypeIdRectangle)
				{
					CProfilePoint[] pts = ProfilePoints;
					// With only one point, Cy falls back to 0.0 while Cx still reads point 0.
					if (pts.Length > 1)
						ret = pts[1].parameterValue;
				}

				return ret;
			}
		}

		public C3dVector xDirection {
			get { return XAxisVector.copy(); }
		}

		public C3dVector yDirection {
			// Recomputed from the z and x vectors on each read, so it follows any later setVz or
			// setVx.
			get { return ZAxisVector.normalizedCrossProductWith(XAxisVector); }
		}

		public C3dVector zDirection {
			get { return ZAxisVector.copy(); }
		}

		public CProfilePoint[] points {
			get {
				// Builds a new array of equal length filled with each point's Copy(), so the
				// caller never gets the ProfilePoints array itself. An empty profile yields an
				// empty array.
				CProfilePoint[] ret = new CProfilePoint[0];
				int np = ProfilePoints.Length;
				if (np > 0)
				{
					Array.Resize(ref ret, np);
					if (ret == null) return null;
					for (int i = 0; i < ProfilePoints.Length; i++)
						ret[i] = ProfilePoints[i].Copy();
				}

				return ret;
			}
		}
		#endregion  // Properties

		#region variables
		//-------------------   Protected Members  ------------------------------
		protected int 			m_id;
		/// <summary>
		/// Raw profileTypeId value; every type-gated getter in this class keys off it.
		/// </summary>
		protected sbyte 		m_typeId;
		protected bool  		m_isClosed;
		protected short  		m_nPolygonCorners;
		protected double 		m_width;
		protected C3dVector 	XAxisVector;
		protected C3dVector 	ZAxisVector;
		/// <summary>
		/// In this class it is assigned only by reset; radius and the rectangle getters read its
		/// first two entries by position.
		/// </summary>
		protected CProfilePoint[]  ProfilePoints;
		#endregion // Member variables


		// IDisposable implementation nach dem Dispose-Pattern

		#region dispose_pattern
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
		}

		/// <summary>Frees unmanaged resources, performs other cleanup operations.</summary>
		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion dispose_pattern
	}



	//
	// *****************************************************************************
	// ****************************  CSolid                     ********************
	// *****************************************************************************

	public class CSolid : IDisposable
	{

		// Der Konstruktor
		public CSolid() {
			// Same defaults as reset: empty id arrays and a null extrusion direction.
			reset();
		}


		#region methods
		//-------------------   Public Methods  ------------------------
		public void reset() {
			m_id = 0;
			// Type 0 matches no solidTypeId member. Every type-gated getter therefore returns its
			// default: 0 for pathId, axisId and endProfileId, and null for holeProfileIds and
			// extrusionDirection.
			m_sotyId = 0;
			m_materialId = 0;
			m_botMaterialId = 0;
			m_topMaterialId = 0;
			m_isVoidCutter = false;
			m_pathId = 0;
			m_profileIds = new int[0];
			m_cutterIds = new int[0];
			m_paramValue = 0.0;
			// Stays null until setExtrusionDirection is called; while it is null,
			// extrusionDirection returns null.
			m_extrusionDir = null;
		}

		public void setId(int id) {
			m_id = id;
		}

		public void setTypeId(sbyte sotyId) {
			m_sotyId = sotyId;
		}

		public void setMaterialId(int matId) {
			m_materialId = matId;
		}

		public void setTopMaterialId(int matId) {
			m_topMaterialId = matId;
		}

		public void setBottomMaterialId(int matId) {
			m_botMaterialId = matId;
		}

		public void setIsVoidCutter(bool isVc) {
			m_isVoidCutter = isVc;
		}

		public void setPathId(int pathId) {
			m_pathId = pathId;
		}

		/// <summary>
		/// The order of calls matters: index 0 is read as the start profile, index 1 as a blend's
		/// end profile, and indices 1 onward as an extrusion's holes.
		/// </summary>
		public void addProfileId(int profId) {
			CQpdSrvUtil.addItemToIntArray(ref m_profileIds, profId);
		}

		public void addCutterId(int cutterId) {
			CQpdSrvUtil.addItemToIntArray(ref m_cutterIds, cutterId);
		}

		public void setExtrusionDirection(double x, double y, double z) {
			// Allocates a new vector on every call, replacing any earlier one.
			m_extrusionDir = new C3dVector();   
			m_extrusionDir.set(x, y, z);
		}

		public void setParameterValue(double v) {
			// One value shared by extrusionHeight and revolveAngle_deg; the type id decides which
			// getter exposes it.
			m_paramValue = v;
		}

		#endregion methods

		#region properties

		public int id {
			get { return m_id; }
		}

		public int materialId {
			get { return m_materialId; }
		}

		public int topMaterialId {
			get { return m_topMaterialId; }
		}

		public int bottomMaterialId {
			get { return m_botMaterialId;}
		}

		public solidTypeId typeId {
			get { return (solidTypeId)m_sotyId; }
		}

		public bool isExtrusion {
			get { 
				bool ret = (m_sotyId == (sbyte)solidTypeId.solidTypeIdExtrusion);
				return ret;
			}
		}

		public bool isBlend {
			get { 
				bool ret = (m_sotyId == (sbyte)solidTypeId.solidTypeIdBlend);
				return ret;
			}
		}

		public bool isRevolve {
			get { 
				bool ret = (m_sotyId == (sbyte)solidTypeId.solidTypeIdRevolve);
				return ret;
			}
		}

		public bool isSweep {
			get { 
				bool ret = (m_sotyId == (sbyte)solidTypeId.solidTypeIdSweep);
				return ret;
			}
		}

		public bool isVoidCutter {
			get { return m_isVoidCutter; }
        }

		public int pathId {
			get {
				int ret;
				// m_pathId also holds the revolve axis: a sweep reads it here as pathId, a revolve
				// reads it as axisId, and any other type gets 0 from both.
				if (m_sotyId == (sbyte)solidTypeId.solidTypeIdSweep)
					ret = m_pathId;
				else
					ret = 0;

				return ret;
			}
		}

		public int axisId {
			get {
				int ret;
				if (m_sotyId == (sbyte)solidTypeId.solidTypeIdRevolve)
					ret = m_pathId;
				else
					ret = 0;

				return ret;
			}
		}

		public int startProfileId {
			get
			{
				int[] ids = m_profileIds;
				int ret;
				// Ignores the type id, so every solid reports its first added profile, or 0 when
				// none was added.
				if ((ids != null) && (ids.Length > 0))
					ret = ids[0];
				else
					ret = 0;
				return ret;
			}
		}

		public int endProfileId {
			get
			{
				// Only a blend has an end profile, taken from the second added id. For ids {7, 9},
				// a blend reports 9 and an extrusion reports 0.
				int ret
					= ((m_sotyId == (sbyte)solidTypeId.solidTypeIdBlend)
						&& (m_profileIds != null)
						&& (m_profileIds.Length > 1))? m_profileIds[1] : 0;
				return ret;
			}
		}

		public int[] holeProfileIds {
			get
			{
				int[] res = null;
				// For an extrusion with more than one id, ids from index 1 onward are passed in
				// order to addItemToIntArray, starting from null; the first (outer) profile is
				// left out. One id, or a non-extrusion, gives null.
				if (m_sotyId == (sbyte)solidTypeId.solidTypeIdExtrusion)
				{
					int[] ids = m_profileIds;
					if ((ids != null) && (ids.Length > 1))
					{
						res = null;
						for (int i = 1; i < ids.Length; ++i)
							CQpdSrvUtil.addItemToIntArray(ref res, ids[i]);
	            		return res;
					}
				}

				return null;
			}
		}

		public int[] cutterSolidIds {
			get
			{
				// Unlike holeProfileIds this ignores the type id; every added cutter id is
				// appended into a fresh result starting from null. With no cutters it returns
				// null.
				int[] ids = m_cutterIds;
				if ((ids != null) && (ids.Length > 0))
				{
					int[] res = null;
					for (int i = 0; i < ids.Length; i++)
						CQpdSrvUtil.addItemToIntArray(ref res, ids[i]);

					return res;
				}

				return null;
			}
		}

		public double extrusionHeight {
			get {
				double ret;
				if (m_sotyId == (sbyte)solidTypeId.solidTypeIdExtrusion)
					ret = m_paramValue;
				else
					ret = 0.0;

				return ret;
			}
		}

		public C3dVector extrusionDirection
		{
			get { 
				// Returns a new vector built from the stored components, and only for an extrusion
				// that has a direction set; otherwise null.
				if ((m_sotyId == (sbyte)solidTypeId.solidTypeIdExtrusion)
					&& (m_extrusionDir != null)) 
				{
					C3dVector res = new C3dVector();
					res.set(m_extrusionDir.dx, m_extrusionDir.dy, m_extrusionDir.dz);
					return res;
				}

				return null;
			}
		}

		public double revolveAngle_deg {
			get {
				double ret;
				if (m_sotyId == (sbyte)solidTypeId.solidTypeIdRevolve)
					ret = m_paramValue;
				else
					ret = 0.0;

				return ret;
			}
		}
        #endregion // Properties

		#region variables
		//-------------------   Protected Members  ------------------------------
		protected int			m_id;
		protected int			m_materialId;
		protected int	    	m_botMaterialId;
		protected int	    	m_topMaterialId;
		/// <summary>
		/// Raw solidTypeId value; it is 0 after reset.
		/// </summary>
		protected sbyte		m_sotyId;
		protected bool		m_isVoidCutter;
		protected int			m_pathId;
		protected int[]			m_profileIds;
		protected int[]			m_cutterIds;
		protected double		m_paramValue;
		protected C3dVector	m_extrusionDir;
		#endregion // Member variables




        #region dispose_pattern
        // IDisposable implementation nach dem Dispose-Pattern
        [HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
		}
		
		/// <summary>Frees unmanaged resources, performs other cleanup operations.</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion dispose_pattern
	}



	//
	// *****************************************************************************
	// ******************************  CSolidModel                ********************
	// *****************************************************************************
	public class CSolidModel : IDisposable
	{
		// Der Konstruktor
		public unsafe CSolidModel() {
			// Allocates a raw native block with CppModule.@new, then constructs the model in
			// place. If construction throws, the block is deleted before rethrowing. A null
			// allocation leaves the handle null, which every method below treats as no model.
			CQmodelRfa* ptr = (CQmodelRfa*)CppModule.@new(114UL);
			try {
				if (ptr != null) NativeModelHandle = CppModule.placement_new_CQmodelRfa(ptr);
				else NativeModelHandle = null;
			}
			catch {
				CppModule.delete(ptr);
				throw;
			}
		}

		#region methods
		//-------------------   Public Methods  ------------------------

		public unsafe void reset()
		{
			CQmodelRfa* m = NativeModelHandle;
			// Does nothing once the handle is null, for example after Dispose.
			if (m != null) CppModule.CQmodelRfa_reset(m);
		}

		public unsafe CSolid[] getSolids(bool includeVoidCutters)
		{
			CQmodelRfa* qmdmPtr = NativeModelHandle;
			if (qmdmPtr == null) return null;

			// Native solids form a chain: this returns the head, and getiSolidInfosQmrSolid
			// advances until it returns null.
			CQmrSolid* ptr = CppModule.CQmodelRfa_getiSolidsOfSolidal(qmdmPtr);

			CSolid[] ret = new CSolid[0];
			int nSd = 0;
			while (ptr != null)
			{
				// Unless includeVoidCutters is set, any solid for which getExtrusionVoid returns
				// true is skipped.
				if (includeVoidCutters || !CppModule.getExtrusionVoid(ptr))
				{
					int nnSd = nSd + 1;
					// The array grows by one slot per kept solid, so it ends exactly as long as
					// the number of kept solids.
					Array.Resize(ref ret, nnSd);
					CSolid nSdl = new CSolid();
					if (ret == null || nSdl == null) return null;
					CQpdSrvUtil.TransferValuesToManagedType(ptr, ref nSdl);
					// Extrusions need a second step that takes the model handle,
					// SetParameterValueFromQModel, after the per-solid transfer. Other types keep
					// what the transfer set.
					if (nSdl.isExtrusion)
						CQpdSrvUtil.SetParameterValueFromQModel(NativeModelHandle, ref nSdl);
					ret[nSd] = nSdl;
					nSd = nnSd;
				}
				ptr = CppModule.getiSolidInfosQmrSolid(ptr);
			}

			// An empty chain yields an empty array, while a missing model handle yields null.
			return ret;
		}

		public unsafe CSolid findSolid(int id)
		{
			CSolid ret = null;
			CQmodelRfa* qmdmPtr = NativeModelHandle;
			if (qmdmPtr != null)
			{
				// An unknown id gives a null pointer and so a null result. A found extrusion gets
				// the same parameter-value step as in getSolids.
				CQmrSolid* ptr = CppModule.CQmodelRfa_getpSolidOfSolidal(qmdmPtr, id);
				if (ptr != null)
				{
					ret = new CSolid();
					if (ret != null)
					{
						CQpdSrvUtil.TransferValuesToManagedType(ptr, ref ret);
						if (ret.isExtrusion)
							CQpdSrvUtil.SetParameterValueFromQModel(NativeModelHandle, ref ret);
						return ret;
					}
				}
			}

			return null;
		}

		public unsafe CProfile findProfile(int id)
		{
			CProfile ret = null;
			CQmodelRfa* qmdmPtr = NativeModelHandle;
			if (qmdmPtr != null)
			{
				CQmrProfileCurve* ptr = CppModule.CQmodelRfa_getpProfileOfSolidal(qmdmPtr, id);
				if (ptr != null)
				{
					ret = new CProfile();
					if (ret != null)
					{
						// The profile is filled by this transfer alone, with no further model
						// lookup.
						CQpdSrvUtil.TransferValuesToManagedType(ptr, ref ret);
						return ret;
					}
				}
			}

			return null;
		}

		public unsafe CMaterial[] getMaterials()
		{
			CQmodelRfa* qmdmPtr = NativeModelHandle;
			if (qmdmPtr == null) return null;
			// Same chain walk as getSolids, advancing with getNextiMaterialQmrMaterial, except
			// that every material is kept with no filter.
			CQmrMaterial* ptr = CppModule.CQmodelRfa_getiMaterialsOfSolidal(qmdmPtr);

			CMaterial[] ret = new CMaterial[0];
			int nSd = 0;
			CMaterial nSdl = null;
			while (ptr != null)
			{
				int nnSd = nSd + 1;
				Array.Resize(ref ret, nnSd);
				nSdl = new CMaterial();
				if (ret == null || nSdl == null) return null;
				CQpdSrvUtil.TransferValuesToManagedType(ptr, ref nSdl);
				ret[nSd] = nSdl;
				nSd = nnSd;
				ptr = CppModule.getNextiMaterialQmrMaterial(ptr);
			}

			return ret;
		}

		public unsafe CMaterial findMaterial(int matId)
		{
			CMaterial ret = null;
			CQmodelRfa* qmdmPtr = NativeModelHandle;
			if (qmdmPtr != null)
			{
				// An unknown material id or a disposed model gives null.
				CQmrMaterial* ptr = CppModule.CQmodelRfa_getpMaterialOfSolidal(qmdmPtr, matId);
				if (ptr != null)
				{
					ret = new CMaterial();
					CQpdSrvUtil.TransferValuesToManagedType(ptr, ref ret);
					return ret;
				}
			}

			return null;
		}

        #endregion // Methods



        #region internals

        protected internal unsafe CQmodelRfa* nativeModel()
		{
			// The pointer stays owned by this object; after Dispose the handle reads null and any
			// pointer taken earlier refers to freed memory.
			return NativeModelHandle;
		}

		#endregion internals

		#region variables
		//-------------------   Protected Members  ------------------------------
		protected unsafe CQmodelRfa* NativeModelHandle;
		#endregion // Member variables



		// IDisposable implementation nach dem Dispose-Pattern
        #region dispose_pattern
        private unsafe void releaseqmd() {
			// Runs the native virtual destructor before delete frees the block, reversing the
			// constructor's allocate-then-construct. Clearing the handle afterwards makes a second
			// Dispose a no-op.
			CQmodelRfa* m = NativeModelHandle;
			if (m != null) {
				CQmodelRfa* pm = m;
				CppModule.CQmodelRfa_virtdestructor(pm);
				CppModule.delete(pm);
				NativeModelHandle = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
			// Releases the native model whatever the disposing flag says.
			releaseqmd();
		}

		/// <summary>Frees unmanaged resources, performs other cleanup operations.</summary>
		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion dispose_pattern
	}
}

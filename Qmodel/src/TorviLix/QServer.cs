/*
 * Exposes native product-server functions to managed code. QpdSrv forwards static calls for UI
 * language, content-index flags and product-description attribute ids straight to CppModule.
 * CDiagram and CFlowProductCalculator each own one natively allocated object through a pointer
 * handle. Every instance method reads the handle first; if it is null, it skips the native call
 * and returns false, 0 or processId.processNone. Dispose frees each handle once and nulls it, so
 * the objects stay callable afterwards but do nothing.
 */
namespace TorviLix
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.CompilerServices;
    using Qdraw;
    using Qmodel;


	//
	// *****************************************************************************
	// ********************************  QpdSrv            ********************
	// *****************************************************************************
	public class QpdSrv : IDisposable
	{
        #region methods
        //-------------------  public methods ------------------------

        public static bool isInitialized() {
			// QpdSrv has no fields; each method here forwards straight to a static CppModule
			// function and returns its result unchanged.
			bool ret = CppModule.QpdSrv_isInitialized();
			return ret;
		}

		public static void setDefaultUILanguage(short qlgLngId) {
			CppModule.QpdSrv_setDefaultUILanguage(qlgLngId);
		}

		public static Int16 defaultUILanguage() {
			Int16 ret = CppModule.QpdSrv_getDefaultUILanguage();
			return ret;
		}

		public static bool isContentIndexUpdateChecked() {
			bool ret = CppModule.QpdSrv_isContentIdxUpdtChkdQl();
			return ret;
		}

		public static void setContentIndexUpdateCheckedFlag() {
			CppModule.QpdSrv_setCntIdxUpdChkdFlgQl();
		}

		public static bool rebuildAllContentIndexes() {
			bool ret = CppModule.QpdSrv_rebuildAllCntntIdxsQl();
			return ret;
		}

		/// <summary>
		/// This and productDescAttIdOfUILanguage map between a UI language id and a
		/// product-description attribute id in opposite directions. Both pass the short straight to
		/// native code.
		/// </summary>
		public static short UILanguageIdOfProductDescAttId(short attId) {
			short ret = CppModule.QpdSrv_UILanguageIdOfPrddscAttId(attId);
			return ret;
		}

		public static short productDescAttIdOfUILanguage(short qlgLngId) {
			short ret = CppModule.QpdSrv_attIdOfUILng_PrddscAtt(qlgLngId);
			return ret;
		}
		#endregion methods

		#region dispose_pattern
		// IDisposable implementation nach dem Dispose-Pattern
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>Frees unmanaged resources, performs other cleanup operations.</summary>
		public void Dispose()
		{
			// There is nothing native to release here; Dispose exists only to keep the IDisposable
			// pattern.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion dispose_pattern
	}




	//
	// *****************************************************************************
	// ********************************  CDiagram            ********************
	// *****************************************************************************
	public class CDiagram : IDisposable
	{
		// Der Konstruktor
		public unsafe CDiagram() {
			// Same allocate-then-construct-in-place sequence as CSolidModel: on a throw the raw
			// block is deleted and the exception rethrown, and a failed allocation leaves the
			// handle null.
			CQDiagram* ptr = (CQDiagram*)CppModule.@new(944UL);
			try {
				if (ptr != null) DiagramHandle = CppModule.placement_new_CQDiagram(ptr);
				else DiagramHandle = null;
			}
			catch {
				CppModule.delete(ptr);
				throw;
			}
		}

		#region methods
		//-------------------   Public Methods  ------------------------
		public unsafe bool isPixelInsideDiagram(int xPix, int yPix)
		{
			CQDiagram* dgrmPtr = DiagramHandle;
			// Without a native diagram, every pixel counts as outside.
			bool ret = (dgrmPtr != null)? CppModule.CQDiagram_isPointInsideDiagram(dgrmPtr, xPix, yPix) : false;
			return ret;
		}

		public unsafe float xPixelToReal(int xPix)
		{
			CQDiagram* dgrmPtr = DiagramHandle;
			// The native double is narrowed to float. A missing diagram yields 0, which looks the
			// same as a real result of 0.
			double rXpix_pa = (dgrmPtr != null)? CppModule.CQDiagram_getQvForPixel(dgrmPtr, xPix) : 0.0;
			float ret = (float)rXpix_pa;

			return ret;
		}

		public unsafe float yPixelToReal(int yPix)
		{
			CQDiagram* dgrmPtr = DiagramHandle;
			// Same narrowing to float and the same 0 fallback as xPixelToReal, through the native
			// y conversion.
			double rYpix_pa = (dgrmPtr != null)? CppModule.CQDiagram_getYForPixel(dgrmPtr, yPix) : 0.0;
			float ret = (float)rYpix_pa;

			return ret;
		}
		#endregion // Methods



		#region internals
		protected internal unsafe CQDiagram* nativeDgr()
		{
			// The handle stays owned by this object and reads null after Dispose.
			return DiagramHandle;
		}
		#endregion // Internals



		#region variales
		//-------------------   Protected Members  ------------------------------
		protected unsafe CQDiagram* DiagramHandle; 
        #endregion // Member variables

        #region dispose_pattern
        // IDisposable implementation nach dem Dispose-Pattern
        private unsafe void releasedgr() {
			// Frees the diagram with CppModule.delete and clears the handle, so a repeated Dispose
			// does nothing.
			CQDiagram* m = DiagramHandle;
			if (m != null) {
				CQDiagram* pm = m;
				CppModule.delete(pm);
				DiagramHandle = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
			releasedgr();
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
	// ********************************  CFlowProductCalculator   ********************
	// *****************************************************************************
	public class CFlowProductCalculator : IDisposable
	{
		// Der Konstruktor
		public unsafe CFlowProductCalculator() {
			// Same allocate-then-construct-in-place sequence as the other native wrappers, with
			// delete and rethrow if construction fails.
			CQpdFlowProductCalculator* ptr = (CQpdFlowProductCalculator*)CppModule.@new(199UL);
			try {
				if (ptr != null) CalculatorHandle = CppModule.placement_new_CQpdFlowProductCalculator(ptr);
				else CalculatorHandle = null;
			}
			catch {
				CppModule.delete(ptr);
				throw;
			}
		}

        #region methods
        //-------------------   Public Methods  ------------------------

        public unsafe void reset() {
            CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
            if (fpcPtr != null)
                CppModule.QpdFlowProductCalculator_reset(fpcPtr);
        }

        public unsafe processId getDefaultProcessId()
        {
            CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
            // The native short is cast to processId unchecked, so an unnamed value can come back;
            // processNone is the fallback only for a missing handle.
            processId ret 
				= (fpcPtr != null)? (processId)CppModule.QpdFlowProductCalculator_getDefaultProcessIdQl(fpcPtr) : processId.processNone;

            return ret;
		}

		public unsafe bool hasSoundData(processId processId) {
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			// processId is narrowed to short for the native call. Every has/is query returns false
			// without a handle, so false can mean either "no data" or "no calculator".
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_hasSoundDataQl(fpcPtr, (short)processId) : false;

			return ret;
		}

		public unsafe bool hasSoundAttenuationData(processId processId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_hasSoundAttenuationDataQl(fpcPtr, (short)processId) : false;

			return ret;
		}

		public unsafe bool hasThrowLengthData()
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_hasThrowLengthDataQl(fpcPtr) : false;

			return ret;
		}

		public unsafe bool hasAdjustment(processId processId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_hasAdjustmentQl(fpcPtr, (short)processId) : false;

			return ret;
		}

		public unsafe bool isConstantZoneDpValve()
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_isConstantZoneDpValveQl(fpcPtr) : false;

			return ret;
		}

		public unsafe bool isConstantZoneQvValve()
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_isConstantZoneQvValveQl(fpcPtr) : false;

			return ret;
		}

		public unsafe bool isVelocityBasedModelled(processId processId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_isVelocityBasedModelledQl(fpcPtr, (short)processId) : false;

			return ret;
		}

		public unsafe void setRoomAttenuation(float attenuation_db)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			if (fpcPtr != null)
				CppModule.QpdFlowProductCalculator_setRoomAttenuationQl(fpcPtr, attenuation_db);
		}

		public unsafe bool setRecommendedAdjustmentRange(float aOpen_prs, float aClosed_prs)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			// Of the two range setters only this one reports a result, and its false covers both a
			// native false and a missing handle.
			bool ret = (fpcPtr != null)? CppModule.QpdFlowProductCalculator_setRecmndAdjstRngQl(fpcPtr, aOpen_prs, aClosed_prs) : false;
			return ret;
		}

		public unsafe void setRecommendedDpRange_pa(float dpMin_pa, float dpMax_pa)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			if (fpcPtr != null)
				CppModule.QpdFlowProductCalculator_setRecmndDpRng_paQl(fpcPtr, dpMin_pa, dpMax_pa);
		}

		public unsafe bool isRecommendedOpRangeSet()
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)? CppModule.QpdFlowProductCalculator_isRecmndOpRngSetQl(fpcPtr) : false;

			return ret;
		}

		public unsafe void setOperationPoint(processId processId, float qv_or_v, float dp)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			// Both operation-point setters pass the process id as a short along with qv_or_v and
			// the pressure. They differ only in the native function called, and the model-units
			// variant names its pressure dp_pa.
			if (fpcPtr != null)
				CppModule.QpdFlowProductCalculator_setOperPntQl(fpcPtr, (short)processId, qv_or_v, dp);
		}

		public unsafe void setOperationPointInModelUnits(processId processId, float qv_or_v, float dp_pa)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			if (fpcPtr != null)
				CppModule.QpdFlowProductCalculator_setOperPntInMdlUnitsQl(fpcPtr, (short)processId, qv_or_v, dp_pa);
		}

		public unsafe bool setVePresentationUnit(processId processId, unitId unitId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			// Presentation units are set per process id; unitId is narrowed to short in the same
			// way as processId.
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_setVePresUnitQl(fpcPtr, (short)processId, (short)unitId) : false;

			return ret;
		}

		public unsafe bool setQvPresentationUnit(processId processId, unitId unitId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_setQvPresUnitQl(fpcPtr, (short)processId, (short)unitId) : false;

			return ret;
		}

		public unsafe bool setDpPresentationUnit(processId processId, unitId unitId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null) 
				? CppModule.QpdFlowProductCalculator_setDpPresUnitQl(fpcPtr, (short)processId, (short)unitId) : false;

			return ret;
		}

		public unsafe float qvToPresentationUnit(processId processId, float qv_ls) 
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			// The to- and from-conversions call separate native functions. Without a handle both
			// return 0, so a round trip then does not give back the input.
			float ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_qvToPresUnitQl(fpcPtr, (short)processId, qv_ls) : 0.0F;

			return ret;
		}

		public unsafe float dpToPresentationUnit(processId processId, float dp_pa)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			float ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_dpToPresUnitQl(fpcPtr, (short)processId, dp_pa) : 0.0F;

			return ret;
		}
		
		public unsafe float qvFromPresentationUnit(processId processId, float qv)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			float ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_qvFromPresUnitQl(fpcPtr, (short)processId, qv) : 0.0F;

			return ret;
		}

		public unsafe float dpFromPresentationUnit(processId processId, float dp)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			float ret = (fpcPtr != null)
				? CppModule.QpdFlowProductCalculator_dpFromPresUnitQl(fpcPtr, (short)processId, dp) : 0.0F;

			return ret;
		}

		public unsafe void setAirDeviceDiagramPressureTypePtot()
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			if (fpcPtr != null)
				CppModule.QpdFlowProductCalculator_setADDPTypePtotQl(fpcPtr);
		}

		public unsafe void setAirDeviceDiagramPressureTypePst()
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			if (fpcPtr != null)
				CppModule.QpdFlowProductCalculator_setADDPTypePstQl(fpcPtr);
		}

		public unsafe void setDiagramBkgColor(short r, short g, short b)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			// The native function takes the base CQpdProductCalculator type, so the calculator
			// pointer is reinterpreted as that type. The r, g and b values are passed unchanged.
			if (fpcPtr != null)
				CppModule.QpdProductCalculator_setDiagramBkgColorQl(
					(CQpdProductCalculator*)fpcPtr, r, g, b);
		}

	    public unsafe bool isDiagramXAxisLinear(short processId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			// Unlike the other per-process methods, this one and isDiagramYAxisLinear take the
			// process id as a raw short rather than a processId.
			bool ret = (fpcPtr != null)? CppModule.QpdFlowProductCalculator_isDgrmXTaxisLinQl(fpcPtr, processId) : false;

			return ret;
		}

		public unsafe bool isDiagramYAxisLinear(short processId)
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;
			bool ret = (fpcPtr != null)? CppModule.QpdFlowProductCalculator_isDgrmYTaxisLinQl(fpcPtr, processId) : false;

			return ret;
		}

    	#endregion // Methods



    	#region internals

		
		protected internal unsafe void copyNativeObjFrom(CQpdFlowProductCalculator* fpc) 
		{
			CQpdFlowProductCalculator* fpcPtr = CalculatorHandle;

			// Passes this object's handle and fpc to QpdFlowProductCalculator_copyTodFrom. Nothing
			// is called when this handle is null, and fpc is passed on unchecked and stays owned
			// by the caller.
			if (fpcPtr != null) CppModule.QpdFlowProductCalculator_copyTodFrom(fpcPtr, fpc);
		}

		#endregion // Internal


		#region variables
		//-------------------   Protected Members  ------------------------------

		//Information over the native object
		protected unsafe CQpdFlowProductCalculator* CalculatorHandle; 
        #endregion // Member variables


        #region dispose_pattern
        // IDisposable implementation nach dem Dispose-Pattern
        private unsafe void releasefpc() {
			// Runs the native virtual destructor, then frees the block with delete, and clears the
			// handle so a second Dispose skips both steps.
			CQpdFlowProductCalculator* m = CalculatorHandle;
			if (m != null) {
				CQpdFlowProductCalculator* pm = m;
				CppModule.QpdFlowProductCalculator_virtdestructor(pm);
				CppModule.delete(pm);
				CalculatorHandle = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
			// Releases the native calculator whatever the disposing flag says.
			releasefpc();
		}

		/// <summary>Frees unmanaged resources, performs other cleanup operations.</summary>
		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
        #endregion dispose_pattern
    }
}

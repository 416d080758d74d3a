using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Qmodel;



namespace TorviLix;


/// <summary>
/// qpdSrv functions
/// </summary>
public class QpdSrv : IDisposable
{
    public QpdSrv()
    {

    }

    /// <summary>
    /// Initializes the server: runLocation is the folder the plug-in runs from, dataLocation and
    /// userDataLocation the product-data and user-data folders (empty: the defaults).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool init(string runLocation, string dataLocation, string userDataLocation)
    {
        fixed (char* run = runLocation ?? string.Empty, data = dataLocation ?? string.Empty, user = userDataLocation ?? string.Empty)
        {
            return Module1.QpdSrvInit(run, data, user);
        }
    }

    /// <summary>
    /// true if it's initialized
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isInitialized()
    {
        // Static methods act on process-wide native state; the QpdSrv instance itself holds
        // nothing.
        return Module1.ace();
    }

    /// <summary>
    /// Sets a UI language that will be used as a default
    /// for new created premises, plugin instances and also
    /// if an unsupported language is set.
    /// </summary>
    public static void setDefaultUILanguage(short qlgLngId)
    {
        // Sets process-wide state. It becomes the language for premises and plugin instances
        // created later, and the fallback whenever an unsupported language is chosen.
        Module1.acr(qlgLngId);
    }

    /// <summary>
    /// gets the default UI language
    /// </summary>
    public static short defaultUILanguage()
    {
        // Returns the language id that was last set through setDefaultUILanguage or by the native
        // side.
        return Module1.aci();
    }


    /// <summary>
    /// returns TRUE if content is indexed. i.e. duct fittings, SDF devices, AdjustableDeviceDb.<br></br>
    /// Used for internal interfacing only.<br></br>
    /// only build with no dependency to flow products ...
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isContentIndexUpdateChecked()
    {
        return Module1.acl();
    }


    /// <summary>
    /// Used for internal interfacing only. <br></br>
    /// only build with no dependency to flow products ...
    /// </summary>
    public static void setContentIndexUpdateCheckedFlag()
    {
        Module1.ack();
    }

    /// <summary>
    /// Used for internal interfacing only. <br></br>
    /// only build with no dependency to flow products ...
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool rebuildAllContentIndexes()
    {
        return Module1.ade();
    }

    /// <summary>
    /// Used for internal interfacing only. <br></br>
    /// only build with no dependency to flow products ...
    /// </summary>
    public static short UILanguageIdOfProductDescAttId(short attId)
    {
        // Maps between a product-description attribute id and a UI language id; acf is the reverse
        // mapping.
        return Module1.aco(attId);
    }

    /// <summary>
    /// Used for internal interfacing only. <br></br>
    /// only build with no dependency to flow products ...
    /// </summary>
    public static short productDescAttIdOfUILanguage(short qlgLngId)
    {
        return Module1.acf(qlgLngId);
    }

    /// <summary>
    /// There are no instance resources, so disposing does nothing.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
}




// ==========================================================
//  CDiagram
// ==========================================================

/// <summary>
/// Diagram containing curves with e.g. sound power levels
/// </summary>
public unsafe class CDiagram : IDisposable
{
    /// <summary>
    /// Owned native diagram; null after Dispose or if allocation failed.
    /// </summary>
    protected unsafe CQDiagram* m_dgr;
    
    public unsafe CDiagram()
    {
        // Allocation then in-place construction through adk; the flag pattern frees the raw block
        // if construction throws.
        CQDiagram* dgr = (CQDiagram*) Module1.@new(944UL);
        bool flag = false;
        try
        {
            if (dgr == null)
            {
                flag = true;
                m_dgr = null;
            }
            else
            {
                m_dgr = Module1.adk(dgr);
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                Module1.delete((void*)dgr);
            }
        }
    }


    /// <summary>
    /// Frees the memory without calling a separate native cleanup first, unlike the model and
    /// calculator classes.
    /// </summary>
    private unsafe void disposeNative()
    {
        CQDiagram* dgr = m_dgr;
        if (dgr != null)
        {
            Module1.delete((void*)dgr);
            m_dgr = null;
        }
    }

    /// <summary>
    /// Check wether pixel lies within diagram
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isPixelInsideDiagram(int xPix, int yPix)
    {
        CQDiagram* dgr = m_dgr;
        if (dgr != null)
        {
            // A disposed diagram reports no pixel as inside.
            return Module1.adn(dgr, xPix, yPix);
        }
        return false;
    }

    /// <summary>
    /// Convert abszisse (x) value in pixels to real units of this plugin
    /// </summary>
    public unsafe float xPixelToReal(int xPix)
    {
        CQDiagram* dgr = m_dgr;
        if (dgr != null)
        {
            // Narrowed to float; a disposed diagram returns 0, which cannot be told apart from a
            // real zero value.
            return (float) Module1.adl(dgr, xPix);
        }
        return 0f;
    }

    /// <summary>
    /// Convert ordinate (y) value in pixels to real units of this plugin
    /// </summary>
    public unsafe float yPixelToReal(int yPix)
    {
        CQDiagram* dgr = m_dgr;
        if (dgr != null)
        {
            return (float) Module1.adm(dgr, yPix);
        }
        return 0f;
    }


    /// <summary>
    /// Ignore this
    /// </summary>
    protected internal unsafe CQDiagram* nativeDgr()
    {
        // A borrowed pointer; the caller must not free it, and it becomes invalid after Dispose.
        CQDiagram* dgr = m_dgr;
        return dgr;
    }


    private unsafe void finalizeNative()
    {
        CQDiagram* dgr = m_dgr;
        if (dgr != null)
        {
            Module1.delete((void*)dgr);
            m_dgr = null;
        }
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both paths free the same memory and null the pointer, so calling Dispose twice is
        // harmless.
        if (disposing)
        {
            disposeNative();
        }
        else
        {
            finalizeNative();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

} // end of CDiagram 



// ==========================================================
//  CFlowProductCalculator
// ==========================================================

///<summary>
///  implements all Qvent flow product 
///  calculations and unit conversions
///</summary>
public class CFlowProductCalculator : IDisposable
{
    /// <summary>
    /// Owned native calculator; null after Dispose or if allocation failed, and every method then
    /// returns its neutral value.
    /// </summary>
    protected unsafe CQpdFlowProductCalculator* m_fpc;
    

    public unsafe CFlowProductCalculator()
    {
        // The flag pattern frees the raw allocation only if the adr constructor throws.
        CQpdFlowProductCalculator* fpc = (CQpdFlowProductCalculator*)Module1.@new(199UL);
        bool flag = false;
        try
        {
            if (fpc == null)
            {
                flag = true;
                m_fpc = null;
            }
            else
            {
                m_fpc = Module1.adr(fpc);
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                Module1.delete((void*)fpc);
            }
        }
    }


    /// <summary>
    /// Native cleanup ads must run before delete frees the memory; nulling the pointer prevents a
    /// second free.
    /// </summary>
    private unsafe void disposeNative()
    {
        CQpdFlowProductCalculator* pk = m_fpc;
        CQpdFlowProductCalculator* calculator;
        if (pk != null)
        {
            calculator = pk;
            Module1.ads(calculator);
            Module1.delete((void*)calculator);
            m_fpc = null;
        }
    }

    /// <summary>
    /// Ignore this
    /// </summary>
    public unsafe void reset()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            Module1.adt(fpc);
        }
    }

    /// <summary>
    /// Gets the most important process of this product
    /// </summary>
    public unsafe processId getDefaultProcessId()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            // Returns processNone when the calculator has been disposed.
            return (processId) Module1.aeg(fpc);
        }
        return processId.processNone;
    }


    /// <summary>
    /// Returns TRUE, if this product has sound data for
    /// the specified process.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasSoundData(processId processId)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            // processId is passed as a short, so its values must fit the native short range.
            return Module1.ael(fpc, (short) processId);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE, if this product has a frequency depandent
    /// attenuation for the specified process.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasSoundAttenuationData(processId processId)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.aem(fpc, (short) processId);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE, if this flow product has a throwLengt calculation.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasThrowLengthData()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.aen(fpc);
        }
        return false;
    }

    /// <summary>
    /// Only returns true if an adjustment process or
    /// air distribution process consisting of damping
    /// adjustable device (like parallel guide or throttle)
    /// is specified.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasAdjustment(processId processId)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.aeo(fpc, (short) processId);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE if this is a constant pressure zone valve
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isConstantZoneDpValve()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.adv(fpc);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE if this is a constant volume flow zone valve
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isConstantZoneQvValve()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.adw(fpc);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE if this product is modelled based on velocity
    /// for the specified process.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isVelocityBasedModelled(processId processId)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.aej(fpc, (short) processId);
        }
        return false;
    }

    /// <summary>
    /// Sets a room attenuation (area side attenuation of indoor/outdoor return grilles)
    /// </summary>
    public unsafe void setRoomAttenuation(float attenuation_db)
    {
        CQpdFlowProductCalculator *fpc = m_fpc;
        if (fpc != null)
        {
            Module1.afd(fpc, attenuation_db);
        }
    }

    /// <summary>
    /// Sets the recommended range for Open and Closed for the
    /// adjustable part of this product (e.g. damper blade) in percentage.
    /// (100% means a completely opened damper blade)
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setRecommendedAdjustmentRange(float aOpen_prs, float aClosed_prs)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            // Values are percentages, with 100 meaning fully open. False means the native side
            // rejected the range or the calculator is disposed.
            return Module1.adx(fpc, aOpen_prs, aClosed_prs);
        }
        return false;
    }

    /// <summary>
    /// Sets the recommended operation range of the dp over Q/V
    /// curve in Pa. ( just for air distribution devices )
    /// </summary>
    public unsafe void setRecommendedDpRange_pa(float dpMin_pa, float dpMax_pa)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            Module1.ady(fpc, dpMin_pa, dpMax_pa);
        }
    }

    /// <summary>
    /// Checks wether a recommended dp or adjustment range has been set
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isRecommendedOpRangeSet()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.adz(fpc);
        }
        return false;
    }

    /// <summary>
    /// Sets a specific operation point in window presentation units for this product and a specific process. 
    /// When you pass a presentation unit than wrong units are converted (e.g. quadratic m3/h to l/s)
    /// </summary>
    public unsafe void setOperationPoint(processId processId, float qv_or_v, float dp)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            // Values are in the current presentation units of this process, so set the
            // presentation units first or the point is read in the wrong units.
            Module1.aea(fpc, (short) processId, qv_or_v, dp);
        }
    }

    /// <summary>
    /// Sets a specific operation point in model (standard) units for a specific process.
    /// Note: for quadratic dampers, you need to specify volume velocity in meter per second only.
    /// </summary>
    public unsafe void setOperationPointInModelUnits(processId processId, float qv_or_v, float dp_pa)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            // Model units: flow in l/s or velocity in m/s, and dp in Pa.
            Module1.aeb(fpc, (short) processId, qv_or_v, dp_pa);
        }
    }


    /// <summary>
    /// Specifies a presentation unit for a specific process velocity.
    /// E.g. could be meter per second, feet per second, foot per minute, ...
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setVePresentationUnit(processId processId, unitId unitId)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.aed(fpc, (short) processId, (short) unitId);
        }
        return false;
    }

    /// <summary>
    /// Specifies a presentation units for a specific process' volume flow.
    /// E.g. could be l/s, m3/h, m3/s, cfm, ...
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setQvPresentationUnit(processId processId, unitId unitId)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.aee(fpc, (short) processId, (short) unitId);
        }
        return false;
    }

    /// <summary>
    /// Specifies a presentation units for a specific process' pressure.
    /// E.g. could be Pa, daPa, hPa, ... bar, psi, ...
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setDpPresentationUnit(processId processId, unitId unitId)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.aef(fpc, (short) processId, (short) unitId);
        }
        return false;
    }

    /// <summary>
    /// Converts a volume flow for a specific process from internal model unit
    /// to a presentation unit.
    /// </summary>
    public unsafe float qvToPresentationUnit(processId processId, float qv_ls)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            // Returns 0 when disposed, which cannot be told apart from a genuine zero flow.
            return Module1.aff(fpc, (short) processId, qv_ls);
        }
        return 0f;
    }

    /// <summary>
    /// Converts a pressure for a specific process from internal model unit
    /// to a presentation unit.
    /// </summary>
    public unsafe float dpToPresentationUnit(processId processId, float dp_pa)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.afg(fpc, (short) processId, dp_pa);
        }
        return 0f;
    }

    /// <summary>
    /// Converts a volume flow for a specific process from a specific presentation unit to model units.
    /// </summary>
    public unsafe float qvFromPresentationUnit(processId processId, float qv)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.afh(fpc, (short) processId, qv);
        }
        return 0f;
    }

    /// <summary>
    /// Converts a pressure for a specific process from a specific presentation unit to model units.
    /// </summary>
    public unsafe float dpFromPresentationUnit(processId processId, float dp)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            return Module1.afi(fpc, (short) processId, dp);
        }
        return 0f;
    }

    /// <summary>
    /// Sets the diagrams (Schalldiagramme) to plot the total pressure for the air distribution process.
    /// </summary>
    public unsafe void setAirDeviceDiagramPressureTypePtot()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            Module1.afj(fpc);
        }
    }

    /// <summary>
    /// Sets the diagrams (Schalldiagramme) to plot the static pressure for the air distribution process.
    /// </summary>
    public unsafe void setAirDeviceDiagramPressureTypePst()
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            Module1.afk(fpc);
        }
    }

    /// <summary>
    /// Sets the background color of created diagrams.
    /// </summary>
    public unsafe void setDiagramBkgColor(short r, short g, short b)
    {
        CQpdFlowProductCalculator* fpc = m_fpc;
        if (fpc != null)
        {
            // The background colour is shared by the base product calculator, so the pointer is
            // cast to that type; r, g and b are passed through unchecked.
            Module1.aaw((CQpdProductCalculator*)fpc, r, g, b);
        }
    }

    /// <summary>
    /// ignore this
    /// </summary>
    protected internal unsafe void copyNativeObjFrom(CQpdFlowProductCalculator *fpc)
    {
        CQpdFlowProductCalculator* cq = m_fpc;
        if (cq != null)
        {
            // Copies the state of fpc into this object's own native calculator; fpc remains owned
            // by the caller.
            Module1.adu(cq, fpc);
        }
    }

    /// <summary>
    /// Does the same as disposeNative, and is used on the non-disposing path.
    /// </summary>
    private unsafe void finalizeNative()
    {
        CQpdFlowProductCalculator* pk = m_fpc;
        CQpdFlowProductCalculator* calculator;
        if (pk != null)
        {
            calculator = pk;
            Module1.ads(calculator);
            Module1.delete((void*)calculator);
            m_fpc = null;
        }
    }

    #region IDisposable 

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            disposeNative();
        }
        else
        {
            finalizeNative();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

}      


// ==========================================================
//  CAHUCalculator
// ==========================================================


/// <summary>
/// Air handling unit calculator
/// </summary>
public unsafe class CAHUCalculator : IDisposable
{
    /// <summary>
    /// Owned native AHU calculator; null after Dispose or if allocation failed.
    /// </summary>
    protected unsafe CQpdAHUCalculator* m_ac;
    
    public unsafe CAHUCalculator()
    {
        // The flag pattern frees the raw block if the abd constructor throws.
        CQpdAHUCalculator* ac = (CQpdAHUCalculator*) Module1.@new(22595UL);
        bool flag = false;
        try
        {
            if (ac == null)
            {
                flag = true;
                m_ac = null;
            }
            else
            {
                m_ac = Module1.abd(ac);
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                Module1.delete((void*)ac);
            }
        }
    }

    /// <summary>
    /// Ignore this
    /// </summary>
    public unsafe void reset()
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            Module1.abe(ac);
        }
    }

    /// <summary>
    /// Returns TRUE, if this air handling unit has
    /// a supply air system (A1.I51 or compositions).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasSupplyAir()
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            // 51 is the native system type id for supply air, passed to the native calculator as
            // it stands.
            return Module1.abf(ac, (NativeQpd.systemTypeId) 51);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE, if this air handling unit has
    /// an extract air system (A2.I52 or compositions).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasExtractAir()
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            // 52 is the native system type id for extract air.
            return Module1.abf(ac, (NativeQpd.systemTypeId) 52);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE, if this air handling unit has
    /// a sound data for supply air process
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasSupplyAirSoundData()
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            return Module1.abg(ac, (NativeQpd.systemTypeId) 51);
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE, if this air handling unit has
    /// a sound data for extract air process
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool hasExtractAirSoundData()
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            return Module1.abg(ac, (NativeQpd.systemTypeId) 52);
        }
        return false;
    }

    /// <summary>
    /// Sets an operation point in dp (considering pressure losses of internal devices)
    /// for supply air or extract air for this air handling unit
    /// </summary>
    public unsafe void setOperationPoint(systemTypeId systypeId, float qv, float dp)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            // The managed systemTypeId is cast straight to the native enum, so its numeric values
            // must match it; qv and dp are in presentation units.
            Module1.abo(ac, (NativeQpd.systemTypeId) systypeId, qv, dp);
        }
    }

    /// <summary>
    /// Sets an operation point in dp (considering pressure losses of internal devices)
    /// for supply air or extract air for this air handling unit in model units
    /// </summary>
    public unsafe void setOperationPointInModelUnits(systemTypeId systypeId, float qv_ls, float dp_pa)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            Module1.abp(ac, (NativeQpd.systemTypeId) systypeId, qv_ls, dp_pa);
        }
    }


    /// <summary>
    /// Sets a presentation units for supply and extract air's volume flow
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setQvPresentationUnit(unitId unitId)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            // The unit applies to both supply and extract air; the AHU does not keep a unit per
            // system.
            return Module1.abh(ac, (short) unitId);
        }
        return false;
    }


    /// <summary>
    /// Sets a presentation units for supply and extract air's dp
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setDpPresentationUnit(unitId unitId)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            return Module1.abi(ac, (short) unitId);
        }
        return false;
    }

    /// <summary>
    /// Sets model unit presentation units for volume flow and static pressure difference
    /// </summary>
    public unsafe void setDefaultPresentationUnits()
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            Module1.abj(ac);
        }
    }

    /// <summary>
    /// Converts a volume flow for supply/extract air from model to presentation units.
    /// </summary>
    public unsafe float qvToPresentationUnit(float qv_ls)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            return Module1.abk(ac, qv_ls);
        }
        return 0f;
    }

    /// <summary>
    /// Converts a dp for supply/extract air from model to presentation units.
    /// </summary>
    public unsafe float dpToPresentationUnit(float dp_pa)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            return Module1.abl(ac, dp_pa);
        }
        return 0f;
    }

    /// <summary>
    /// Converts a volume flow for supply/extract air from presentation unit to model units.
    /// </summary>
    public unsafe float qvFromPresentationUnit(float qv)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            return Module1.abm(ac, qv);
        }
        return 0f;
    }

    /// <summary>
    /// Converts a dp for supply/extract air from presentation unit to model units.
    /// </summary>
    public unsafe float dpFromPresentationUnit(float dp)
    {
        CQpdAHUCalculator* ac = m_ac;
        if (ac != null)
        {
            return Module1.abn(ac, dp);
        }
        return 0f;
    }

    /// <summary>
    /// Sets the background color of created diagrams.
    /// </summary>
    public unsafe void setDiagramBkgColor(short r, short g, short b)
    {
        CQpdAHUCalculator *ac = m_ac;
        if (ac != null)
        {
            Module1.aaw((CQpdProductCalculator*)ac, r, g, b);
        }
    }

    /// <summary>
    /// ignore this
    /// </summary>
    protected internal unsafe void copyNativeObjFrom(CQpdAHUCalculator* ac)
    {
        CQpdAHUCalculator* cq = m_ac;
        if (cq != null)
        {
            // Copies the state of ac into this object's own native calculator; ac remains owned by
            // the caller.
            Module1.kv(cq, ac);
        }
    }

    private unsafe void finalizeNative()
    {
        CQpdAHUCalculator* ac = m_ac;
        CQpdAHUCalculator* calculator;
        if (ac != null)
        {
            calculator = ac;
            Module1.ku(calculator);
            Module1.delete((void*)calculator);
            m_ac = null;
        }
    }


    #region IDisposable 

    [HandleProcessCorruptedStateExceptions]
    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        CQpdAHUCalculator* ac;
        // Both branches call ku, then delete, then null the pointer, so a second Dispose does
        // nothing.
        if (disposing)
        {
            ac = m_ac;
            if (ac != null)
            {
                CQpdAHUCalculator* calculator = ac;
                Module1.ku(calculator);
                Module1.delete((void*)calculator);
                m_ac = null;
            }
        }
        else
        {
            finalizeNative();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

} // end of CAHUCalculator

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Qdraw;


// =============================================================
//  SOLID
// =============================================================

namespace Qmodel;


// ==========================================================
//  CSolid
// ==========================================================

/// <summary>
/// <para>Represents a single solid (building block)</para>
/// <para>The next solid:</para>
/// <para><c>CSolid sol = model.findSolid(i);</c></para>
/// <para>finds solid number <c>i</c> ( starting with index 0 ).</para>
/// <para>If no more solids are present in the model (end condition) <c>null</c> is returned.</para>
/// <para>In the case of an S-Profil extrusion, the solid object <c>sol</c> within the model
/// is an intelli-extrusion which describes the main extrusion and the <c>solidCutter</c>s.
/// Therefore ( and only in this case) the main extrusion solid is temporarily inserted into the solid list sequence.</para>
/// </summary>
public class CSolid : IDisposable
{
    /// <summary>
    /// Solid ids are unique within the model; 0 is the reset value and means no solid has been
    /// assigned yet.
    /// </summary>
    protected int m_id;
    protected int m_materialId;
    
    /// <summary>
    /// Stored as a raw sbyte so the native copy routine can write it directly; the is* properties
    /// compare it against 1 to 4 rather than the enum.
    /// </summary>
    protected sbyte m_sotyId;        // type of this solid ( see solidTypeId attribute )
    
    // extrusion and solidCutter only
    protected bool m_isVoidCutter;

    // extrusion and revolve and sweep
    protected int m_pathId;         // id of path line or revolve axis line
    
    // extrusion ( and solidCutter )
    protected int[] m_profileIds;   // id of profile (extrusion and cutter)
                                    // the first profile is start profile
                                    // further profiles are holes in the start profile
    protected double m_paramValue;  // extrusion height or revolve angle

    /// <summary>
    /// Null unless setExtrusionDirection has been called; the getter hands out a fresh copy so
    /// callers cannot change this field.
    /// </summary>
    protected C3dVector m_extrusionDir;

    // This is cutter solid only
    protected int[] m_cutterIds;    // n-/v-cutter solid ids

    /// <summary>
    /// CSolid
    /// </summary>
    public CSolid() 
    { 
        // Every field starts in a defined empty state: id 0, unknown type, empty id arrays and a
        // null direction.
        reset(); 
    }

    /// <summary>
    /// Ignore this
    /// </summary>
    public void reset()
    {
        m_id = 0;
        m_sotyId = (sbyte)solidTypeId.solidUnknown;
        m_materialId = 0;
        m_isVoidCutter = false;
        m_pathId = 0;
        // Empty arrays rather than null, so startProfileId returns 0 and the add methods grow from
        // length 0 right after reset.
        m_profileIds = new Int32[0];
        m_cutterIds = new Int32[0];
        m_paramValue = 0.0;
        m_extrusionDir = null;
    }

    /////////////////////////////////////////////////////////////////
    //   R E A D   A C C E S S
    /////////////////////////////////////////////////////////////////

    /// <summary>
    /// id of this solid ( solid id are unique )
    /// </summary>
    public int id { get { return m_id; } }
  
    /// <summary>
    /// the id of the material used for this solid
    /// </summary>
    public int materialId { get { return m_materialId; } }

    /// <summary>
    /// the type (id) of the solid, see solidTypeId for possible solid type ids
    /// </summary>
    public solidTypeId typeId   { get { return (solidTypeId)m_sotyId; } }
    
  
    /// <summary>
    /// true if solid is a body extrusion
    /// </summary>
    public bool isExtrusion
    {
        // Marshalled as a one-byte boolean so unmanaged callers read the same value as the native
        // bool.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return (m_sotyId == 1 ); } 
    }

    /// <summary>
    /// true if solid is a blend
    /// </summary>
    public bool isBlend
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return (m_sotyId == 2 ); } 
    }
 
    /// <summary>
    /// true if solid a revolve (e.g. a tube body)
    /// </summary>
    public bool isRevolve
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return (m_sotyId == 3 ); } 
    }
    
    /// <summary>
    /// true if solid is a sweep (a body pulled alomg a sweep curve)
    /// </summary>
    public bool isSweep
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return (m_sotyId == 4 ); } 
    }

    /// <summary>
    /// Extrusion and SolidCutter only:
    /// true if this solid is a cutter ( a void solid )
    /// This can either be the main extrusion of a simple void 
    /// extrusion or a void solidCutter of an S-profile extrusion
    /// </summary>
    public bool isVoidCutter
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return m_isVoidCutter; } 
    }

    /// <summary>
    /// Sweeps
    /// id of the path of the sweep ( can be profileCurve or profileLine )
    /// </summary>
    public int pathId    { get { return ( m_sotyId == 4 ) ? m_pathId : 0; } }
  
    /// <summary>
    /// Revolve
    /// id of the revolve axis
    /// </summary>
    public int axisId    { get { return ( m_sotyId == 3 ) ? m_pathId : 0; } }
   

    /// <summary>
    /// Extrusions and solidCutters
    /// id of the profile of the exstrusion ( revolve, sweep, solidCutter, blend )
    /// </summary>
    public int startProfileId
    {
        // Index 0 is always the start profile; with no profiles at all the result is 0, not an
        // exception.
        get 
        { 
            int[] pIds = m_profileIds;
            return ( pIds != null && pIds.Length > 0 ) ? pIds[0] : 0; 
        }
    }

    /// <summary>
    /// Blends
    /// id of the end profile of the blend
    /// </summary>
    public int endProfileId
    {
        // Only blends use index 1 as an end profile; for an extrusion index 1 is the first hole,
        // so the type check keeps holes from being reported as end profiles.
        get 
        { 
            int[] pIds = m_profileIds;
            return ( m_sotyId == (sbyte) solidTypeId.solidBlend 
                     && pIds != null && pIds.Length > 1 ) ? pIds[1] : 0;
        }
    }

    /// <summary>
    /// Extrusions
    /// An extrusion's start profile can have holes
    /// These holes are profiles. This method returns the ids of all hole profiles.
    /// These profiles are already present in the profile list of the model.
    /// </summary>
    public int[] holeProfileIds
    {
        // Returns null rather than an empty array when the solid is not an extrusion or has no
        // holes. With profile ids [10, 11, 12] the result is [11, 12].
        get 
        { 
            int[] hIds = null;
            if ( m_sotyId == (sbyte)solidTypeId.solidExtrusion 
                    && m_profileIds != null && m_profileIds.Length > 1 )
            {
                // Builds a new array instead of returning a slice of m_profileIds, so a caller
                // changing the result leaves the solid's ids untouched.
                hIds = new Int32[0];
                for ( int i = 1; i < m_profileIds.Length; i++ )
                {
                    int id = m_profileIds[i];
                    if ( hIds == null )
                        hIds = new Int32[0];
                    int n = hIds.Length;
                    // Grows by one element per hole; the cost is quadratic, but hole counts per
                    // profile are small.
                    Array.Resize(ref hIds, n + 1);
                    if ( hIds != null )
                        hIds[n] = id;
                }        
                return hIds;
            }

            return null;
        }
    }

    /// <summary>
    /// Extrusions
    /// profile cutters
    /// </summary>
    public int[] cutterSolidIds
    {
        // Returns null when there are no cutters, never an empty array; otherwise a copy of every
        // cutter id in insertion order.
        get 
        { 
            int[] cIds = null;
            if ( m_cutterIds != null && m_cutterIds.Length > 0 )
            {
                cIds = new Int32[0];
                for ( int i = 0; i < m_cutterIds.Length; i++ )
                {
                    int id = m_cutterIds[i];
                    if ( cIds == null )
                        cIds = new Int32[0];
                    int n = cIds.Length;
                    Array.Resize(ref cIds, n + 1);
                    if ( cIds != null )
                        cIds[n] = id;
                }        
                return cIds;
            }

            return null;
        }
    }



    /// Extrusion only

    /// <summary>
    /// extrusion height ( extrusions only )
    /// </summary>
    public double extrusionHeight { get { return ( m_sotyId == 1 ) ? m_paramValue : 0.0; } }

    /// <summary>
    /// extrusion direction ( extrusions only )
    /// </summary>
    public C3dVector extrusionDirection
    { 
        get 
        { 
            // Direction is only reported for extrusions (type 1); any other type gets null even if
            // a vector was stored.
            if ( m_sotyId == 1 &&  m_extrusionDir != null )
            {
                C3dVector v = new C3dVector();
                // Copies component by component so the caller receives an independent vector.
                v.set(m_extrusionDir.dx, m_extrusionDir.dy, m_extrusionDir.dz);
                return v;
            }

            return null;
        }
    }

    /// Revolve only
    
    /// <summary>
    /// revolve angle ( (for revolve type only) )
    /// </summary>
    public double revolveAngle_deg { get { return ( m_sotyId == 3 ) ? m_paramValue : 0.0; } }

    /////////////////////////////////////////////////////////////////
    //   W R I T E   A C C E S S
    /////////////////////////////////////////////////////////////////
    
    /// <summary>
    /// Ignore this method
    /// </summary>
    public void setId(int id)
    {
        m_id = id;
    }

    /// <summary>
    /// Ignore this method
    /// </summary>
    public void setTypeId( sbyte sotyId )
    {
        m_sotyId = sotyId;
    }

    /// <summary>
    /// Ignore this method
    /// </summary>
    public void setMaterialId( int matId )
    {
        m_materialId = matId;
    }

    /// <summary>
    /// Ignore this method
    /// </summary>
    public void setIsVoidCutter( [MarshalAs(UnmanagedType.U1)] bool isVc )
    {
        m_isVoidCutter = isVc;
    }

    /// <summary>
    /// Ignore this method
    /// </summary>
    public void setPathId( int pathId )
    {
        m_pathId = pathId;
    }


    /// <summary>
    /// Ignore this method
    /// </summary>
    public void addProfileId(int profId)
    {
        // The array is null only if a caller bypassed reset; it grows by one per call, so ids keep
        // the order in which they were added. The first id added becomes the start profile.
        if ( m_profileIds == null )
            m_profileIds = new Int32[0];
        int n = m_profileIds.Length;
        // Array.Resize replaces m_profileIds with a new array one slot longer; the last slot is
        // then filled.
        Array.Resize(ref m_profileIds, n + 1);
        int[] profileIds = m_profileIds;
        if ( profileIds != null )
            profileIds[n] = profId;
    }

    /// <summary>
    /// Ignore this method
    /// </summary>
    public void addCutterId(int cutterId)
    {
        // Same growth scheme as addProfileId; duplicates are not filtered out.
        if ( m_cutterIds == null )
            m_cutterIds = new Int32[0];
        int n = m_cutterIds.Length;
        Array.Resize(ref m_cutterIds, n + 1);
        int[] cutterIds = m_cutterIds;
        if ( cutterIds != null )
            cutterIds[n] = cutterId;
    }
 
    /// <summary>
    /// Ignore this method
    /// </summary>
    public void setExtrusionDirection(double x, double y, double z)
    {
        // Each call allocates a fresh vector, so an earlier copy returned by extrusionDirection is
        // unaffected.
        m_extrusionDir = new C3dVector();
        m_extrusionDir.set(x, y, z);
    }

    /// <summary>
    /// Ignore this method
    /// </summary>
    public void setParameterValue(double v)
    {
        // The same field means extrusion height for type 1 and revolve angle in degrees for type
        // 3; the getters choose the meaning by type.
        m_paramValue = v;
    }

    /// <summary>
    /// CSolid holds only managed data, so there is nothing to release here.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
}

// ==========================================================
//  CSolidModel
// ==========================================================


/// <summary>
/// Class that represents a solid model (building structure model)
/// </summary>
public unsafe class CSolidModel : IDisposable
{
    /// <summary>
    /// Owned native model. It is null if allocation failed or after Dispose; every method checks it
    /// before use.
    /// </summary>
    protected unsafe CQmodelRfa* m_qmd;
    
    public unsafe CSolidModel()
    {
        // Raw allocation of the native object's size, followed by in-place construction through
        // Module1.zt.
        CQmodelRfa* q = (CQmodelRfa*)Module1.@new(68UL);
        // The flag stays false only if construction throws; in that case the finally block frees
        // the raw memory so it does not leak.
        bool flag = false;
        try
        {
            if (q == null)
            {
                flag = true;
                m_qmd = null;
            }
            else
            {
                m_qmd = Module1.zt(q);
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                Module1.delete((void*)q);
            }
        }
    }

    /// <summary>
    /// Ignore this
    /// </summary>
    public unsafe void reset()
    {
        // A disposed or failed model makes reset a no-op instead of dereferencing null.
        CQmodelRfa* qqqModel = m_qmd;
        if (qqqModel != null)
        {
            Module1.zw(qqqModel);
        }
    }

    /// <summary>
    /// Find a solid by id
    /// </summary>
    /// <returns>
    /// returns a solid object containing all attributes and property values <br></br>
    /// Note: for internal-usage only, the main extrusion of an S-profile extrusion is 
    /// temporarily retrieved when this method is called
    /// </returns>
    public unsafe CSolid findSolid(int id)
    {
        CQmodelRfa* qqqModel = m_qmd;
        if (qqqModel != null)
        {
            // Null from the native lookup means no solid has this id; the caller gets null, which
            // also serves as the end condition when iterating by index.
            CQmrSolid* s = Module1.aab(qqqModel, id);
            if (s != null)
            {
                CSolid solid2 = new CSolid();
                if (solid2 != null)
                {
                    // The native solid is copied into the managed object; the returned CSolid
                    // holds no native pointer.
                    Module1.CopySolidFromNative(s, ref solid2);
                    if (solid2.isExtrusion)
                    {
                        // Extrusions also receive their extra data through jy, which is where the
                        // main extrusion of an S-profile extrusion is temporarily brought in.
                        Module1.jy(m_qmd, ref solid2);
                    }
                    return solid2;
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Find a profile by id
    /// </summary>
    /// <returns>
    /// returns a profile object containing all attributes and property values <br></br>
    /// </returns>
    public unsafe CProfile findProfile(int id)
    {
        CQmodelRfa* qqqModel = m_qmd;
        if (qqqModel != null)
        {
            // The returned profile is a managed copy; null means the id was not found.
            CQmrProfileCurve* pc = Module1.aaa(qqqModel, id);
            if (pc != null)
            {
                CProfile profile = new CProfile();
                if (profile != null)
                {
                    Module1.jz(pc, ref profile);
                    return profile;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Get all materials in the model
    /// </summary>
    /// <returns>array of materials </returns>
    public unsafe CMaterial[] getMaterials()
    {
        // Returns null when there is no native model, but an empty array when the model simply has
        // no materials.
        CQmodelRfa* qqqModel = m_qmd;
        if (qqqModel != null)
        {
            int n = 0;
            CMaterial[] mats = new CMaterial[0];
            CQmrMaterial* pm = Module1.zr(qqqModel);
            if (pm != null)
            {
                // Walks the native linked list through yq until it reaches null, growing the array
                // by one per material.
                do
                {
                    int n2 = n;
                    n = (n2 + 1);
                    Array.Resize<CMaterial>(ref mats, n);
                    CMaterial newM = new CMaterial();   
                    if (mats == null || newM == null)
                        return null;
                    newM.id = Module1.yr(pm);
                    // Builds a managed string from the native character pointer, so the name stays
                    // valid after the native list changes.
                    newM.name = new string(Module1.ys(pm));
                    mats[n2] = newM;
                    pm = Module1.yq(pm);
                }
                while (pm != null);
                return mats;
            }
            return mats;
        }
        return null;
    }

    /// <summary>
    /// Find a materials by id
    /// </summary>
    /// <returns> a material object containing all attributes<br></br>
    /// </returns>
    public unsafe CMaterial findMaterial(int matId)
    {
        CQmodelRfa* qqqModel = m_qmd;
        if (qqqModel != null)
        {
            // Returns null if no material has this id.
            CQmrMaterial* pm = Module1.zz(qqqModel, matId);
            if (pm != null)
            {
                CMaterial mat = new CMaterial();
                {
                    mat.id = Module1.yr(pm);
                    mat.name = new string(Module1.ys(pm));
                    return mat;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Ignore this
    /// </summary>
    protected internal CQmodelRfa* nativeModel() 
    { 
        // A raw pointer still owned by this object; it becomes invalid once this object is
        // disposed.
        return m_qmd; 
    }


#region IDisposable interface implementation

    /// <summary>
    /// Runs the native cleanup zu before freeing the memory; m_qmd is then set to null so a second
    /// call does nothing.
    /// </summary>
    private unsafe void finalizeNative()
    {
        CQmodelRfa* qqqModel = m_qmd;
        CQmodelRfa* model;
        if (qqqModel != null)
        {
            model = qqqModel;
            Module1.zu(model);
            Module1.delete((void*)model);
            m_qmd = null;
        }
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        CQmodelRfa* qqqModel;
        // Both branches perform the same cleanup; nulling the pointer makes repeated Dispose calls
        // harmless.
        if (disposing)
        {
            qqqModel = m_qmd;
            if (qqqModel != null)
            {
                CQmodelRfa* model = qqqModel;
                Module1.zu(model);
                Module1.delete((void*)model);
                m_qmd = null;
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
}

/*
 * Wraps native drawing and model objects for managed plugin code. CQmdParameter, CQmdVariable and
 * CQmdMaterialColor are plain value holders with no native state. C3dGmodel and C3dGeometry each
 * own one natively allocated object reached through a pointer field, and forward calls to Module1
 * functions. A null pointer turns each call into a no-op or a false or zero result. C3dGeometry
 * pushes CQmdMaterialColor values into the model it holds, and trades picture-model data with
 * C3dGmodel by passing raw pointers from nativeModel into Module1 copy calls. C3dControl binds to
 * a window handle, sets up the native control once when constructed, and then switches functions,
 * picture mode and zoom on it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.IO;
using Qmodel;
using Qdraw;

namespace Qdraw
{
    /// <summary>
    /// Holds an identifier, description and value, all strings; every field starts as the empty
    /// string and reset restores that, and the setters accept any string, null included.
    /// </summary>
    public class CQmdParameter : IDisposable
    {
        protected string Identifier;
        protected string m_desc;
        protected string m_value;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Subclasses may override this virtual method; here both branches call private methods
        /// with empty bodies, so the fields keep their values after Dispose.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        /// <summary>
        /// One empty string is shared by all three fields, the same state reset restores.
        /// </summary>
        public CQmdParameter()
        {
            string text = "";
            this.Identifier = text;
            this.m_desc = text;
            this.m_value = text;
        }

        public void reset()
        {
            this.Identifier = "";
            this.m_desc = "";
            this.m_value = "";
        }

        public string Id
        {
            get
            {
                return this.Identifier;
            }
            set
            {
                this.Identifier = value;
            }
        }
        public string Description
        {
            get
            {
                return this.m_desc;
            }
            set
            {
                this.m_desc = value;
            }
        }
        /// <summary>
        /// The property is named value in lower case; inside its setter the keyword value is the
        /// incoming string, so the assignment stores the argument.
        /// </summary>
        public string value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                this.m_value = value;
            }
        }
        private void DisposeManaged()
        {
        }
        private void ReleaseNative()
        {
        }
    }

    /// <summary>
    /// Same shape as CQmdParameter, but the value is a double that starts at 0.0 and returns to 0.0
    /// on reset.
    /// </summary>
    public class CQmdVariable : IDisposable
    {
        protected string Identifier;
        protected string m_desc;
        protected double m_value;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        [HandleProcessCorruptedStateExceptions] protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public CQmdVariable()
        {
            string text = "";
            this.Identifier = text;
            this.m_desc = text;
            this.m_value = 0.0;
        }

        public void reset()
        {
            this.Identifier = "";
            this.m_desc = "";
            this.m_value = 0.0;
        }

        public string Id
        {
            get
            {
                return this.Identifier;
            }
            set
            {
                this.Identifier = value;
            }
        }
        public string Description
        {
            get
            {
                return this.m_desc;
            }
            set
            {
                this.m_desc = value;
            }
        }
        public double value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                this.m_value = value;
            }
        }
        private void DisposeManaged()
        {
        }
        private void ReleaseNative()
        {
        }
    }

    /// <summary>
    /// Holds a short id, a name, red, green and blue parts, and shininess and transparency amounts,
    /// all numbers as shorts. No range is enforced here. C3dGeometry.setQmodelMaterialColors later
    /// narrows these to byte, so values outside 0 to 255 do not reach the native model unchanged.
    /// </summary>
    public class CQmdMaterialColor : IDisposable
    {
        protected short ColorIdentifier;
        protected string m_name;
        protected short m_red;
        protected short m_green;
        protected short m_blue;
        protected short m_shininessPrs;
        protected short m_transparencyPrs;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        [HandleProcessCorruptedStateExceptions] protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public CQmdMaterialColor()
        {
            this.ColorIdentifier = 0;
            this.m_name = "";
            this.m_blue = 0;
            this.m_green = 0;
            this.m_red = 0;
            this.m_transparencyPrs = 0;
            this.m_shininessPrs = 0;
        }

        public void reset()
        {
            this.ColorIdentifier = 0;
            this.m_name = "";
            this.m_blue = 0;
            this.m_green = 0;
            this.m_red = 0;
            this.m_transparencyPrs = 0;
            this.m_shininessPrs = 0;
        }

        public short Id
        {
            get
            {
                return this.ColorIdentifier;
            }
            set
            {
                this.ColorIdentifier = value;
            }
        }
        public string Name
        {
            get
            {
                return this.m_name;
            }
            set
            {
                this.m_name = value;
            }
        }
        public short Red
        {
            get
            {
                return this.m_red;
            }
            set
            {
                this.m_red = value;
            }
        }
        public short green
        {
            get
            {
                return this.m_green;
            }
            set
            {
                this.m_green = value;
            }
        }
        public short Blue
        {
            get
            {
                return this.m_blue;
            }
            set
            {
                this.m_blue = value;
            }
        }
        public short shininess
        {
            get
            {
                return this.m_shininessPrs;
            }
            set
            {
                this.m_shininessPrs = value;
            }
        }
        public short transparency
        {
            get
            {
                return this.m_transparencyPrs;
            }
            set
            {
                this.m_transparencyPrs = value;
            }
        }

        /// <summary>
        /// Writes all five numeric fields into the caller's variables through ref; the name and id
        /// are not returned.
        /// </summary>
        public void getColor(ref short r, ref short g, ref short b, ref short shinePrs, ref short transPrs)
        {
            r = this.m_red;
            g = this.m_green;
            b = this.m_blue;
            shinePrs = this.m_shininessPrs;
            transPrs = this.m_transparencyPrs;
        }

        /// <summary>
        /// Returns only the RGB parts; the caller's other variables are not touched.
        /// </summary>
        public void getColor(ref short r, ref short g, ref short b)
        {
            r = this.m_red;
            g = this.m_green;
            b = this.m_blue;
        }

        /// <summary>
        /// Overwrites all five numeric fields at once; id and name stay as they are.
        /// </summary>
        public void setColor(short r, short g, short b, short shinePrs, short transPrs)
        {
            this.m_red = r;
            this.m_green = g;
            this.m_blue = b;
            this.m_shininessPrs = shinePrs;
            this.m_transparencyPrs = transPrs;
        }

        /// <summary>
        /// Changes only the RGB parts and keeps the current shininess and transparency.
        /// </summary>
        public void setColor(short r, short g, short b)
        {
            this.m_red = r;
            this.m_green = g;
            this.m_blue = b;
        }
        private void DisposeManaged()
        {
        }
        private void ReleaseNative()
        {
        }
    }
    /// <summary>
    /// Owns one native CGmModel, built in the constructor and freed in ReleaseNative. Every public
    /// method tests ModelHandle first and returns false or 0, or does nothing, when it is null.
    /// </summary>
    public class C3dGmodel : IDisposable
    {
        /// <summary>
        /// Null if allocation returned null, and again after ReleaseNative has run; every member
        /// checks it before use.
        /// </summary>
        protected unsafe CGmModel* ModelHandle;

        public unsafe C3dGmodel()
        {
            // Raw storage is obtained first. The constructed flag lets the finally block free it
            // if ConstructGmModel throws, so a failed construction does not keep the allocation.
            CGmModel* ptr = (CGmModel*)Module1.@new(16uL);
            bool constructed = false;
            CGmModel* ptr2;
            try
            {
                if (ptr != null)
                {
                    ptr2 = Module1.ConstructGmModel(ptr);
                }
                else
                {
                    // A null allocation leaves ModelHandle null, and the object then behaves as if
                    // it has no model.
                    ptr2 = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(ptr);
                }
            }
            // The field is assigned only after construction has finished.
            this.ModelHandle = ptr2;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose(true) reaches ReleaseNative through DisposeManaged, so both branches end in the
        /// same native release. ReleaseNative clears the handle, so a second Dispose finds null and
        /// does nothing.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public unsafe void reset()
        {
            CGmModel* ptr = this.ModelHandle;
            if (ptr != null)
            {
                Module1.ResetGmModel(ptr);
            }
        }

        /// <summary>
        /// Returns 0 when there is no native model, otherwise the native node count unchanged.
        /// </summary>
        public unsafe int nmbOfNodes()
        {
            CGmModel* ptr = this.ModelHandle;
            int result;
            if (ptr != null)
            {
                result = Module1.GetGmModelNodeCount(ptr);
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// The enum is narrowed to short for the native call. The result reports only whether a
        /// model was present, because the return of AddGmModelMaterialProperty is not read.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool addMaterialProperty(materialProperty mpId, double r, double g, double b)
        {
            CGmModel* ptr = this.ModelHandle;
            bool result;
            if (ptr != null)
            {
                Module1.AddGmModelMaterialProperty(ptr, (short)mpId, r, g, b);
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Passes the percentage unchanged under property code 6, with the two remaining values set
        /// to zero.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool addTransparency(double transPrc)
        {
            CGmModel* ptr = this.ModelHandle;
            bool result;
            if (ptr != null)
            {
                Module1.AddGmModelMaterialProperty(ptr, 6, transPrc, 0.0, 0.0);
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Unlike addTransparency, the value is divided by 100 first, so shinePrc 40 is sent as 0.4
        /// under property code 5.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool addShininess(double shinePrc)
        {
            CGmModel* ptr = this.ModelHandle;
            bool result;
            if (ptr != null)
            {
                Module1.AddGmModelMaterialProperty(ptr, 5, shinePrc / 100.0, 0.0, 0.0);
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The trailing 0 is passed as is. The result is whatever AddGmModelColorMesh returns, or
        /// false without a model.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool addColorMesh(short nmbOfRows, short nmbOfColumns, short shininessPrs)
        {
            CGmModel* ptr = this.ModelHandle;
            bool result;
            if (ptr != null)
            {
                result = Module1.AddGmModelColorMesh(ptr, nmbOfRows, nmbOfColumns, shininessPrs, 0);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns false when this model, gmFrom, or gmFrom's handle is null. Otherwise it returns
        /// what AppendGmModelData reports, with this model passed first and gmFrom's second.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool appendModeldataFrom(Qdraw.C3dGmodel gmFrom)
        {
            bool result;
            if (this.ModelHandle != null && gmFrom != null)
            {
                CGmModel* ptr = gmFrom.ModelHandle;
                if (ptr != null)
                {
                    result = Module1.AppendGmModelData(this.ModelHandle, ptr);
                    return result;
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Per-axis factors go straight to ScaleGmModel; nothing here rejects zero or negative
        /// factors.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool scale(double kx, double ky, double kz)
        {
            CGmModel* ptr = this.ModelHandle;
            bool result;
            if (ptr != null)
            {
                result = Module1.ScaleGmModel(ptr, kx, ky, kz);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Gives subclasses and other types in the assembly the raw pointer. C3dGeometry reads it
        /// to hand this model to native calls, while this object keeps ownership and still frees it
        /// on Dispose.
        /// </summary>
        protected internal unsafe CGmModel* nativeModel()
        {
            return this.ModelHandle;
        }

        /// <summary>
        /// The incoming pointer is not stored; it goes to CopyGmModel together with this object's
        /// own model, and ModelHandle keeps its value. With no model of its own, nothing happens.
        /// </summary>
        protected internal unsafe void setNativeModel(CGmModel* gmFrom)
        {
            CGmModel* ptr = this.ModelHandle;
            if (ptr != null)
            {
                Module1.CopyGmModel(ptr, gmFrom);
            }
        }

        private void DisposeManaged()
        {
            this.ReleaseNative();
        }

        /// <summary>
        /// DestructGmModel then delete undoes ConstructGmModel then new from the constructor.
        /// Clearing the field afterwards makes further calls, and further Dispose calls, do
        /// nothing.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            CGmModel* ptr = this.ModelHandle;
            if (ptr != null)
            {
                CGmModel* ptr2 = ptr;
                Module1.DestructGmModel(ptr2);
                Module1.delete(ptr2);
                this.ModelHandle = null;
            }
        }
    }
    /// <summary>
    /// Owns one native CQ3dGeometry, set up and freed the same way C3dGmodel handles its model. Its
    /// setters forward view, pen, dimension text, render and detail settings. Its model methods
    /// reach the CQmodel inside it through GetGeometryModel and the picture model through
    /// GetGeometryPictureModel.
    /// </summary>
    public class C3dGeometry : IDisposable
    {
        protected unsafe CQ3dGeometry* GeometryHandle;

        public unsafe C3dGeometry()
        {
            // Same allocate, construct and free-on-throw sequence as C3dGmodel's constructor; the
            // field is set only once construction is done.
            CQ3dGeometry* ptr = (CQ3dGeometry*)Module1.@new(153uL);
            bool constructed = false;
            CQ3dGeometry* ptr2;
            try
            {
                if (ptr != null)
                {
                    ptr2 = Module1.ConstructGeometry(ptr);
                }
                else
                {
                    ptr2 = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(ptr);
                }
            }
            this.GeometryHandle = ptr2;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Both branches end in ReleaseNative, which nulls GeometryHandle, so repeated Dispose
        /// calls are harmless.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public unsafe void reset()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.ResetGeometry(ptr);
            }
        }

        /// <summary>
        /// The enum is narrowed to short and the third argument is always true from here.
        /// </summary>
        public unsafe void setViewMode(viewMode vm)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryViewMode(ptr, (short)vm, true);
            }
        }

        /// <summary>
        /// Only sets flag 1; no method in this class clears it, whereas flag 2 is both set and
        /// cleared by enableTextVisibilityInRenderedMode.
        /// </summary>
        public unsafe void useOriginalPictureOrigin()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryFlag(ptr, 1);
            }
        }

        public unsafe void usePenDefinitionsByQmodel()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.UseModelPenDefinitions(ptr);
            }
        }

        /// <summary>
        /// Both enums are narrowed to short, and the native result is returned, or false without a
        /// geometry.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool initPen(penNmb nmb, penStyle styleId, short width, [MarshalAs(UnmanagedType.U1)] bool widthIsPixels, short rgbRed, short rgbGreen, short rgbBlue)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            bool result;
            if (ptr != null)
            {
                result = Module1.InitGeometryPen(ptr, (short)nmb, (short)styleId, width, widthIsPixels, rgbRed, rgbGreen, rgbBlue);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs the three separate ...ByQmodel calls below in one go, in this order, after a single
        /// null check.
        /// </summary>
        public unsafe void useAllDimtextSettingsByQmodel()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.UseModelDimtextHeight(ptr);
                Module1.UseModelDimlineArrowLength(this.GeometryHandle);
                Module1.UseModelDimtextColor(this.GeometryHandle);
            }
        }

        public unsafe void useDimtextHeightByQmodel()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.UseModelDimtextHeight(ptr);
            }
        }

        public unsafe void setDimtextHeight(short height, [MarshalAs(UnmanagedType.U1)] bool isPixels)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryDimtextHeight(ptr, height, isPixels);
            }
        }

        public unsafe void useDimlineArrowLengthByQmodel()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.UseModelDimlineArrowLength(ptr);
            }
        }

        public unsafe void setDimlineArrowLength(float length, [MarshalAs(UnmanagedType.U1)] bool isPixels)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryDimlineArrowLength(ptr, length, isPixels);
            }
        }

        public unsafe void useDimtextColorByQmodel()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.UseModelDimtextColor(ptr);
            }
        }

        public unsafe void setDimtextColor(short r, short g, short b)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryDimtextColor(ptr, r, g, b);
            }
        }

        public unsafe void setCalculationResolution(calculationResolution cr)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryCalculationResolution(ptr, (short)cr);
            }
        }

        /// <summary>
        /// Maps the bool onto flag 2: true sets it with SetGeometryFlag, false clears it with
        /// ClearGeometryFlag.
        /// </summary>
        public unsafe void enableTextVisibilityInRenderedMode([MarshalAs(UnmanagedType.U1)] bool b)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                if (b)
                {
                    Module1.SetGeometryFlag(ptr, 2);
                }
                else
                {
                    Module1.ClearGeometryFlag(ptr, 2);
                }
            }
        }

        public unsafe void enableRenderPerspective([MarshalAs(UnmanagedType.U1)] bool b)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.EnableGeometryRenderPerspective(ptr, b);
            }
        }

        public unsafe void enablePixelFmtOptimization([MarshalAs(UnmanagedType.U1)] bool b)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.EnableGeometryPixelFormatOptimization(ptr, b);
            }
        }

        public unsafe void enableRenderAntiAlias([MarshalAs(UnmanagedType.U1)] bool b)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.EnableGeometryRenderAntiAlias(ptr, b);
            }
        }

        public unsafe void setWireframeBkgColor(short r, short g, short b)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryWireframeBackground(ptr, r, g, b);
            }
        }

        public unsafe void setRenderBkgColor(short r, short g, short b)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryRenderBackground(ptr, r, g, b);
            }
        }

        public unsafe void setViewAngle(float horizontal_deg, float vertical_deg)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryViewAngle(ptr, horizontal_deg, vertical_deg);
            }
        }

        public unsafe void setDefaultViewDirection()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryDefaultViewDirection(ptr);
            }
        }

        public unsafe void rotateViewAngleHorizontal(float fiiDeg)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.RotateGeometryViewHorizontal(ptr, fiiDeg);
            }
        }

        public unsafe void rotateViewAngleVertical(float fiiDeg)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.RotateGeometryViewVertical(ptr, fiiDeg);
            }
        }

        public unsafe void Zoom(float kz)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.ZoomGeometry(ptr, kz);
            }
        }

        /// <summary>
        /// The pixel position and zoom factor are passed together in one native call, without any
        /// range check here.
        /// </summary>
        public unsafe void setZoomPlusPoint(int xPix, int yPix, float kZoom)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                Module1.SetGeometryZoomPoint(ptr, xPix, yPix, kZoom);
            }
        }

        /// <summary>
        /// All three enums are narrowed to short; the native result decides success, and false is
        /// returned without a geometry.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool setDetailMode(detailMode dm, LODLevel LODLevel, targetPlatform platfrom)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            bool result;
            if (ptr != null)
            {
                result = Module1.SetGeometryDetailMode(ptr, (short)dm, (short)LODLevel, (short)platfrom);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns the native short unchanged, or 0 without a geometry.
        /// </summary>
        public unsafe short getSuppportedDetailModes()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            short result;
            if (ptr != null)
            {
                result = Module1.GetGeometrySupportedDetailModes(ptr);
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// True only when a geometry exists and its CQmodel is not empty. The &amp;&amp;
        /// short-circuit keeps GetGeometryModel from being called with a null handle.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool hasQmodel()
        {
            bool result;
            if (this.GeometryHandle != null && !Module1.IsModelEmpty(Module1.GetGeometryModel(this.GeometryHandle)))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reuses the caller's stream after cutting it to zero length, or creates one when qm is
        /// null, so qm is non-null on return even when the result is false. Data comes from the
        /// geometry's model stream buffer. The position is rewound to 0 so the caller can read at
        /// once. An empty buffer, or no geometry, returns false with an empty stream.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool getQModel(ref MemoryStream qm)
        {
            MemoryStream memoryStream = qm;
            if (memoryStream != null)
            {
                memoryStream.SetLength(0L);
            }
            else
            {
                qm = new MemoryStream();
            }
            bool result;
            if (this.GeometryHandle != null)
            {
                if (qm != null)
                {
                    CQbStreamBuffer* ptr = Module1.GetGeometryModelStream(this.GeometryHandle);
                    // The length is tested first, so no write is attempted for an empty buffer,
                    // and the length is read again for the write itself.
                    if (Module1.GetStreamBufferLength(ptr) > 0 && Module1.WriteBufferToStream(ref qm, Module1.GetStreamBufferData(ptr), Module1.GetStreamBufferLength(ptr), true))
                    {
                        qm.Seek(0L, SeekOrigin.Begin);
                        result = true;
                        return result;
                    }
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Builds a managed string from the native character pointer. Without a geometry, prs is
        /// set to the empty string rather than left unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool getQmodelParameterSetValues(ref string prs)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            bool result;
            if (ptr != null)
            {
                prs = new string(Module1.GetGeometryParameterSetValues(ptr));
                result = true;
            }
            else
            {
                prs = "";
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sends colour, shininess and transparency for each material to the geometry's model. It
        /// keeps going after a failure, so false means at least one of the three calls per material
        /// failed while all the others still ran. An empty array returns true. When a geometry
        /// exists, a null array or null element throws NullReferenceException.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool setQmodelMaterialColors(CQmdMaterialColor[] materials)
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            bool result;
            if (ptr != null)
            {
                CQmodel* ptr2 = Module1.GetGeometryModel(ptr);
                bool flag = true;
                int num = 0;
                // The guard before the do-while keeps an empty array from running one iteration
                // with index 0.
                if (0 < materials.Length)
                {
                    do
                    {
                        bool flag2;
                        // Each short is narrowed to byte here. flag only ever goes from true to
                        // false, so one failure stays in the result for the rest of the loop.
                        if (Module1.SetModelMaterialColor(ptr2, materials[num].Id, (byte)materials[num].Red, (byte)materials[num].green, (byte)materials[num].Blue))
                        {
                            flag2 = flag;
                        }
                        else
                        {
                            flag2 = false;
                        }
                        flag = flag2;
                        bool flag3;
                        if (Module1.SetModelMaterialShininess(ptr2, materials[num].Id, (byte)materials[num].shininess))
                        {
                            flag3 = flag;
                        }
                        else
                        {
                            flag3 = false;
                        }
                        flag = flag3;
                        bool flag4;
                        if (Module1.SetModelMaterialTransparency(ptr2, materials[num].Id, (byte)materials[num].transparency))
                        {
                            flag4 = flag;
                        }
                        else
                        {
                            flag4 = false;
                        }
                        flag = flag4;
                        num++;
                    }
                    while (num < materials.Length);
                }
                result = flag;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Single-material version of the loop above. All three native calls run even if an earlier
        /// one fails, and the result is true only when every one succeeds; a null mat throws when a
        /// geometry exists.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool setQmodelMaterialColor(CQmdMaterialColor mat)
        {
            bool result;
            if (this.GeometryHandle != null)
            {
                bool flag = true;
                bool flag2;
                if (Module1.SetModelMaterialColor(Module1.GetGeometryModel(this.GeometryHandle), mat.Id, (byte)mat.Red, (byte)mat.green, (byte)mat.Blue))
                {
                    flag2 = flag;
                }
                else
                {
                    flag2 = false;
                }
                flag = flag2;
                bool flag3;
                if (Module1.SetModelMaterialShininess(Module1.GetGeometryModel(this.GeometryHandle), mat.Id, mat.shininess))
                {
                    flag3 = flag;
                }
                else
                {
                    flag3 = false;
                }
                flag = flag3;
                bool flag4;
                if (Module1.SetModelMaterialTransparency(Module1.GetGeometryModel(this.GeometryHandle), mat.Id, mat.transparency))
                {
                    flag4 = flag;
                }
                else
                {
                    flag4 = false;
                }
                result = flag4;
            }
            else
            {
                result = false;
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool updateQmodelCalculations()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            bool result;
            if (ptr != null)
            {
                result = Module1.UpdateGeometryModelCalculations(ptr);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// qm is taken by ref but never reassigned here. Returns false if either geometry handle is
        /// missing; otherwise it passes minCpId and maxCpId through and returns the native result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool appendAndScalePicFrom(ref Qdraw.C3dGeometry qm, short minCpId, short maxCpId)
        {
            bool result;
            if (this.GeometryHandle != null)
            {
                Qdraw.C3dGeometry c3dGeometry = qm;
                if (c3dGeometry != null)
                {
                    CQ3dGeometry* ptr = c3dGeometry.GeometryHandle;
                    if (ptr != null)
                    {
                        result = Module1.AppendAndScaleGeometryPicture(this.GeometryHandle, ptr, minCpId, maxCpId);
                        return result;
                    }
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Needs this geometry, qm's geometry and gm's native model. gm is read through
        /// nativeModel, so gm keeps ownership of its model.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool appendMaterialsAndPicture(Qdraw.C3dGeometry qm, Qdraw.C3dGmodel gm)
        {
            bool result;
            if (this.GeometryHandle != null && qm != null && qm.GeometryHandle != null && gm != null)
            {
                CGmModel* ptr = gm.nativeModel();
                if (ptr != null)
                {
                    result = Module1.AppendGeometryMaterialsAndPicture(this.GeometryHandle, qm.GeometryHandle, ptr);
                    return result;
                }
            }
            result = false;
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool calculatePictureModel()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            bool result;
            if (ptr != null)
            {
                result = Module1.CalculateGeometryPictureModel(ptr);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Creates a C3dGmodel when gm is null, then passes the geometry's picture model to
        /// gm.setNativeModel. If gm has no native model, that call does nothing, yet the result is
        /// still true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool getPictureModel(ref Qdraw.C3dGmodel gm)
        {
            if (gm == null)
            {
                gm = new Qdraw.C3dGmodel();
            }
            bool result;
            if (this.GeometryHandle != null && gm != null)
            {
                gm.setNativeModel(Module1.GetGeometryPictureModel(this.GeometryHandle));
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns a new C3dGmodel filled through setNativeModel, or null without a geometry; the
        /// returned object owns its own native model, which its Dispose releases.
        /// </summary>
        public unsafe Qdraw.C3dGmodel pictureModel()
        {
            Qdraw.C3dGmodel c3dGmodel = new Qdraw.C3dGmodel();
            Qdraw.C3dGmodel result;
            if (this.GeometryHandle != null && c3dGmodel != null)
            {
                c3dGmodel.setNativeModel(Module1.GetGeometryPictureModel(this.GeometryHandle));
                result = c3dGmodel;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Opposite direction to getPictureModel: gm's native model is the second argument of
        /// CopyGmModel and the geometry's picture model the first, matching the order
        /// setNativeModel uses.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public unsafe bool setPictureModel(Qdraw.C3dGmodel gm)
        {
            bool result;
            if (this.GeometryHandle != null && gm != null)
            {
                CGmModel* ptr = gm.nativeModel();
                if (ptr != null)
                {
                    Module1.CopyGmModel(Module1.GetGeometryPictureModel(this.GeometryHandle), ptr);
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Raw pointer for subclasses and the assembly; this object still owns and frees it.
        /// </summary>
        protected internal unsafe CQ3dGeometry* nativeGeom()
        {
            return this.GeometryHandle;
        }

        private void DisposeManaged()
        {
            this.ReleaseNative();
        }

        /// <summary>
        /// Same release sequence as C3dGmodel.ReleaseNative; nulling the field makes further calls
        /// do nothing.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            CQ3dGeometry* ptr = this.GeometryHandle;
            if (ptr != null)
            {
                CQ3dGeometry* ptr2 = ptr;
                Module1.DestructGeometry(ptr2);
                Module1.delete(ptr2);
                this.GeometryHandle = null;
            }
        }
    }

    public partial class C3dControl
    {
        /// <summary>
        /// Handle returned by qd_init_qd_ctrl; null if initialization failed, in which case every
        /// method that reads it does nothing.
        /// </summary>
        private unsafe qd_handle_type* m_hqd;
        /// <summary>
        /// Binds to the given window and applies a fixed start-up configuration only when
        /// initialization returns a handle. Background, function switches and picture mode set here
        /// can later be changed by the public methods below.
        /// </summary>
        public unsafe C3dControl(IntPtr hwndQd)
        {
            this.m_hqd = null;
            qd_handle_type* ptr = Module1.qd_init_qd_ctrl((HWND__*)hwndQd.ToPointer(), 0L);
            this.m_hqd = ptr;
            if (ptr != null)
            {
                Module1.qd_grid_set_mode(this.m_hqd, 0);
                Module1.qd_set_text3Dmode(this.m_hqd, 1);
                Module1.qd_cursor_set(this.m_hqd, Module1.LoadCursorW(null, 32512L), 0);
                Module1.qd_enable_fnc(this.m_hqd, 131139);
                // Start-up rendered background; setRenderedBkgColor later changes it through the
                // same call.
                Module1.qd_facepicbkg_set(this.m_hqd, 50, 180, 230);
                Module1.qd_dragallowedmode_set(this.m_hqd, 2);
                Module1.qd_facepicmousemode_set(this.m_hqd, 15);
                // Starts in rendered mode: setRenderedMode passes 1 and setEdgepicMode passes 0 to
                // this same call.
                Module1.qd_picmode_set(this.m_hqd, 1);
            }
        }

        /// <summary>
        /// Takes ints but narrows each channel to short for the native call.
        /// </summary>
        public unsafe void setRenderedBkgColor(int r, int g, int b)
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_facepicbkg_set(ptr, (short)r, (short)g, (short)b);
            }
        }

        /// <summary>
        /// Each enable and disable pair passes the same constant to qd_enable_fnc and
        /// qd_disable_fnc, so they switch the same function on and off.
        /// </summary>
        public unsafe void enableLeftBtnRotate()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_enable_fnc(ptr, 131072);
            }
        }

        public unsafe void disableLeftBtnRotate()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_disable_fnc(ptr, 131072);
            }
        }

        public unsafe void enableTextInRenderedMode()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_enable_fnc(ptr, 65536);
            }
        }

        public unsafe void disableTextInRenderedMode()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_disable_fnc(ptr, 65536);
            }
        }

        public unsafe void enablePerspectiveInRenderedMode()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_enable_fnc(ptr, 64);
            }
        }

        public unsafe void disablePerspectiveInRenderedMode()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_disable_fnc(ptr, 64);
            }
        }

        public unsafe void setEdgepicMode()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_picmode_set(ptr, 0);
            }
        }

        public unsafe void setRenderedMode()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_picmode_set(ptr, 1);
            }
        }

        /// <summary>
        /// Deletes all objects and then calls qd_invapic, the call redraw makes; resetPic does only
        /// the deletion.
        /// </summary>
        public unsafe void reset()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_obj_delete_all(ptr);
            }
            qd_handle_type* ptr2 = this.m_hqd;
            if (ptr2 != null)
            {
                Module1.qd_invapic(ptr2);
            }
        }

        public unsafe void redraw()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_invapic(ptr);
            }
        }

        /// <summary>
        /// First zooms to extents, then calls qd_zoom_minus only when zoomRatio differs from 1 by
        /// more than 0.02. So 1.01 leaves the extents view as it is, while 1.5 is passed on as 1.5.
        /// </summary>
        public unsafe void Zoom(float zoomRatio)
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_zoom_extents(ptr);
                double num = (double)zoomRatio;
                if (Math.Abs(num - 1.0) > (double)0.02f)
                {
                    Module1.qd_zoom_minus(this.m_hqd, num);
                }
            }
        }

        /// <summary>
        /// Delegates to the three-argument overload with true as the last argument.
        /// </summary>
        public void viewModel(Qdraw.C3dGeometry gm, [MarshalAs(UnmanagedType.U1)] bool resetZoom)
        {
            this.viewModel(gm, resetZoom, true);
        }

        /// <summary>
        /// Passes window messages straight to qd_wndproc_func, converting the handle and parameters
        /// to raw pointers. It does not read m_hqd, so it runs even if initialization failed, and
        /// the result is cast to int.
        /// </summary>
        public unsafe int wndProc(IntPtr hwnd, int msg, IntPtr wpar, IntPtr lpar)
        {
            return (int)Module1.qd_wndproc_func((HWND__*)hwnd.ToPointer(), (uint)msg, wpar.ToPointer(), lpar.ToPointer());
        }

        /// <summary>
        /// rgb packs red in the low byte, green in the next and blue in the third, as the shifts
        /// show: 0x00FF8000 gives red 0x00, green 0x80 and blue 0xFF. width_pix is negated before
        /// the call.
        /// </summary>
        protected unsafe void initPen(short nmb, int style, int width_pix, uint rgb)
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_create_pen(ptr, nmb, style, -width_pix, (byte)rgb, (byte)((ushort)rgb >> 8), (byte)(rgb >> 16));
            }
        }

        protected unsafe void resetPic()
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_obj_delete_all(ptr);
            }
        }

        /// <summary>
        /// Coordinates are passed unchanged; nothing happens without a handle.
        /// </summary>
        protected unsafe void setViewPoint(double vpx, double vpy, double vpz)
        {
            qd_handle_type* ptr = this.m_hqd;
            if (ptr != null)
            {
                Module1.qd_vpoint_set(ptr, vpx, vpy, vpz);
            }
        }
    }
}

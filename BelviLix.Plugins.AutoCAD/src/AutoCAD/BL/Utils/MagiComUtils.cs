/*
 * Wraps one MagiCOM instance and turns typed calls into the string and XML requests it takes. Part
 * attributes are read and written by path strings, with values converted through invariant-culture
 * TypeConverters or plain strings. Each create, move, erase, select and product-data call builds
 * an XML request with an XmlWriter or an XDocument, hands the text to the MagiCOM call and returns
 * the handle or code it reports. Binary payloads go through numbered binary variables in a fixed
 * order: set the data, reference the slot index in an attribute or request, then free the slot.
 * Callers get the shared instance from GetMagiComUtilsInstance, which builds a new one when the
 * MagiCOM is not created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.IO;
using static BelviLix.Plugins.Utils;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Xml.Linq;
using System.Globalization;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    /// <summary>
    /// Singleton of MagiCOM
    /// </summary>
    public class MagiComUtils
    {

        #region Singleton pattenr

        /// <summary>
        /// Holds the MagiCOM object that every call in this class goes through. It is set only by
        /// the private constructor, and GetMagiComUtilsInstance checks it before reusing the shared
        /// instance.
        /// </summary>
        private MagiCOM mc = null;
        /// <summary>
        /// Holds the shared instance. GetMagiComUtilsInstance replaces it whenever it is null or
        /// its MagiCOM reports no created COM instance, so callers should fetch the instance again
        /// rather than keep an old reference.
        /// </summary>
        private static MagiComUtils mMagiComUtils = null;

        #endregion

        /// <summary>
        /// Returns default(T) when the read fails, for example 0 for int or null for string.
        /// Callers such as IsPartOfType compare that default directly, so a failed read looks the
        /// same as a stored default value.
        /// </summary>
        public T GetPartAttribute<T>(string _handle, string _name)
        {
            return GetPartAttribute<T>(_handle, _name, default(T));
        }

        public T GetPartAttribute<T>(string _handle, string _name, T _default_value)
        {
            string result;
            // MagiCOM reports success with error code 0. Any other code skips the conversion and
            // the caller's default is returned.
            int error_code = mc.GetPartAtt(_handle, _name, out result);
            if (error_code == 0)
            {
                // The text is parsed with the invariant culture, so "1.5" reads as 1.5 whatever
                // the user's locale is. Text the converter can't parse throws from
                // ConvertFromInvariantString instead of falling back to the default.
                TypeConverter c = TypeDescriptor.GetConverter(typeof(T));
                if(c != null)
                {
                    return (T)c.ConvertFromInvariantString(result);   
                }
            }
            return _default_value;
        }

        /// <summary>
        /// Set part attribute value
        /// </summary>
        public int SetPartAttribute<T>(string _handle, string _name, T _value)
        {
            // Returns the MagiCOM result code, and 0 means success. Point3D and Vector3D values
            // both go through SetPartAttPoint as three separate coordinates. The (object) cast is
            // needed because a generic T can't be cast straight to a struct type.
            int rv = -1;
            if (_value is Point3D)
            {
                Point3D point_value = (Point3D)(object)_value;
                rv = mc.SetPartAttPoint(_handle, _name, point_value.X, point_value.Y, point_value.Z);
            }
            else if (_value is Vector3D)
            {
                Vector3D v_value = (Vector3D)(object)_value;
                rv = mc.SetPartAttPoint(_handle, _name, v_value.X, v_value.Y, v_value.Z);
            }
            else
            {
                // Every other type is converted with the invariant culture, so a double such as
                // 1.5 is always sent as "1.5".
                rv = mc.SetPartAtt(_handle, _name, Convert.ToString(_value, CultureInfo.InvariantCulture));
            }
            return rv;
        }

        /// <summary>
        /// Set binary variabe from stream data
        /// </summary>
        public int BinVariableSetData(int ivar, Stream dataStream)
        {
            // The target size is set from the stream's Length before any bytes are read, so the
            // stream must report a length that fits in an int. Non-seekable streams are read from
            // their current position.
            int rv = -1;
            mc.SetBinVariableSize(ivar, (int)dataStream.Length);
            // BinVariableFree must be called when done
            using (dataStream)  //Close the stream automaticly when we are done 
            {
                if (dataStream.CanSeek)
                    dataStream.Position = 0;    //Rewind
                byte[] byte_array = new byte[dataStream.Length];

                int todo = (int)dataStream.Length;
                int rec = 0;
                int done = 0;
                do
                {
                    done = dataStream.Read(byte_array, rec, todo);
                    if (done == 0)
                    {
                        rec = todo;
                        todo = 0;
                        break;
                    }
                    rec += done;
                    todo -= done;
                } while (todo > 0);

                // The whole buffer is sent as one hex string starting at offset 0. The returned
                // code is the result of this call only, and the size call above is not checked.
                rv = mc.SetBinVariableData(ivar, 0, TypeConversion.ByteArrayToHexString(byte_array));
            }
            return rv;
        }

        /// <summary>
        /// Set binary variabe from file data
        /// </summary>
        public int BinVariableSetData(int ivar, string filename)
        {
            // Opens the file for reading and hands the stream to the stream overload, which
            // disposes it. The returned code comes from that overload.
            FileStream stream = File.OpenRead(filename);
            int rv = BinVariableSetData(ivar, stream);
            stream.Close();
            return rv;
        }

        /// <summary>
        /// Destroys Binary Variable
        /// </summary>
        public int BinVariableFree(int ivar)
        {
            // Releases a slot filled by BinVariableSetData. In this class every slot is freed only
            // after the attribute or request that refers to it has been sent.
            return mc.FreeBinVariable(ivar);
        }

        /// <summary>
        /// Reads one connection's geometry and duct size from connection index connInd through
        /// separate attribute paths. Each read that fails leaves its field at the value the new
        /// PartConnectionData starts with. Any exception, such as a parse failure, ends the reads
        /// there and returns the partly filled object.
        /// </summary>
        public PartConnectionData GetPartConnectionData(string handle, int connInd)
        {
            PartConnectionData result = new PartConnectionData();

            try
            {
                string str;

                string attPos = string.Format("/part/connection[{0}]/position/wcs", connInd);
                if (mc.GetPartAtt(handle, attPos, out str) == 0)
                {
                    TypeConverter c = TypeDescriptor.GetConverter(typeof(Point3D));
                    if (c != null) result.Position = (Point3D)c.ConvertFromInvariantString(str);
                }

                string attDir = string.Format("/part/connection[{0}]/direction/wcs", connInd);
                if (mc.GetPartAtt(handle, attDir, out str) == 0)
                {
                    TypeConverter c = TypeDescriptor.GetConverter(typeof(Vector3D));
                    if (c != null) result.Direction = (Vector3D)c.ConvertFromInvariantString(str);
                }

                string attNorm = string.Format("/part/connection[{0}]/normal/wcs", connInd);
                if (mc.GetPartAtt(handle, attNorm, out str) == 0)
                {
                    TypeConverter c = TypeDescriptor.GetConverter(typeof(Vector3D));
                    if (c != null) result.Normal = (Vector3D)c.ConvertFromInvariantString(str);
                }

                string attShapeId = string.Format("/part/connection[{0}]/ductsize/shape/id", connInd);
                if (mc.GetPartAtt(handle, attShapeId, out str) == 0)
                {
                    TypeConverter c = TypeDescriptor.GetConverter(typeof(int));
                    if (c != null) result.ShapeId = (int)c.ConvertFromInvariantString(str);
                }

                // A shape id of 0 reads the diameter, and any other id reads height and width. If
                // the shape id couldn't be read, ShapeId keeps its starting value and that value
                // decides the branch.
                if (result.ShapeId == 0) // round
                {
                    string attW = string.Format("/part/connection[{0}]/ductsize/diameter", connInd);
                    if (mc.GetPartAtt(handle, attW, out str) == 0)
                    {
                        TypeConverter c = TypeDescriptor.GetConverter(typeof(int));
                        if (c != null) result.Diameter = (int)c.ConvertFromInvariantString(str);
                    }
                }
                else
                {
                    string attH = string.Format("/part/connection[{0}]/ductsize/height", connInd);
                    if (mc.GetPartAtt(handle, attH, out str) == 0)
                    {
                        TypeConverter c = TypeDescriptor.GetConverter(typeof(int));
                        if (c != null) result.Height = (int)c.ConvertFromInvariantString(str);
                    }

                    string attW = string.Format("/part/connection[{0}]/ductsize/width", connInd);
                    if (mc.GetPartAtt(handle, attW, out str) == 0)
                    {
                        TypeConverter c = TypeDescriptor.GetConverter(typeof(int));
                        if (c != null) result.Width = (int)c.ConvertFromInvariantString(str);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Singleton:: Constructor
        /// </summary>
        private MagiComUtils()
        {
            // The MagiCOM is created here and never swapped out. A new connection needs a new
            // MagiComUtils, which GetMagiComUtilsInstance provides.
            mc = new MagiCOM();
        }

        /// <summary>
        /// Creates a new instance when there is none, when its MagiCOM field is null or when
        /// McComInstanceCreated is false. Otherwise it returns the stored one, so a broken instance
        /// is replaced on the next call.
        /// </summary>
        public static MagiComUtils GetMagiComUtilsInstance()
        {
            //Can be that MagiComUtilsInstance is created before connection to AutoCAD.
            // -> Then the MagiCOM is created also before connection -> that causes error in MagiCOM.
            //So during runtime we have to ensure the MagiCOM is up and running.
            if (mMagiComUtils == null || mMagiComUtils.mc == null || !mMagiComUtils.mc.McComInstanceCreated)
            {
                mMagiComUtils = new MagiComUtils();
            }
            return mMagiComUtils;
        }

        /// <summary>
        /// Returns the version number straight from MagiCOM. SelectPart and IsBelviLixLoaded
        /// compare this number against fixed thresholds.
        /// </summary>
        public int GetVersion()
        {
            return mc.GetVersion();
        }

        /// <summary>
        /// Passes through to the MagiCOM flag, so every holder of the shared instance sees the same
        /// setting.
        /// </summary>
        public bool TrackCalls
        {
            get { return mc.TrackCalls; }
            set { mc.TrackCalls = value; }
        }

        /// <summary>
        /// IsBelviLixLoaded turns this flag off for a single probing read and then restores the
        /// caller's value.
        /// </summary>
        public bool LogErrors
        {
            get { return mc.LogErrors; }
            set { mc.LogErrors = value; }
        }

        /// <summary>
        /// Passes straight through to the MagiCOM flag with no state kept here.
        /// </summary>
        public bool LogEverything
        {
            get { return mc.LogEverything; }
            set { mc.LogEverything = value; }
        }


        /// <summary>
        /// Text of the most recent MagiCOM call. The product-data methods append it to their error
        /// messages.
        /// </summary>
        public string GetLastCallString()
        {
            return mc.GetLastCallString();
        }

        /// <summary>
        /// Passes straight through to MagiCOM.
        /// </summary>
        public string GetLastError()
        {
            return mc.GetLastError();
        }

        /// <summary>
        /// Formats a Point3D or Vector3D as three invariant-culture numbers separated by spaces, so
        /// Point3D(1.5, 2, -3) becomes "1.5 2 -3". Any other IFormattable type returns an empty
        /// string. The shunt builders use it for their Position, Normal and Direction values.
        /// </summary>
        public string POrVTostring<T>(T pointOrVector) where T : IFormattable
        {
            StringBuilder sb = new StringBuilder();
            if (pointOrVector is Point3D)
            {
                Point3D p = (Point3D)(object)pointOrVector;
                sb.AppendFormat("{0} {1} {2}",
                    p.X.ToString(CultureInfo.InvariantCulture),
                    p.Y.ToString(CultureInfo.InvariantCulture),
                    p.Z.ToString(CultureInfo.InvariantCulture));
            }
            else if (pointOrVector is Vector3D)
            {
                Vector3D p = (Vector3D)(object)pointOrVector;
                sb.AppendFormat("{0} {1} {2}",
                    p.X.ToString(CultureInfo.InvariantCulture),
                    p.Y.ToString(CultureInfo.InvariantCulture),
                    p.Z.ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates connections of a connection stub in XML format.
        /// </summary>
        private int WriteConnectionStubConnections(ref XmlWriter xmlw, ref IEnumerable<IBelviLixConnectionStub> Connections)
        {
            // The writer and sequence are passed by ref, but neither is reassigned. A null
            // sequence writes nothing and returns 0. An empty sequence writes an empty Connections
            // element and also returns 0, which the caller treats the same way as null.
            if (Connections == null) return 0;
            int count = 0;
            //---
            xmlw.WriteStartElement("Connections");
            //---
            foreach (IBelviLixConnectionStub Connection in Connections)
            {
                // Each connection becomes Position, Direction and Normal, each holding a WCS
                // child, then Shape/ID. Size elements follow as siblings of Shape inside the
                // Connection element.
                xmlw.WriteStartElement("Connection");
                //---
                xmlw.WriteStartElement("Position");
                xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Point3D>(Connection.Position));
                xmlw.WriteEndElement();
                //---
                xmlw.WriteStartElement("Direction");
                xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Connection.Direction));
                xmlw.WriteEndElement();
                //---
                xmlw.WriteStartElement("Normal");
                xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Connection.Normal));
                xmlw.WriteEndElement();
                //---
                xmlw.WriteStartElement("Shape");
                xmlw.WriteElementString("ID", Connection.ShapeID.ToString());
                xmlw.WriteEndElement();
                //---
                if (Connection.ShapeID == 0) // circular
                {
                    xmlw.WriteElementString("Diameter", TypeConversion.NPVtoString<double>(Connection.Diameter));
                }
                else if (Connection.ShapeID == 1) // rectangular
                {
                    xmlw.WriteElementString("Width", TypeConversion.NPVtoString<double>(Connection.Width));
                    xmlw.WriteElementString("Height", TypeConversion.NPVtoString<double>(Connection.Height));
                }
                else
                {
                    new System.ApplicationException("CreateConnectionStub: Unknown shape id = " + Connection.ShapeID.ToString());
                }
                xmlw.WriteEndElement();
                // Counts the Connection elements written, so the return value equals the number of
                // items in the sequence.
                count++;
            }
            //---
            xmlw.WriteEndElement();
            return count;
        }

        /// <summary>
        /// String values for the FunctionName argument of CreateConnectionStub, compared there with
        /// ==. "HeatingDevice" is also accepted there, but as a literal that isn't listed here.
        /// </summary>
        public class ConnectionStub_FunctionalType
        {
            public static readonly string Fan = "Fan";
            public static readonly string DuctworkRoot = "DuctworkRoot";
            public static readonly string Pump = "Pump";
            public static readonly string PipeworkRoot = "PipeworkRoot";
            public static readonly string Plug = "Plug";
            public static readonly string TerminalDevice = "TerminalDevice";
            public static readonly string WaterDevice = "WaterDevice";
            public static readonly string Radiator = "Radiator";
            public static readonly string HotColdWaterJoint = "HotColdWaterJoint";
            public static readonly string HotCircWaterJoint = "HotCircWaterJoint";
            public static readonly string NBranch = "NBranch";
            public static readonly string Component = "Component";
            public static readonly string GasDevice = "GasDevice";
        }

        /// <summary>
        /// Convenience overload with defaults that forwards to the full version, moving Connections
        /// to the last position. The defaults are SystemTypeID -1, an empty CustomPartType, zero
        /// for every number and null for both sound lists, so each of those optional elements is
        /// left out.
        /// </summary>
        public string CreateConnectionStub(
            string FunctionName, // ConnectionStub_FunctionalType.xxxx
            string ParentHandle,
            System.Collections.Generic.IEnumerable<IBelviLixConnectionStub> Connections,
            int SystemID,
            int SystemTypeID = -1, // Not needed if SystemID is real and not custom system
            string CustomPartType = "", // Custom part won't be created 
            double Qv_set_ls = 0, // < 0.000001 skipped for DuctworkRoot; < 0.00001 skipped for others
            double Dp_set_Pa = 0, // < 0.000001 skipped
            double DpCurve_Qv_ls = 0, // ignored if 0, else DpCurve_dp must also be > zero
            double DpCurve_dp_Pa = 0, // ignored if 0, else DpCurve_Qv must also be > zero
            double P_Heating_W = 0,
            System.Collections.Generic.IEnumerable<double> SoundGeneration_dB = null,
            System.Collections.Generic.IEnumerable<double> SoundAttenuation_dB = null // NBranch
            )
        {
            return CreateConnectionStub(FunctionName, ParentHandle,
                SystemID, SystemTypeID, CustomPartType,
                Qv_set_ls, Dp_set_Pa, DpCurve_Qv_ls, DpCurve_dp_Pa, P_Heating_W, SoundGeneration_dB, SoundAttenuation_dB,
                Connections);
        }

        /// <summary>
        /// Builds one CreateConnectionStub XML request whose optional sections are chosen by
        /// FunctionName, sends it to MagiCOM and returns the handle it reports. Each numeric
        /// section is written only for certain function names and only above a small threshold, so
        /// the zero defaults leave that section out.
        /// </summary>
        public string CreateConnectionStub(
            string FunctionName, // ConnectionStub_FunctionalType.xxxx
            string ParentHandle,
            int SystemID,
            int SystemTypeID, // Not needed if SystemID is real and not custom system
            string CustomPartType, // Custom part won't be created 
            double Qv_set_ls, // < 0.000001 skipped for DuctworkRoot; < 0.00001 skipped for others
            double Dp_set_Pa, // < 0.000001 skipped
            double DpCurve_Qv_ls, // ignored if 0, else DpCurve_dp must also be > zero
            double DpCurve_dp_Pa, // ignored if 0, else DpCurve_Qv must also be > zero
            double P_Heating_W,
            System.Collections.Generic.IEnumerable<double> SoundGeneration_dB,
            System.Collections.Generic.IEnumerable<double> SoundAttenuation_dB, // NBranch
            System.Collections.Generic.IEnumerable<IBelviLixConnectionStub> Connections        
            )
        {
            //---
            StringBuilder partsb = new StringBuilder();
            // Default writer settings are used. The text built in partsb is what is sent to
            // MagiCOM after Flush and Close.
            System.Xml.XmlWriter xmlw = System.Xml.XmlWriter.Create(partsb);
            //---
            xmlw.WriteStartElement("CreateConnectionStub");
            //---
            xmlw.WriteStartElement("Function");
            xmlw.WriteElementString("Name", FunctionName);
            xmlw.WriteEndElement();

            // ParentPart is written only when AcadHandlesList.IsRealAcadHandle accepts the handle.
            // Otherwise the stub is created without a parent.
            if (AcadHandlesList.IsRealAcadHandle(ParentHandle))
            {
                xmlw.WriteElementString("ParentPart", ParentHandle);
            }

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", SystemID.ToString());

            // The Type element sits inside System and is written only for a SystemTypeID of 0 or
            // more, so the default -1 leaves it out.
            if (SystemTypeID >= 0) // if SystemID is custom
            {
                xmlw.WriteStartElement("Type");
                xmlw.WriteElementString("ID", SystemTypeID.ToString());
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();

            // Null and empty strings both leave out CustomPartType.
            if (!string.IsNullOrEmpty(CustomPartType))
            {
                xmlw.WriteElementString("CustomPartType", CustomPartType);
            }

            #region Set Qv_Set
            // Qv_Set is written only for TerminalDevice, Radiator, HeatingDevice and WaterDevice.
            // Other function names ignore Qv_set_ls.
            if ((FunctionName == ConnectionStub_FunctionalType.TerminalDevice) ||
                (FunctionName == ConnectionStub_FunctionalType.Radiator) ||
                (FunctionName == "HeatingDevice") ||
                (FunctionName == ConnectionStub_FunctionalType.WaterDevice) )
            {
                // These three kinds pass Qv_set_ls through TypeConversion.Clamp with bounds
                // 0.00001 and 99999 before the threshold test below. WaterDevice values go to the
                // test as given.
                if ((FunctionName == ConnectionStub_FunctionalType.TerminalDevice) ||
                    (FunctionName == ConnectionStub_FunctionalType.Radiator) ||
                    (FunctionName == "HeatingDevice"))
                {
                    //Clamp values to unified range
                    Qv_set_ls = TypeConversion.Clamp(Qv_set_ls, 0.00001, 99999);
                }
                // The threshold is inclusive here, so a value of exactly 0.00001 is written and
                // 0.000009 is not.
                if (Qv_set_ls >= 0.00001)
                {
                    xmlw.WriteStartElement("Qv_Set");
                    xmlw.WriteElementString("ls", TypeConversion.NPVtoString<double>(Qv_set_ls));
                    xmlw.WriteEndElement();
                }
            }
            #endregion

            #region Set dp_Set
            // dp_Set takes a wider set of function names than Qv_Set, including the roots, Fan,
            // Pump, the water joints, NBranch and Component.
            if ((FunctionName == ConnectionStub_FunctionalType.DuctworkRoot) ||
                 (FunctionName == ConnectionStub_FunctionalType.Fan) ||
                 (FunctionName == ConnectionStub_FunctionalType.PipeworkRoot) ||
                 (FunctionName == ConnectionStub_FunctionalType.Pump) ||
                 (FunctionName == ConnectionStub_FunctionalType.TerminalDevice) ||
                 (FunctionName == ConnectionStub_FunctionalType.Radiator) ||
                 (FunctionName == ConnectionStub_FunctionalType.HotColdWaterJoint) ||
                 (FunctionName == ConnectionStub_FunctionalType.HotCircWaterJoint) ||
                 (FunctionName == "HeatingDevice") ||
                 (FunctionName == ConnectionStub_FunctionalType.WaterDevice) ||
                 (FunctionName == ConnectionStub_FunctionalType.NBranch) ||
                 (FunctionName == ConnectionStub_FunctionalType.Component))
            {
                // These three kinds pass Dp_set_Pa through TypeConversion.Clamp with bounds
                // 0.000001 and 99999 before the test.
                if ((FunctionName == ConnectionStub_FunctionalType.TerminalDevice) ||
                    (FunctionName == ConnectionStub_FunctionalType.Radiator) ||
                    (FunctionName == "HeatingDevice"))
                {
                    //Clamp values to unified range
                    Dp_set_Pa = TypeConversion.Clamp(Dp_set_Pa, 0.000001, 99999);
                }
                // The test is strict here, unlike the inclusive Qv test, so a value of exactly
                // 0.000001 is not written.
                if (Dp_set_Pa > 0.000001)
                {
                    xmlw.WriteStartElement("dp_Set");
                    xmlw.WriteElementString("Pa", TypeConversion.NPVtoString<double>(Dp_set_Pa));
                    xmlw.WriteEndElement();
                }
            }
            #endregion

            #region Set DpCurve
            // The DpCurve point is allowed for the roots, Fan, Pump, the water joints, NBranch,
            // Component and TerminalDevice, but not for Radiator, HeatingDevice or WaterDevice.
            if ((FunctionName == ConnectionStub_FunctionalType.DuctworkRoot) ||
                (FunctionName == ConnectionStub_FunctionalType.Fan) ||
                (FunctionName == ConnectionStub_FunctionalType.PipeworkRoot) ||
                (FunctionName == ConnectionStub_FunctionalType.Pump) ||
                (FunctionName == ConnectionStub_FunctionalType.HotColdWaterJoint) ||
                (FunctionName == ConnectionStub_FunctionalType.HotCircWaterJoint) ||
                (FunctionName == ConnectionStub_FunctionalType.NBranch) ||
                (FunctionName == ConnectionStub_FunctionalType.Component) ||
                (FunctionName == ConnectionStub_FunctionalType.TerminalDevice)   //For terminal devices
                )
            {
                // Both values of the curve point must pass their thresholds. If either one is
                // missing, for example Qv 50 with dp 0, no DpCurve element is written. Both values
                // are clamped before they are formatted.
                if ((DpCurve_Qv_ls > 0.00001) && (DpCurve_dp_Pa > 0.000001))
                {
                    xmlw.WriteStartElement("DpCurve");
                    xmlw.WriteStartElement("Qv");
                    xmlw.WriteElementString("ls", TypeConversion.NPVtoString<double>(TypeConversion.Clamp(DpCurve_Qv_ls, 0.00001, 99999)));
                    xmlw.WriteEndElement();
                    xmlw.WriteStartElement("dp");
                    xmlw.WriteElementString("Pa", TypeConversion.NPVtoString<double>(TypeConversion.Clamp(DpCurve_dp_Pa, 0.000001, 99999)));
                    xmlw.WriteEndElement();
                    xmlw.WriteEndElement();
                }
            }

            #endregion

            #region Set P_Heating
            // P_Heating is used only for Radiator and only when it is above 0.00001. It is clamped
            // with an upper bound of 999999, ten times the other upper bounds.
            if ((FunctionName == ConnectionStub_FunctionalType.Radiator) &&
                (P_Heating_W > 0.00001))
            {
                xmlw.WriteStartElement("P_Heating");
                xmlw.WriteElementString("W", TypeConversion.NPVtoString<double>(TypeConversion.Clamp(P_Heating_W, 0.00001, 999999)));
                xmlw.WriteEndElement();
            }
            #endregion

            #region Set Sound Generation
            // Sound generation is written for DuctworkRoot, Fan, NBranch and Component when a list
            // is given. The element is left out when TypeConversion.GetSpaceDelimeteredString
            // returns an empty or null string.
            if ((SoundGeneration_dB != null) &&
                ((FunctionName == ConnectionStub_FunctionalType.DuctworkRoot) ||
                (FunctionName == ConnectionStub_FunctionalType.Fan) ||
                (FunctionName == ConnectionStub_FunctionalType.NBranch) ||
                (FunctionName == ConnectionStub_FunctionalType.Component))
                )
            {
                string soundgendata = TypeConversion.GetSpaceDelimeteredString<double>(SoundGeneration_dB);
                if (string.IsNullOrEmpty(soundgendata) == false)
                {
                    xmlw.WriteStartElement("Sound");
                    xmlw.WriteStartElement("Generation");
                    xmlw.WriteElementString("dB", soundgendata);
                    xmlw.WriteEndElement();
                    xmlw.WriteEndElement();
                }
            }
            #endregion

            #region Set Sound Attenuation
            // Attenuation is allowed only for NBranch and Component. When both sound lists are
            // given, the request gets two separate Sound elements, one holding Generation and one
            // holding Attenuation.
            if ((SoundAttenuation_dB != null) &&
                ((FunctionName == ConnectionStub_FunctionalType.NBranch) ||
                (FunctionName == ConnectionStub_FunctionalType.Component))
                )
            {
                string soundattdata = TypeConversion.GetSpaceDelimeteredString<double>(SoundAttenuation_dB);
                if (string.IsNullOrEmpty(soundattdata) == false)
                {
                    xmlw.WriteStartElement("Sound");
                    xmlw.WriteStartElement("Attenuation");
                    xmlw.WriteElementString("dB", soundattdata);
                    xmlw.WriteEndElement();
                    xmlw.WriteEndElement();
                }
            }
            #endregion
          
            //---Create Connections-----
            if ((Connections == null) || (WriteConnectionStubConnections(ref xmlw, ref Connections) == 0))
            {
                new System.ApplicationException("CreateConnectionStub: There are no connections.");
            }
            //---
            xmlw.WriteEndElement();
            //---
            xmlw.Flush();
            xmlw.Close();

            // The handle starts as empty and is replaced by whatever MagiCOM puts in the out
            // parameter. The call's own return code is not kept, so callers can only look at the
            // returned handle.
            string handle = "";
            mc.CreateConnectionStub(partsb.ToString(), out handle);
            return handle;
        }

        /// <summary>
        /// Writes the lower limit, upper limit and message of the sizing flow under
        /// /Part/Qv_SizingFlow/Limit, in that order. The three result codes from SetPartAttribute
        /// are not returned to the caller.
        /// </summary>
        public void SetAirFlowLimits(string conn_acad_handle, double Qv_MinLimit_ls, double Qv_MaxLimit_ls, string Qv_LimitErrorMsg)
        {
            this.SetPartAttribute<double>(conn_acad_handle, "/Part/Qv_SizingFlow/Limit/Lower/ls", Qv_MinLimit_ls);
            this.SetPartAttribute<double>(conn_acad_handle, "/Part/Qv_SizingFlow/Limit/Upper/ls", Qv_MaxLimit_ls);
            this.SetPartAttribute<string>(conn_acad_handle, "/Part/Qv_SizingFlow/Limit/Message", Qv_LimitErrorMsg);
        }

        /// <summary>
        /// Builds a CreatePart request for an EWAPART_CUSTOM part at the given position and
        /// orientation, on the given system and layer, and returns the new part's handle from
        /// CreatePart. SystemID is written as a string with no formatting.
        /// </summary>
        public string CreateCustomObject(string SystemID, Point3D Position, Vector3D Direction, Vector3D Normal, string CustomPartType, string ProductCode, string LayerName)
        {
            //---
            StringBuilder partsb = new StringBuilder();
            System.Xml.XmlWriter xmlw = System.Xml.XmlWriter.Create(partsb);
            //---
            xmlw.WriteStartElement("CreatePart");
            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", "EWAPART_CUSTOM");
            xmlw.WriteEndElement();      //Type

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", SystemID);
            xmlw.WriteEndElement();      //System

            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Point3D>(Position));
            xmlw.WriteEndElement();      //Position

            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Direction));
            xmlw.WriteEndElement();      //Direction

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Normal));
            xmlw.WriteEndElement();      //Normal
            //---
            xmlw.WriteElementString("CustomPartType", (string.IsNullOrEmpty(CustomPartType) ? "Special" : CustomPartType));
            // A missing ProductCode turns into "Special" for ifcClassType, and in that case the
            // Productcode element is left out. When ProductCode is given it fills both elements.
            xmlw.WriteElementString("ifcClassType", (string.IsNullOrEmpty(ProductCode) ? "Special" : ProductCode));
            if (string.IsNullOrEmpty(ProductCode) == false)
            {
                xmlw.WriteElementString("Productcode", ProductCode);
            }
            // The layer name is nested as Geometry/Layer/Name and written as given, even when it
            // is null or empty.
            xmlw.WriteStartElement("Geometry");
            xmlw.WriteStartElement("Layer");
            xmlw.WriteElementString("Name", LayerName);
            xmlw.WriteEndElement(); //Layer
            xmlw.WriteEndElement(); //Geometry

            xmlw.WriteEndElement(); //Part

            xmlw.WriteEndElement(); //CreatePart
            xmlw.Flush();
            xmlw.Close();

            return CreatePart(partsb);
        }

        /// <summary>
        /// Geometry is loaded into a binary slot, the part attribute is pointed at that slot, and
        /// only then is the slot freed. Freeing it first would leave the attribute pointing at an
        /// empty slot. The stream is disposed by BinVariableSetData.
        /// </summary>
        public void SetGeometryForCustomObject_QModel(string PartHandle, Stream QModelStream, string QModelParams)
        {
            // Binary slot 1 is fixed here and is used by the gm_model method and by the symbol in
            // AddDeviceToBelviLixProject as well. These calls must not overlap.
            int bVarInd = 1;
            BinVariableSetData(bVarInd, QModelStream);
            SetPartAttribute<int>(PartHandle, "/Part/Geometry/Source[0]/QModel/binvar", bVarInd);
            BinVariableFree(bVarInd);

            // The parameter attribute is written only for a non-empty string, so an empty value
            // keeps whatever Params the part already has.
            if (string.IsNullOrEmpty(QModelParams) == false)
            {
                SetPartAttribute<string>(PartHandle, "/Part/Geometry/Source[0]/QModel/Params", QModelParams);
            }
        }

        /// <summary>
        /// Opens the file and passes the stream on. BinVariableSetData has already disposed the
        /// stream by the time Close is called here.
        /// </summary>
        public void SetGeometryForCustomObject_QModel(string PartHandle, string FileName, string QModelParams)
        {
            FileStream stream = File.OpenRead(FileName);
            SetGeometryForCustomObject_QModel(PartHandle, stream, QModelParams);
            stream.Close();
        }

        /// <summary>
        /// Same set, point and free order as the QModel version, but under the gm_model source path
        /// and with no parameter string. Return codes are not checked.
        /// </summary>
        public void SetGeometryForCustomObject_GM_Model(string PartHandle, Stream gm_model_stream)
        {
            int bVarInd = 1;
            BinVariableSetData(bVarInd, gm_model_stream);
            SetPartAttribute<int>(PartHandle, "/Part/Geometry/Source[0]/gm_model/binvar", bVarInd);
            BinVariableFree(bVarInd);
        }

        /// <summary>
        /// Links the part's first geometry source to a block by name, with no binary slot involved.
        /// </summary>
        public void SetGeometryForCustomObject_ACAD_Block(string PartHandle, string ACAD_Block_Name)
        {
            SetPartAttribute<string>(PartHandle, "/Part/Geometry/Source[0]/Block/Name", ACAD_Block_Name);
        }

        /// <summary>
        /// Builds a CreatePart request for an air terminal from product keys and placement and
        /// returns the new handle. QPDClass, Usercode, Productfamilykey and Productkey go outside
        /// the Part element, while the placement and airflow go inside it.
        /// </summary>
        public string CreateAirTerminalDevice(string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey,
            string PartTypeDefine, string SystemID, Point3D Position, Vector3D Direction, Vector3D Normal,
            double AirFlow_l_s, int GrilleAngle_deg, int CollarLength_mm)
        {
            //---
            StringBuilder partsb = new StringBuilder();
            System.Xml.XmlWriter xmlw = System.Xml.XmlWriter.Create(partsb);
            //---
            xmlw.WriteStartElement("CreatePart");
            xmlw.WriteStartElement("QPDClass");
            xmlw.WriteElementString("Name", QPDClassName);
            xmlw.WriteEndElement();

            xmlw.WriteElementString("Usercode", UserCode);
            xmlw.WriteElementString("Productfamilykey", ProductFamilyKey);
            xmlw.WriteElementString("Productkey", ProductKey);

            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", PartTypeDefine);
            xmlw.WriteEndElement();      //Type

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", SystemID);
            xmlw.WriteEndElement();      //System

            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Point3D>(Position));
            xmlw.WriteEndElement();      //Position

            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Direction));
            xmlw.WriteEndElement();      //Direction

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Normal));
            xmlw.WriteEndElement();      //Normal

            // The airflow is written under a lower-case qv_set element as an invariant-culture
            // number, so 12.5 is sent as "12.5".
            xmlw.WriteStartElement("qv_set");
            xmlw.WriteElementString("ls", AirFlow_l_s.ToString(CultureInfo.InvariantCulture));
            xmlw.WriteEndElement();

            // A grille angle or collar length of zero or less leaves its element out.
            if (GrilleAngle_deg > 0)
                xmlw.WriteElementString("GrilleAngle", GrilleAngle_deg.ToString());

            if (CollarLength_mm > 0)
                xmlw.WriteElementString("CollarLength", CollarLength_mm.ToString());

            //---
            xmlw.WriteEndElement();     //Part

            xmlw.WriteEndElement();     //CreatePart
            xmlw.Flush();
            xmlw.Close();

            return CreatePart(partsb);
        }





		/// <summary>
		/// Builds a shunt station request with valve configuration "3001", where the control valve
		/// has a single kv value and the balancing valve has dpmin and dpmax. Every string argument
		/// is put in as element text without any formatting, so numbers must already be in the form
		/// the request expects.
		/// </summary>
		public string CreateControlAndBalancingValveShunt(string UserCode, string ProductFamilyKey, string ProductKey, string SystemID, string SecondarySystemID, string BehaviorList,
			string QvSizingLS, string DrivingPressureMinPa, string BValveDPMin, string BValveDPMax, string ControlValveKV, string DeltaTMode, string DeltaT,
			string QvTolPrs, string DpTolPrs, Point3D Pos, Vector3D Dir, Vector3D Nor) {
			// Usercode, Productfamilykey, Productkey and SecondaryHeatingSystem are children of
			// CreatePart, not Part. Inside Part, Normal comes before Direction.
			XDocument shuntXMLDoc = new XDocument(
				new XElement("CreatePart",
					new XElement("QPDClass",
						new XElement("Name", "hShuntStationType")
						),
						new XElement("Usercode", UserCode),
						new XElement("Productfamilykey", ProductFamilyKey),
						new XElement("Productkey", ProductKey),
					new XElement("SecondaryHeatingSystem",
						new XElement("ID", SecondarySystemID)
					),
					new XElement("Part",
						new XElement("Type",
							new XElement("Define", "EWAPART_SHUNT")
						),
						new XElement("Behavior",
							new XElement("List",
								BehaviorList
							)
						),
						new XElement("Position",
							new XElement("WCS",
								POrVTostring<Point3D>(Pos)
							)
						),
						new XElement("Normal",
							new XElement("WCS",
								POrVTostring<Vector3D>(Nor)
							)
						),
						new XElement("Direction",
							new XElement("WCS",
								POrVTostring<Vector3D>(Dir)
							)
						),
						new XElement("System",
							new XElement("ID", SystemID)
						),
						new XElement("Shunt",
							new XElement("ValveConfiguration",
								new XElement("ID", "3001")
							),
							new XElement("Qv_Sizing",
								new XElement("ls", QvSizingLS)
							),
							new XElement("DrivingPressure",
								new XElement("min",
									new XElement("Pa", DrivingPressureMinPa)
								)
							),
							new XElement("ControlValve",
								new XElement("kv",
									ControlValveKV
								)
							),
							new XElement("BalancingValve",
								new XElement("kv",
									new XElement("dpmin", BValveDPMin),
									new XElement("dpmax", BValveDPMax)
								)
							),
							new XElement("deltaTmode",
								new XElement("ID", DeltaTMode)
							),
							new XElement("deltaT",
								DeltaT
							),
							new XElement("Tolerance",
								new XElement("Qv",
									new XElement("prs", QvTolPrs)
								),
								new XElement("dp",
									new XElement("prs", DpTolPrs)
								)
							)
						)
					)
				)
			);

			// The XDocument overload of CreatePart sends the whole document and returns the
			// handle.
			return CreatePart(shuntXMLDoc);
		}

		/// <summary>
		/// Builds the same shunt request as above but with valve configuration "3002". Here the
		/// control valve's kv holds dpmin and dpmax children, and there is no BalancingValve
		/// element.
		/// </summary>
		public string CreateAdjustableControlValveShunt(string UserCode, string ProductFamilyKey, string ProductKey, string SystemID, string SecondarySystemID,
			string BehaviorList, string QvSizingLS, string DrivingPressureMinPa, string CValveKVforMinDP, string CValveKVforMaxDP, string DeltaTMode, string DeltaT,
			string QvTolPrs, string DpTolPrs, Point3D Pos, Vector3D Dir, Vector3D Nor) {
			XDocument shuntXMLDoc = new XDocument(
				new XElement("CreatePart",
					new XElement("QPDClass",
						new XElement("Name", "hShuntStationType")
						),
						new XElement("Usercode", UserCode),
						new XElement("Productfamilykey", ProductFamilyKey),
						new XElement("Productkey", ProductKey),
					new XElement("SecondaryHeatingSystem",
						new XElement("ID", SecondarySystemID)
					),
					new XElement("Part",
						new XElement("Type",
							new XElement("Define", "EWAPART_SHUNT")
						),
						new XElement("Behavior",
							new XElement("List",
								BehaviorList
							)
						),
						new XElement("Position",
							new XElement("WCS",
								POrVTostring<Point3D>(Pos)
							)
						),
						new XElement("Normal",
							new XElement("WCS",
								POrVTostring<Vector3D>(Nor)
							)
						),
						new XElement("Direction",
							new XElement("WCS",
								POrVTostring<Vector3D>(Dir)
							)
						),
						new XElement("System",
							new XElement("ID", SystemID)
						),
						new XElement("Shunt",
							new XElement("ValveConfiguration",
								new XElement("ID", "3002")
							),
							new XElement("Qv_Sizing",
								new XElement("ls", QvSizingLS)
							),
							new XElement("DrivingPressure",
								new XElement("min",
									new XElement("Pa", DrivingPressureMinPa)
								)
							),
							new XElement("ControlValve",
								new XElement("kv",
									new XElement("dpmin", CValveKVforMinDP),
									new XElement("dpmax", CValveKVforMaxDP)
								)
							),
							new XElement("deltaTmode",
								new XElement("ID", DeltaTMode)
							),
							new XElement("deltaT",
								DeltaT
							),
							new XElement("Tolerance",
								new XElement("Qv",
									new XElement("prs", QvTolPrs)
								),
								new XElement("dp",
									new XElement("prs", DpTolPrs)
								)
							)
						)
					)
				)
			);

			return CreatePart(shuntXMLDoc);
		}

		/// <summary>
		/// Builds a shunt request with valve configuration "3003". Here ControlValve holds dpmin
		/// and dpmax elements, each wrapping a Pa value, and there is no kv or BalancingValve
		/// element.
		/// </summary>
		public string CreatePressureIndependentControlValveShunt(string UserCode, string ProductFamilyKey, string ProductKey, string SystemID, string SecondarySystemID, 
			string BehaviorList, string QvSizingLS, string DrivingPressureMinPa, string CValveDPMinPa, string CValveDPMaxPa, string DeltaTMode, string DeltaT,
			string QvTolPrs, string DpTolPrs, Point3D Pos, Vector3D Dir, Vector3D Nor) {
			XDocument shuntXMLDoc = new XDocument(
				new XElement("CreatePart",
					new XElement("QPDClass",
						new XElement("Name", "hShuntStationType")
						),
						new XElement("Usercode", UserCode),
						new XElement("Productfamilykey", ProductFamilyKey),
						new XElement("Productkey", ProductKey),
					new XElement("SecondaryHeatingSystem",
						new XElement("ID", SecondarySystemID)
					),
					new XElement("Part",
						new XElement("Type",
							new XElement("Define", "EWAPART_SHUNT")
						),
						new XElement("Behavior",
							new XElement("List",
								BehaviorList
							)
						),
						new XElement("Position",
							new XElement("WCS",
								POrVTostring<Point3D>(Pos)
							)
						),
						new XElement("Normal",
							new XElement("WCS",
								POrVTostring<Vector3D>(Nor)
							)
						),
						new XElement("Direction",
							new XElement("WCS",
								POrVTostring<Vector3D>(Dir)
							)
						),
						new XElement("System",
							new XElement("ID", SystemID)
						),
						new XElement("Shunt",
							new XElement("ValveConfiguration",
								new XElement("ID", "3003")
							),
							new XElement("Qv_Sizing",
								new XElement("ls", QvSizingLS)
							),
							new XElement("DrivingPressure",
								new XElement("min",
									new XElement("Pa", DrivingPressureMinPa)
								)
							),
							new XElement("ControlValve",
								new XElement("dpmin",
									new XElement("Pa", CValveDPMinPa)
								),
								new XElement("dpmax",
									new XElement("Pa", CValveDPMaxPa)
								)
							),
							new XElement("deltaTmode",
								new XElement("ID", DeltaTMode)
							),
							new XElement("deltaT",
								DeltaT
							),
							new XElement("Tolerance",
								new XElement("Qv",
									new XElement("prs", QvTolPrs)
								),
								new XElement("dp",
									new XElement("prs", DpTolPrs)
								)
							)
						)
					)
				)
			);

			return CreatePart(shuntXMLDoc);
		}

        /// <summary>
        /// Builds a CreatePart request for a manifold and returns its handle. Both system type
        /// arguments are enums that are written as their integer values.
        /// </summary>
        public string CreateManifold(string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey,
            string PartTypeDefine, string SystemID, MagiDefines.EWA_SystemType SystemTypeID, Point3D Position, Vector3D Direction, Vector3D Normal,
            MagiDefines.EWA_SystemType SecondarySystemTypeID)
        {
            //---
            var partsb = new StringBuilder();
            var xmlw = XmlWriter.Create(partsb);
            //---
            xmlw.WriteStartElement("CreatePart");
            xmlw.WriteStartElement("QPDClass");
            xmlw.WriteElementString("Name", QPDClassName);
            xmlw.WriteEndElement();

            xmlw.WriteElementString("Usercode", UserCode);
            xmlw.WriteElementString("Productfamilykey", ProductFamilyKey);
            xmlw.WriteElementString("Productkey", ProductKey);

            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", PartTypeDefine);
            xmlw.WriteEndElement();      //Type

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", SystemID);
            xmlw.WriteStartElement("Type");
            // Unlike CreatePipe and CreateDuct, this method has no check for -1 on the primary
            // type, so the Type element is written for any enum value.
            xmlw.WriteElementString("ID", ((int)SystemTypeID).ToString());
            xmlw.WriteEndElement();
            xmlw.WriteEndElement(); //System

            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(Position));
            xmlw.WriteEndElement();      //Position

            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(Direction));
            xmlw.WriteEndElement();      //Direction

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(Normal));
            xmlw.WriteEndElement();      //Normal


            // Manifold is written as a child of Part.

            if ((int)SecondarySystemTypeID != -1)
            {
                // The Manifold/Secondary/System/Type branch is written only when the secondary
                // type's integer value is not -1. Each of the four nested elements is closed by
                // the three WriteEndElement calls below and the one after the ID.
                xmlw.WriteStartElement("Manifold");
                xmlw.WriteStartElement("Secondary");
                xmlw.WriteStartElement("System");

                xmlw.WriteStartElement("Type");
                xmlw.WriteElementString("ID", ((int)SecondarySystemTypeID).ToString());
                xmlw.WriteEndElement();

                xmlw.WriteEndElement();
                xmlw.WriteEndElement();
                xmlw.WriteEndElement();
            }

            xmlw.WriteEndElement(); //Part

            xmlw.WriteEndElement(); //CreatePart
            xmlw.Flush();
            xmlw.Close();

            return CreatePart(partsb);
        }

        /// <summary>
        /// Builds a CreatePart request for a valve placed on an existing pipe segment, which is
        /// named by handle in a Connection element, and returns the new handle.
        /// </summary>
        public string CreateValve(string QPDClass, string TypeDefine, string UserCode, string ProductFamilyKey, string ProductKey,
            Point3D Position, Vector3D Direction, Vector3D Normal, string PipeSegmantACADHandle, bool IsSizeLocked)
        {
            StringBuilder valveXMLSB = new StringBuilder();
            XmlWriter valveXMLWriter = XmlWriter.Create(valveXMLSB);

            valveXMLWriter.WriteStartElement("CreatePart");
            valveXMLWriter.WriteStartElement("QPDClass");
            valveXMLWriter.WriteElementString("Name", QPDClass);
            valveXMLWriter.WriteEndElement();

            valveXMLWriter.WriteElementString("Usercode", UserCode);
            valveXMLWriter.WriteElementString("ProductFamilyKey", ProductFamilyKey);
            valveXMLWriter.WriteElementString("ProductKey", ProductKey);

            valveXMLWriter.WriteStartElement("Part");
            valveXMLWriter.WriteStartElement("Type");
            valveXMLWriter.WriteElementString("Define", TypeDefine);
            valveXMLWriter.WriteEndElement();

            // Size locking is sent as Locked/Size with the value "1". When it is not locked, the
            // element is left out.
            if (IsSizeLocked)
            {
                valveXMLWriter.WriteStartElement("Locked");
                valveXMLWriter.WriteElementString("Size", "1");
                valveXMLWriter.WriteEndElement();
            }

            valveXMLWriter.WriteStartElement("Position");
            valveXMLWriter.WriteElementString("WCS", TypeConversion.NPVtoString(Position));
            valveXMLWriter.WriteEndElement();

            valveXMLWriter.WriteStartElement("Direction");
            valveXMLWriter.WriteElementString("WCS", TypeConversion.NPVtoString(Direction));
            valveXMLWriter.WriteEndElement();

            valveXMLWriter.WriteStartElement("Normal");
            valveXMLWriter.WriteElementString("WCS", TypeConversion.NPVtoString(Normal));
            valveXMLWriter.WriteEndElement();

            valveXMLWriter.WriteStartElement("Connection");
            valveXMLWriter.WriteElementString("ConnectedTo", PipeSegmantACADHandle);
            valveXMLWriter.WriteEndElement();

            valveXMLWriter.WriteEndElement();

            valveXMLWriter.WriteEndElement();
            valveXMLWriter.Flush();
            valveXMLWriter.Close();

            return CreatePart(valveXMLSB);
        }

        /// <summary>
        /// Builds a circular EWAPART_DUCT request with shape id 0 and a Diameter element and
        /// returns its handle. Each end can name a part handle, a position, both or neither.
        /// </summary>
        public string CreatePipe(string acad_handle_1, Point3D? pos_1,
                                 string acad_handle_2, Point3D? pos_2,
                                 string SystemID, int SystemTypeID,
                                 Vector3D Normal,
                                 string PipeSerieID, double Diameter, double LDCoefficient, bool IsSizeLocked)
        {
            //---
            StringBuilder pipesb = new StringBuilder();
            System.Xml.XmlWriter xmlw = System.Xml.XmlWriter.Create(pipesb);
            //---
            xmlw.WriteStartElement("CreatePart");
            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", "EWAPART_DUCT");
            xmlw.WriteEndElement();      //Type

            // The system Type element is written whatever the value of SystemTypeID is, unlike
            // CreateDuct, which leaves it out for values below 0.
            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", SystemID);
            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("ID", SystemTypeID.ToString());
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();      //System

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Normal));
            xmlw.WriteEndElement();      //Normal

            xmlw.WriteStartElement("Serie");
            xmlw.WriteElementString("ID", PipeSerieID);
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Shape");
            xmlw.WriteElementString("ID", "0"); // circular
            xmlw.WriteEndElement();
            xmlw.WriteElementString("Diameter", TypeConversion.NPVtoString<double>(Diameter));

            // The test is an exact comparison with 0.0, so any non-zero coefficient, however
            // small, adds the Bend element.
            if (LDCoefficient != 0.0)
            {
                xmlw.WriteStartElement("Bend");
                // LDCoefficient is written with the invariant culture, not through NPVtoString like
                // the other numbers.
                xmlw.WriteElementString("LDCoefficient", LDCoefficient.ToString(CultureInfo.InvariantCulture));
                xmlw.WriteEndElement();
            }

            if (IsSizeLocked)
            {
                xmlw.WriteStartElement("Locked");
                xmlw.WriteElementString("Size", "1");
                xmlw.WriteEndElement();
            }

            //---Create Connections-----
            if ((AcadHandlesList.IsRealAcadHandle(acad_handle_1) == true) || (pos_1.HasValue))
            {
                // A Connection element is written for an end only when it has a handle that
                // AcadHandlesList.IsRealAcadHandle accepts or a position. With neither, the end is
                // left out, and a second end present without a first becomes the only Connection
                // element.
                xmlw.WriteStartElement("Connection");
                if (AcadHandlesList.IsRealAcadHandle(acad_handle_1) == true)
                {
                    xmlw.WriteElementString("ConnectedTo", acad_handle_1);
                }
                if (pos_1.HasValue)
                {
                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Point3D?>(pos_1));
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }

            if ((AcadHandlesList.IsRealAcadHandle(acad_handle_2) == true) || (pos_2.HasValue))
            {
                xmlw.WriteStartElement("Connection");
                if (AcadHandlesList.IsRealAcadHandle(acad_handle_2) == true)
                {
                    xmlw.WriteElementString("ConnectedTo", acad_handle_2);
                }
                if (pos_2.HasValue)
                {
                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Point3D?>(pos_2));
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }
            //---
            xmlw.WriteEndElement();     //Part

            xmlw.WriteEndElement();     //CreatePart
            xmlw.Flush();
            xmlw.Close();

            return CreatePart(pipesb);
        }

        /// <summary>
        /// Builds a round or rectangular EWAPART_DUCT request, with an optional direction, and
        /// returns the new handle. isCircular picks the shape: dim1 is the diameter for round
        /// ducts, or the width with dim2 as the height for rectangular ones.
        /// </summary>
        public string CreateDuct(string acad_handle_1, Point3D? pos_1,
                                 string acad_handle_2, Point3D? pos_2,
                                 string SystemID, int SystemTypeID,
                                 Vector3D? Direction, Vector3D Normal,
                                 string ductSerie, bool isCircular, double dim1, double dim2,
                                 double LDCoefficient, bool IsSizeLocked)
        {
            //---
            StringBuilder pipesb = new StringBuilder();
            System.Xml.XmlWriter xmlw = System.Xml.XmlWriter.Create(pipesb);
            //---
            xmlw.WriteStartElement("CreatePart");
            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", "EWAPART_DUCT");
            xmlw.WriteEndElement();      //Type

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", SystemID);
            // A SystemTypeID below 0 leaves out the Type element inside System.
            if (SystemTypeID >= 0)
            {
                xmlw.WriteStartElement("Type");
                xmlw.WriteElementString("ID", SystemTypeID.ToString());
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();      //System

            if (Direction.HasValue)
            {
                xmlw.WriteStartElement("Direction");
                xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D?>(Direction));
                xmlw.WriteEndElement();
            }

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Vector3D>(Normal));
            xmlw.WriteEndElement();      //Normal

            xmlw.WriteStartElement("Serie");
            xmlw.WriteElementString("ID", ductSerie);
            xmlw.WriteEndElement();

            // The Shape element is closed inside each branch, so Diameter, Width and Height become
            // siblings of Shape under Part, the same layout as the connection stub. For isCircular
            // false, dim1 400 and dim2 200 this writes shape ID 1, then Width from 400 and Height
            // from 200.
            xmlw.WriteStartElement("Shape");
            if (isCircular == true)
            {
                xmlw.WriteElementString("ID", "0");
                xmlw.WriteEndElement();
                xmlw.WriteElementString("Diameter", TypeConversion.NPVtoString<double>(dim1));
            }
            else
            {
                xmlw.WriteElementString("ID", "1");
                xmlw.WriteEndElement();
                xmlw.WriteElementString("Width", TypeConversion.NPVtoString<double>(dim1));
                xmlw.WriteElementString("Height", TypeConversion.NPVtoString<double>(dim2));
            }

            if (LDCoefficient != 0.0)
            {
                xmlw.WriteStartElement("Bend");
                xmlw.WriteElementString("LDCoefficient", LDCoefficient.ToString(CultureInfo.InvariantCulture));
                xmlw.WriteEndElement();
            }

            if (IsSizeLocked)
            {
                xmlw.WriteStartElement("Locked");
                xmlw.WriteElementString("Size", "1");
                xmlw.WriteEndElement();
            }

            //---Create Connections-----
            if ((AcadHandlesList.IsRealAcadHandle(acad_handle_1) == true) || (pos_1.HasValue))
            {
                // The same end rules apply as in CreatePipe: a handle, a position or both produce
                // a Connection element, and neither leaves it out.
                xmlw.WriteStartElement("Connection");
                if (AcadHandlesList.IsRealAcadHandle(acad_handle_1) == true)
                {
                    xmlw.WriteElementString("ConnectedTo", acad_handle_1);
                }
                if (pos_1.HasValue)
                {
                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Point3D?>(pos_1));
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }

            if ((AcadHandlesList.IsRealAcadHandle(acad_handle_2) == true) || (pos_2.HasValue))
            {
                xmlw.WriteStartElement("Connection");
                if (AcadHandlesList.IsRealAcadHandle(acad_handle_2) == true)
                {
                    xmlw.WriteElementString("ConnectedTo", acad_handle_2);
                }
                if (pos_2.HasValue)
                {
                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString<Point3D?>(pos_2));
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }
            //---
            xmlw.WriteEndElement();     //Part

            xmlw.WriteEndElement();     //CreatePart
            xmlw.Flush();
            xmlw.Close();

            return CreatePart(pipesb);
        }

        public string CreateDuct(string acad_handle_1, Point3D? pos_1,
                                 string acad_handle_2, Point3D? pos_2,
                                 string SystemID, int SystemTypeID,
                                 Vector3D Normal,
                                 string ductSerie, bool isCircular, double dim1, double dim2,
                                 double LDCoefficient, bool IsSizeLocked)
        {
            // Passes a null Direction, so the full overload leaves out the Direction element.
            return CreateDuct(acad_handle_1, pos_1,
                              acad_handle_2, pos_2,
                              SystemID, SystemTypeID, null,
                              Normal,
                              ductSerie, isCircular, dim1, dim2,
                              LDCoefficient, IsSizeLocked);
        }

        /// <summary>
        /// Builds an EWAPART_JOINTPART request at a position, connected to one duct handle, and
        /// returns the new handle. The handle is written without any check.
        /// </summary>
        public string CreateJointPart(string ductHandle, Point3D position)
        {
            //---
            var partsb = new StringBuilder();
            var xmlw = XmlWriter.Create(partsb);
            //---
            xmlw.WriteStartElement("CreatePart");
            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", "EWAPART_JOINTPART");
            xmlw.WriteEndElement();      //Type

            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
            xmlw.WriteEndElement();      //Position

            xmlw.WriteStartElement("Connection");
            xmlw.WriteElementString("ConnectedTo", ductHandle);
            xmlw.WriteEndElement();

            xmlw.WriteEndElement(); //Part

            xmlw.WriteEndElement(); //CreatePart
            xmlw.Flush();
            xmlw.Close();

            return CreatePart(partsb);
        }

        /// <summary>
        /// Sends the text built by the writer and returns the handle MagiCOM reports. It stays
        /// empty if MagiCOM leaves the out value empty, and MagiCOM's own return code is not kept.
        /// </summary>
        private string CreatePart(StringBuilder xmlsb)
        {
            string partHandle = string.Empty;
            //---
            string xmlstr = xmlsb.ToString();
            mc.CreatePart(xmlstr, out partHandle);
            return partHandle;
        }

        /// <summary>
        /// DisableFormatting sends the document as one line with no indentation whitespace added
        /// between elements.
        /// </summary>
        private string CreatePart(XDocument xdoc)
        {
            string partHandle = string.Empty;
            //---
            mc.CreatePart(xdoc.ToString(SaveOptions.DisableFormatting), out partHandle);
            return partHandle;
        }

        /// <summary>
        /// A failed read gives 0, so this also returns true when PartTypeID is 0 and the attribute
        /// can't be read.
        /// </summary>
        public bool IsPartOfType(string PartHandle, int PartTypeID)
        {
            return  (GetPartAttribute<int>(PartHandle, "/Part/Type/ID") == PartTypeID);
        }

        /// <summary>
        /// A failed read gives null, which matches only a null PartTypeDefine.
        /// </summary>
        public bool IsPartOfType(string PartHandle, string PartTypeDefine)
        {
            return (GetPartAttribute<string>(PartHandle, "/Part/Type/Define") == PartTypeDefine);
        }

        /// <summary>
        /// Is the duct rectangular? If not then it's circular.
        /// </summary>
        public bool IsPartRectangular(string PartHandle)
        {
            // A failed read gives 0, so an unreadable part is reported as not rectangular.
            return (GetPartAttribute<int>(PartHandle, "/Part/Shape/ID") == 1);   //1 means rectangular
        }

        /// <summary>
        /// Sends one MovePart request that moves every listed part from the From placement to the
        /// To placement. Both placements carry Position, Direction and Normal. The result of the
        /// MagiCOM call is not returned.
        /// </summary>
        public void MovePart(AcadHandlesList partHandles, Point3D FromPos, Vector3D FromDir, Vector3D FromNor,
                                                          Point3D ToPos, Vector3D ToDir, Vector3D ToNor)
        {
            StringBuilder partsb = new StringBuilder();
            System.Xml.XmlWriter xmlw = System.Xml.XmlWriter.Create(partsb);
            //---
            xmlw.WriteStartElement("MovePart");
            //---
            xmlw.WriteElementString("PartList", partHandles.GetAcadHandlesString());

            xmlw.WriteStartElement("FromPosition");
            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(FromPos));
            xmlw.WriteEndElement();      //Position
            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(FromDir));
            xmlw.WriteEndElement();      //Direction
            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(FromNor));
            xmlw.WriteEndElement();      //Normal
            xmlw.WriteEndElement();      //FromPosition

            xmlw.WriteStartElement("ToPosition");
            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(ToPos));
            xmlw.WriteEndElement();      //Position
            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(ToDir));
            xmlw.WriteEndElement();      //Direction
            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(ToNor));
            xmlw.WriteEndElement();      //Normal
            xmlw.WriteEndElement();      //ToPosition
            //---
            xmlw.WriteEndElement(); //MovePart
            xmlw.Flush();
            xmlw.Close();

            // Only this last call reaches MagiCOM, and everything before it just builds the
            // request text.
            mc.MovePart(partsb.ToString());
        }

        /// <summary>
        /// Joins the list through GetAcadHandlesString and forwards it to the string overload.
        /// </summary>
        public void ErasePart(AcadHandlesList partHandles)
        {
            ErasePart(partHandles.GetAcadHandlesString());
        }

        /// <summary>
        /// Takes a handle list that is already joined and wraps it in an Erasepart request. The
        /// string goes in as PartList text unchanged, and the MagiCOM result is not returned.
        /// </summary>
        public void ErasePart(string partHandlesStr)
        {
            StringBuilder partsb = new StringBuilder();
            System.Xml.XmlWriter xmlw = System.Xml.XmlWriter.Create(partsb);
            //---
            xmlw.WriteStartElement("Erasepart");
            //---
            xmlw.WriteElementString("PartList", partHandlesStr);
            //---

            xmlw.WriteEndElement(); //Erasepart
            xmlw.Flush();
            xmlw.Close();

            mc.ErasePart(partsb.ToString());
        }



        //-----------------------------------
        public string GetPackageMainPart(string PartHandle)
        {
            // Returns an empty string, not null, when the part has no package main part or the
            // read fails.
            return GetPartAttribute<string>(PartHandle, "/part/package/mainpart", "");
        }

        /// <summary>
        /// A failed read gives an empty string, so this returns an AcadHandlesList built from "".
        /// </summary>
        public AcadHandlesList GetPackagePartList(string mainPartHandle)
        {
            string str = GetPartAttribute<string>(mainPartHandle, "/Part/Package/PartList", "");
            return new AcadHandlesList(str);
        }

        /// <summary>
        /// Writes the joined handle string under /Part/Package/PartList. GetPackagePartList reads
        /// it back from the same path.
        /// </summary>
        public void SetPackagePartList(string mainPartHandle, AcadHandlesList partHandles)
        {
            SetPartAttribute<string>(mainPartHandle, "/Part/Package/PartList", partHandles.GetAcadHandlesString());
        }

        /// <summary>
        /// Makes mainPartHandle a package by storing the part list first and then each behaviour
        /// attribute that is given. Null or empty behaviours are skipped, so they keep any value
        /// already stored.
        /// </summary>
        public void CreateProductPackage(string mainPartHandle, 
                                         AcadHandlesList partHandles, 
                                         string Behaviour_Move, 
                                         string Behaviour_Hinding, 
                                         string Behaviour_BOM, 
                                         string Behaviour_Calculation)
        {
            SetPackagePartList(mainPartHandle, partHandles);

            if (string.IsNullOrEmpty(Behaviour_Move) == false)
                SetPartAttribute<string>(mainPartHandle, "/Part/Package/Behaviour/MOVE", Behaviour_Move);

            if (string.IsNullOrEmpty(Behaviour_Hinding) == false)
                SetPartAttribute<string>(mainPartHandle, "/Part/Package/Behaviour/Hiding", Behaviour_Hinding);

            if (string.IsNullOrEmpty(Behaviour_BOM) == false)
                SetPartAttribute<string>(mainPartHandle, "/Part/Package/Behaviour/BOM", Behaviour_BOM);

            if (string.IsNullOrEmpty(Behaviour_Calculation) == false)
                SetPartAttribute<string>(mainPartHandle, "/Part/Package/Behaviour/Calculation", Behaviour_Calculation);
        }

        /// <summary>
        /// Get the two connected parts
        /// </summary>
        public void GetTwoConnectedParts(string segment, out string part0, out string part1)
        {
            part0 = "";
            part1 = "";

            // The connection count comes from a Count() path and is read as a double. A failed
            // read gives 0, and then both outputs stay "".
            double conCount = GetPartAttribute<double>(segment, "Count(/Part/Connection)");
            if (conCount > 0)
            {
                // Only connections 0 and 1 are read. A failed read here gives null, not "", for
                // that output.
                part0 = GetPartAttribute<string>(segment, "/Part/Connection[0]/ConnectedTo");
            }
            if (conCount > 1)
            {
                part1 = GetPartAttribute<string>(segment, "/Part/Connection[1]/ConnectedTo");
            }
        }

        /// <summary>
        /// Returns the ConnectedTo value of every connection of the part, in index order. When
        /// OnlyRealHandles is true, values that AcadHandlesList.IsRealAcadHandle rejects are
        /// dropped. Otherwise unreadable entries are added as null.
        /// </summary>
        public AcadHandlesList GetAllConnectedParts(string PartHandle, bool OnlyRealHandles)
        {
            var RetList = new AcadHandlesList();

            double conCount = GetPartAttribute<double>(PartHandle, "Count(/Part/Connection)");

            string acad_handle;
            // The int index is compared with the double count, so a count of 3 visits indexes 0, 1
            // and 2.
            for (int i=0; i<conCount; i++)
            {
                acad_handle = GetPartAttribute<string>(PartHandle, "/Part/Connection[" + i.ToString() + "]/ConnectedTo");
                if (OnlyRealHandles == false || (OnlyRealHandles && AcadHandlesList.IsRealAcadHandle(acad_handle)))
                {
                    RetList.Add(acad_handle);
                }
            }

            return RetList;
        }

        /// <summary>
        /// Set the custom extents
        /// </summary>
        public void SetPartCustomExtents(string PartHandle, Point3D ext_min, Point3D ext_max)
        {
            // Point3D values go through SetPartAttPoint as separate coordinates, and the two
            // result codes are not returned.
            SetPartAttribute<Point3D>(PartHandle, "/Part/Custom/ExtentsMin", ext_min);
            SetPartAttribute<Point3D>(PartHandle, "/Part/Custom/ExtentsMax", ext_max);
        }

        /// <summary>
        /// Get custom extents
        /// </summary>
        public bool GetPartCustomExtents(string PartHandle, ref Point3D ext_min, ref Point3D ext_max)
        {
            // The default is the origin, so the method returns false when either extent can't be
            // read. It also returns false when a stored extent is exactly (0,0,0).
            Point3D def_point = new Point3D();

            ext_min = GetPartAttribute<Point3D>(PartHandle, "/Part/Custom/ExtentsMin", def_point);
            ext_max = GetPartAttribute<Point3D>(PartHandle, "/Part/Custom/ExtentsMax", def_point);

            //If there is no proper results.
            return (ext_min != def_point && ext_max != def_point);
        }

        /// <summary>
        /// Selects all parts of a class, skipping frozen and hidden ones, filtered by custom part
        /// type and custom attributes. It returns the handles MagiCOM gives back, split on spaces.
        /// </summary>
        public List<string> FindParts(string customPartType, string className, Dictionary<string, string> customAttributes)
        {
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("SelectPart");
            // The surrounding spaces are part of these literal values and are sent as written.
            xmlw.WriteElementString("Method", " ALL ");
            xmlw.WriteStartElement("Filter");
            xmlw.WriteElementString("SkipFrozen", " true ");
            xmlw.WriteElementString("SkipHidden", " true ");
            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Class");
            // Only an exact empty string picks MAGIPathwaySegment. A null className goes to the
            // else branch and is written as an element with no text.
            if (className == "") xmlw.WriteElementString("Name", " MAGIPathwaySegment ");
            else  xmlw.WriteElementString("Name", className);
            xmlw.WriteEndElement();

            xmlw.WriteElementString("customparttype", customPartType);

            // customAttributes must not be null, since Count is read without a check. Each key
            // becomes an element name under custom, so keys must be valid XML names or XmlWriter
            // throws.
            if(customAttributes.Count > 0)
            {
                xmlw.WriteStartElement("custom");
                foreach(var pair in customAttributes)
                {
                    xmlw.WriteElementString(pair.Key, pair.Value);
                }
                xmlw.WriteEndElement(); //custom
            }

            xmlw.WriteEndElement(); //Part
            xmlw.WriteEndElement(); //Filter
            xmlw.WriteEndElement(); //SelectPart
            xmlw.Flush();
            xmlw.Close();

            string RetParts = "";
            mc.SelectPart(xmlsb.ToString(), out RetParts);

            // Splitting on single spaces keeps empty entries, so an empty result gives a list with
            // one empty string. "1A 2B" gives ["1A", "2B"].
            return RetParts.Split(' ').ToList();
        }

        /// <summary>
        /// Select part by one corner points.
        /// </summary>
        public string SelectPart(double x1, double y1, double z1, double x2, double y2, double z2, string className = "")
        {
            // Builds an SSGET "C" selection from two corner points and the same class filter as
            // FindParts, and returns MagiCOM's space-separated handle string without changing it.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);

            // The coordinates are formatted with the invariant culture, so the point list always
            // uses '.' as its decimal separator.
            string x_1 = x1.ToString(CultureInfo.InvariantCulture);
            string y_1 = y1.ToString(CultureInfo.InvariantCulture);
            string z_1 = z1.ToString(CultureInfo.InvariantCulture);

            string x_2 = x2.ToString(CultureInfo.InvariantCulture);
            string y_2 = y2.ToString(CultureInfo.InvariantCulture);
            string z_2 = z2.ToString(CultureInfo.InvariantCulture);

            //---
            xmlw.WriteStartElement("SelectPart");
            xmlw.WriteElementString("Method", " SSGET ");
            xmlw.WriteElementString("SSGetMethod", " C ");

            xmlw.WriteStartElement("Points");
            // The check goes through GetMagiComUtilsInstance, which may swap the shared instance,
            // but it asks the same MagiCOM version.
            if (GetMagiComUtilsInstance().GetVersion() >= 20150700) // version 15.0 or greater
            {
                // With (0,0,0) and (10.5,5,0) the point list sent is " 0 0 0 10.5 5 0 ".
                xmlw.WriteValue(" " + x_1 + " " + y_1 + " " + z_1 + " " + x_2 + " " + y_2 + " " + z_2 + " ");
            }
            else // Versions before 15.0
            {
                // Before that version only x and y are sent, so for the same corners the point
                // list is " 0 0 10.5 5 ".
                xmlw.WriteValue(" " + x_1 + " " + y_1 + " " + x_2 + " " + y_2 + " ");
            }
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Filter");
            xmlw.WriteElementString("SkipFrozen", " true ");
            xmlw.WriteElementString("SkipHidden", " true ");

            xmlw.WriteStartElement("Part");
            xmlw.WriteStartElement("Class");
            if (className == "") xmlw.WriteElementString("Name", " MAGIPathwaySegment ");
            else xmlw.WriteElementString("Name", className);
            xmlw.WriteEndElement(); //Class
            xmlw.WriteEndElement(); //Part
            xmlw.WriteEndElement(); //Filter
            xmlw.WriteEndElement(); //SelectPart
            xmlw.Flush();
            xmlw.Close();

            string parts = "";
            mc.SelectPart(xmlsb.ToString(), out parts);
            return parts;
        }

        /// <summary>
        /// Returns true only when MagiCOM is loaded, its version is at least VersionNumber (checked
        /// only when that is above 0), and the drawing reports a non-empty epj file name.
        /// </summary>
        public bool IsBelviLixLoaded(int VersionNumber)
        {
            if (mc.IsLoaded() == false)
                return false;

            if (VersionNumber > 0)
            {
                if (mc.GetVersion() < VersionNumber)
                {
                    return false;
                }
            }

            //-----EPJ check-----
            bool org_LogErrors = mc.LogErrors;
            // Error logging is turned off for the probe read, because a missing file name is an
            // expected outcome here. The previous setting is restored right after.
            mc.LogErrors = false;
            // The empty handle addresses a drawing-level path here, and the empty default makes a
            // failed read count as not loaded.
            bool retBool = string.IsNullOrEmpty(GetPartAttribute<string>("", "/dwg/epjfilename", "")) == false;
            mc.LogErrors = org_LogErrors;
            return retBool;
        }

        public void DisablePagiCADProjectFileAccessChecks()
        {
            //---Implemented in BelviLix version 16.0 and later---
            SetPartAttribute<int>("", "/dwg/flag/noPrjFileAccessCheck", 0); //disables all accesses (possibly faster)
        }

        /// <summary>
        /// Registers a product with the project through a ManageProductData "Add" request. The QPD
        /// data comes from a file path, a stream sent through binary slot 0, or both, and symbol
        /// geometry can come from a stream sent through slot 1. It returns MagiCOM's code, or -1
        /// when the QPD stream can't be stored.
        /// </summary>
        private int AddDeviceToBelviLixProject(
            string qbase_file_path,
            Stream qbase_stream,
            string class_name,
            string user_code,
            string family_id,
            string product_id,
            Stream symbol_gm_model_stream,
            int symbol_length,
            string symbol_scaling_method
            )
        {
            // Slot 0 is used only when a stream is given. If storing fails, the slot is freed and
            // -1 is returned before any request is built.
            int iQPDVar = 0;
            if ((qbase_stream != null) && (BinVariableSetData(iQPDVar, qbase_stream) != 0))
            {
                new System.ArgumentException("Can't set qbase_stream data to binary variable " + mc.GetLastCallString());
                BinVariableFree(iQPDVar);
                return -1;
            }

            //---Symbol geometry is optional---
            int iSymbolVar = 1;
            // When storing the symbol fails, the method goes on. The symbol element below still
            // points at slot 1 whenever a symbol stream was given.
            if ((symbol_gm_model_stream != null) && (BinVariableSetData(iSymbolVar, symbol_gm_model_stream) != 0))
            {
                new System.ArgumentException("Can't set symbol_gm_model_stream data to binary variable " + mc.GetLastCallString());
            }

            //---
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            //---
            xmlw.WriteStartElement("ManageProductData");

            xmlw.WriteStartElement("Function");
            xmlw.WriteElementString("Name", "Add");
            xmlw.WriteEndElement();

            // The QPD element is written when there is a non-empty path or a stream. It carries
            // Filename, binvar or both, depending on which one is given.
            if (((qbase_file_path != null) && (qbase_file_path.Length > 0)) ||
                (qbase_stream != null))
            {
                xmlw.WriteStartElement("QPD");
                if (string.IsNullOrEmpty(qbase_file_path) == false)
                {
                    xmlw.WriteElementString("Filename", qbase_file_path);
                }
                if (qbase_stream != null)
                {
                    xmlw.WriteElementString("binvar", iQPDVar.ToString()); //Binary variable type is int so need IntToStr
                }
                xmlw.WriteEndElement(); //QPD
            }

            xmlw.WriteStartElement("QPDClass");
            xmlw.WriteElementString("Name", class_name);
            xmlw.WriteEndElement(); //QPDClass

            xmlw.WriteElementString("Usercode", user_code);
            xmlw.WriteElementString("Productfamilykey", family_id);
            if (string.IsNullOrEmpty(product_id) == false)
            {
                xmlw.WriteElementString("Productkey", product_id);
            }

            // The symbol section names slot 1 as its gm_model source and adds Length and
            // ScalingMethod. A null or empty scaling method is sent as "Nonuniform".
            if (symbol_gm_model_stream != null)
            {
                xmlw.WriteStartElement("symbol");

                xmlw.WriteStartElement("Source");
                xmlw.WriteStartElement("gm_model");
                xmlw.WriteElementString("binvar", iSymbolVar.ToString());
                xmlw.WriteEndElement(); //gm_model
                xmlw.WriteEndElement(); //Source

                xmlw.WriteElementString("Length", symbol_length.ToString());
                xmlw.WriteElementString("ScalingMethod", (string.IsNullOrEmpty(symbol_scaling_method) ? "Nonuniform" : symbol_scaling_method));

                xmlw.WriteEndElement(); //symbol
            }

            xmlw.WriteEndElement(); // ManageProductData
            xmlw.Flush();
            xmlw.Close();

            // Both slots must still hold their data while this call runs, which is why they are
            // freed only afterwards.
            int RetCode = mc.ManageProductData(xmlsb.ToString());

            // The symbol slot is freed before the QPD slot, and only for the inputs that were
            // given as streams.
            if((symbol_gm_model_stream != null) && ((BinVariableFree(iSymbolVar) != 0)))
            {
                new System.Exception("Can't free symbol_gm_model_stream binary variable " + mc.GetLastCallString());
            }

            ///NOTE FREE Bin Vars even though add fails
            if ((qbase_stream != null) && ((BinVariableFree(iQPDVar) != 0)))
            {
                new System.Exception("Can't free qbase_stream binary variable " + mc.GetLastCallString());
            }

            if (RetCode < 0)
            {
                new System.Exception("Can not add device to BelviLix project " + mc.GetLastCallString());
            }

            return RetCode;
        }

        /// <summary>
        /// QPD from a file path only, with no stream and no symbol.
        /// </summary>
        public int AddDeviceToBelviLixProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id)
        {
            return AddDeviceToBelviLixProject(qbase_file_path, null, class_name, user_code, family_id, product_id, null, 0, null);
        }

        /// <summary>
        /// QPD from a stream through slot 0, with no symbol. The stream is disposed once its data
        /// has been copied.
        /// </summary>
        public int AddDeviceToBelviLixProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id)
        {
            return AddDeviceToBelviLixProject(null, qbase_stream, class_name, user_code, family_id, product_id, null, 0, null);
        }

        /// <summary>
        /// QPD from a file path, with symbol geometry taken from the stream through slot 1.
        /// </summary>
        public int AddDeviceToBelviLixProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            return AddDeviceToBelviLixProject(qbase_file_path, null, class_name, user_code, family_id, product_id, symbol_gm_model_stream, symbol_length, symbol_scaling_method);
        }

        /// <summary>
        /// Both the QPD and the symbol come from streams, using slots 0 and 1.
        /// </summary>
        public int AddDeviceToBelviLixProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            return AddDeviceToBelviLixProject(null, qbase_stream, class_name, user_code, family_id, product_id, symbol_gm_model_stream, symbol_length, symbol_scaling_method);
        }

        /// <summary>
        /// Registers a duct or pipe series with a ManageProductData "Add" request, QPD data from a
        /// path or from a stream through slot 0, and a Serie ID. It returns MagiCOM's code.
        /// </summary>
        private int AddDuctPipeSerieToBelviLixProject(string qbase_file_path, Stream qbase_stream, string class_name, string serie_id)
        {
            int iQPDVar = 0;
            // Unlike the device version, a failed write to slot 0 does not end the method here.
            // The request is still built and sent with binvar 0.
            if ((qbase_stream != null) && (BinVariableSetData(iQPDVar, qbase_stream) != 0))
            {
                new System.ArgumentException("Can't set qbase_stream data to binary variable " + mc.GetLastCallString());
            }

            //---
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            //---
            xmlw.WriteStartElement("ManageProductData");

            xmlw.WriteStartElement("Function");
            xmlw.WriteElementString("Name", "Add");
            xmlw.WriteEndElement();

            if (((qbase_file_path != null) && (qbase_file_path.Length > 0)) ||
                (qbase_stream != null))
            {
                xmlw.WriteStartElement("QPD");
                if (string.IsNullOrEmpty(qbase_file_path) == false)
                {
                    xmlw.WriteElementString("Filename", qbase_file_path);
                }
                if (qbase_stream != null)
                {
                    xmlw.WriteElementString("binvar", iQPDVar.ToString()); //Binary variable type is int so need IntToStr
                }
                xmlw.WriteEndElement(); //QPD
            }

            xmlw.WriteStartElement("QPDClass");
            xmlw.WriteElementString("Name", class_name);
            xmlw.WriteEndElement(); //QPDClass

            xmlw.WriteStartElement("Serie");
            xmlw.WriteElementString("ID", serie_id);
            xmlw.WriteEndElement(); //Serie

            xmlw.WriteEndElement(); // ManageProductData
            xmlw.Flush();
            xmlw.Close();

            int RetCode = mc.ManageProductData(xmlsb.ToString());

            ///NOTE FREE Bin Vars even though add fails
            if ((qbase_stream != null) && ((BinVariableFree(iQPDVar) != 0)))
            {
                new System.Exception("Can't free qbase_stream binary variable " + mc.GetLastCallString());
            }

            if (RetCode < 0)
            {
                new System.Exception("Can not add device to BelviLix project " + mc.GetLastCallString());
            }

            return RetCode;
        }

        public int AddDuctPipeSerieToBelviLixProject(string qbase_file_path, string class_name, string serie_id)
        {
            return AddDuctPipeSerieToBelviLixProject(qbase_file_path, null, class_name, serie_id);
        }

        /// <summary>
        /// Sends an AddDuctSerieSize request that adds one named size to series serieID. The bend
        /// ratio, fit-on length and extra duct length are passed as strings and written as given,
        /// and MagiCOM's code is returned.
        /// </summary>
        public int AddDuctSizeToDuctSerie(string serieID, string ductSize, string bendRD, string fitOnLen, string extDuctLen)
        {
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            //---
            xmlw.WriteStartElement("ManageProductData");

            xmlw.WriteStartElement("Function");
            xmlw.WriteElementString("Name", "AddDuctSerieSize");
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Serie");
            xmlw.WriteElementString("ID", serieID);

            xmlw.WriteStartElement("Size");
            xmlw.WriteElementString("Name", ductSize);
            xmlw.WriteElementString("Bend_R_D", bendRD);
            xmlw.WriteElementString("FitOnLength", fitOnLen);
            xmlw.WriteElementString("ExtraDuctLength", extDuctLen);
            xmlw.WriteEndElement(); //Size

            xmlw.WriteEndElement(); //Serie

            xmlw.WriteEndElement(); // ManageProductData
            xmlw.Flush();
            xmlw.Close();

            return mc.ManageProductData(xmlsb.ToString());
        }

        /// <summary>
        /// Stream version of the series registration. The stream goes through slot 0 and is
        /// disposed once its data has been copied.
        /// </summary>
        public int AddDuctPipeSerieToBelviLixProject(Stream qbase_stream, string class_name, string serie_id)
        {
            return AddDuctPipeSerieToBelviLixProject(null, qbase_stream, class_name, serie_id);
        }

        /// <summary>
        /// Reads every system under /project/&lt;name&gt;. The name is lower-cased first, so
        /// "Heating" and "heating" read the same path, and a null name throws on ToLower.
        /// </summary>
        public List<BelviLixProjectSystem> GetSystems(string systemNameIn)
        {
            string systemName = systemNameIn.ToLower(CultureInfo.InvariantCulture);
            // An unreadable count gives -1, and then the loop does not run, so the result is an
            // empty list.
            int systemCount = GetPartAttribute<int>("", "count(/project/" + systemName + "/system)", -1);
            if (systemCount == -1)
            {
                new System.ArgumentException("Wrong system name \"" + systemName + "\"");
            }
            List<BelviLixProjectSystem> sys = new List<BelviLixProjectSystem>();
            for (int i = 0; i < systemCount; ++i)
            {
                double supplyTemp = 0;
                double returnTemp = 0;
                // Supply and return temperatures are read only for heating systems. Other systems
                // get 0 for both.
                if (systemName == "heating")
                {
                    supplyTemp = GetPartAttribute<double>("", "/project/" + systemName + "/system[" + i + "]/temp/supply", 0);
                    returnTemp = GetPartAttribute<double>("", "/project/" + systemName + "/system[" + i + "]/temp/return", 0);
                }
                // The system type is fixed for "heating" and "water" and read from type/id for any
                // other name. The pipe system type is HEATING only for heating and NONE otherwise.
                // Paths use zero-based indexes, so system[0] is the first system.
                sys.Add(new BelviLixProjectSystem(
                    GetPartAttribute<string>("", "/project/" + systemName + "/system[" + i + "]/id"),
                    GetPartAttribute<string>("", "/project/" + systemName + "/system[" + i + "]/name"),
                    (MagiDefines.EWA_SystemType)(systemName == "heating" ? MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT : systemName == "water" ? MagiDefines.EWA_SystemType.SYSTEM_TYPE_WATER : (MagiDefines.EWA_SystemType)GetPartAttribute<int>("", "/project/" + systemName + "/system[" + i + "]/type/id")),
                    GetPartAttribute<string>("", "/project/" + systemName + "/system[" + i + "]/usercode"),
                    (systemName == "heating" ? PipeSystemType.HEATING : PipeSystemType.NONE),
                    supplyTemp,
                    returnTemp
                    ));
            }
            return sys;
        }

        /// <summary>
        /// Reads all systems of that name through GetSystems and keeps those that match predicate,
        /// in the order they were read.
        /// </summary>
        public List<BelviLixProjectSystem> GetBelviLixSystems(string systemName, Func<BelviLixProjectSystem, bool> predicate)
        {
            return GetSystems(systemName).Where(predicate).ToList();
        }

        public List<MagiProjPipeSerie> GetPipeSeries()
        {
            //---check how many pipe serie we have---
            int nSerie = GetPartAttribute<int>("", "Count(/Project/piping/pipeserie)", -1);
            // An unreadable series count gives -1, so the loop is skipped and the list comes back
            // empty. The same holds for each series' size count.
            List<MagiProjPipeSerie> ret = new List<MagiProjPipeSerie>();
            //---take every serie information for list---
            for (int i = 0; i < nSerie; i++)
            {
                //---every pipe serie has multiple pipe size information---
                int nQPD = GetPartAttribute<int>("", "Count(/Project/piping/pipeserie[" + i + "]/size)", -1);
                // Size names are gathered first, because each MagiProjPipeSerie is built with its
                // complete size list.
                List<MagiProjPipeSerieSize> detail = new List<MagiProjPipeSerieSize>();
                //---take every size information for list---
                for (int j = 0; j < nQPD; j++)
                {
                    detail.Add
                        (
                            new MagiProjPipeSerieSize
                            (
                                GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/size[" + j + "]/name")
                            )
                        );
                }

                ret.Add
                    (
                        new MagiProjPipeSerie
                        (
                            GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/ID"),
                            GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/name"),
                            GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/usercode"),
                            detail
                        )
                    );
            }
            return ret;
        }

        /// <summary>
        /// Same shape as GetPipeSeries, but under the lower-case /project/ductwork/ductserie paths.
        /// Duct sizes are also stored as MagiProjPipeSerieSize.
        /// </summary>
        public List<MagiProjDuctSerie> GetDuctSeries()
        {
            //---count how many duct serie we have---
            int nSerie = GetPartAttribute<int>("", "count(/project/ductwork/ductserie)", -1);
            //---take every serie information for list---
            List<MagiProjDuctSerie> ret = new List<MagiProjDuctSerie>();
            for (int i = 0; i < nSerie; i++)
            {
                // An unreadable size count gives -1, which leaves that series with an empty size
                // list.
                int nQPD = GetPartAttribute<int>("", "count(/project/ductwork/ductserie[" + i + "]/size)", -1);
                //---take every size information for list---
                List<MagiProjPipeSerieSize> detail = new List<MagiProjPipeSerieSize>();
                for (int j = 0; j < nQPD; j++)
                {
                    detail.Add
                        (
                            new MagiProjPipeSerieSize
                            (
                                GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/size[" + j + "]/name")
                            )
                        );
                }

                ret.Add
                    (
                        new MagiProjDuctSerie
                        (
                            GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/ID"),
                            GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/name"),
                            GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/usercode"),
                            detail
                        )
                    );
            }
            return ret;
        }

        /// <summary>
        /// Reads the floor position of the drawing and converts it to T with the invariant
        /// converter. It gives default(T) when the read fails.
        /// </summary>
        public T GetFloorPosition<T>()
        {
            return GetPartAttribute<T>("", "/dwg/floor/position/wcs");
        }

        /// <summary>
        /// Finds the first number n, starting at 1, where template+n is unused and no
        /// template+n+postfix is used either, and returns template+n.
        /// </summary>
        public string GetProjNewUserCode(string ClassName, string UserCodeTemplate, List<string> UserCodePostfixes)
        {
            SortedList<string, int> UserCodes = new SortedList<string, int>();

            int Count = GetPartAttribute<int>("", "Count(/Project/QPDClass[" + ClassName + "]/Part)", 0);
            for (int i = 0; i < Count; i++)
            {
                // SortedList.Add throws on duplicate keys, so two project parts with the same user
                // code, or two failed reads returning null, raise an exception here.
                UserCodes.Add(GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/Usercode"), i);
            }

            string newUserCode = String.Empty;
            int num = 0;
            bool isInUse = false;
            // Trace for template "AT", existing {"AT1", "AT2-S"} and postfix "-S": at 1, "AT1-S"
            // is free but "AT1" is taken, so the loop goes on. At 2, "AT2-S" is taken and stays as
            // the candidate, so the loop goes on. At 3, both are free, and the method returns
            // "AT3".
            do
            {
                num++;
                //Foreach user code ending...
                isInUse = false;
                // When a postfixed code is taken, newUserCode keeps that taken value, which makes
                // the while condition go around again.
                if (UserCodePostfixes != null)
                {
                    foreach (string appendix in UserCodePostfixes)
                    {
                        newUserCode = UserCodeTemplate + num + appendix;
                        if (UserCodes.Count > 0 && UserCodes.ContainsKey(newUserCode))
                        {
                            isInUse = true;
                            break;
                        }
                    }
                }

                if (isInUse == false)
                {
                    newUserCode = UserCodeTemplate + num;
                }

            } while (UserCodes.Count > 0 && UserCodes.ContainsKey(newUserCode));

            return newUserCode;
        }

        /// <summary>
        /// Returns true when any part in the class has exactly UserCode, or UserCode followed by
        /// one of the postfixes. For "AT1" with postfix "-S", an existing "AT1-S" counts as in use.
        /// </summary>
        public bool IsProjUserCodeInUse(string ClassName, string UserCode, List<string> UserCodePostfixes)
        {
            int Count = GetPartAttribute<int>("", "Count(/Project/QPDClass[" + ClassName + "]/Part)", 0);
            bool isInUse = false;
            // An exact match returns at once. The isInUse assignment below matters only when
            // postfixes is null, and by then an exact match has already returned.
            for (int i = 0; i < Count; i++)
            {
                string devUC = GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/Usercode");
                if (GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/Usercode") == UserCode)
                    return true;

                //Foreach user code ending...
                if (UserCodePostfixes != null)
                {
                    foreach (string appendix in UserCodePostfixes)
                    {
                        if (devUC == UserCode + appendix)
                            return true;
                    }
                }
                else
                {
                    isInUse = devUC == UserCode;
                }
            }
            return isInUse;
        }

        /// <summary>
        /// Returns the user code of the first part in the class whose ProductKey matches,
        /// optionally also matching manufacturer and a size key. It returns null when no part
        /// passes every check.
        /// </summary>
        public string FindProductInBelviLixProject(string ClassName, string ProductKey, string ProductSizeKey, string Manufacturer)
        {
            string userCode = null;
            int Count = GetPartAttribute<int>("", "Count(/Project/QPDClass[" + ClassName + "]/Part)", 0);
            for (int i = 0; i < Count; i++)
            {
                // Parts are checked in index order, and every test skips to the next part on the
                // first mismatch.
                if (GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/ProductKey") != ProductKey)
                    continue;

                if (string.IsNullOrEmpty(Manufacturer) == false)
                {
                    if (GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/manufacturer") != Manufacturer)
                    {
                        continue;
                    }
                }

                // When ProductSizeKey is given, a part is taken only if one of its sizes has that
                // key.
                if (string.IsNullOrEmpty(ProductSizeKey) == false)
                {
                    int Count2 = GetPartAttribute<int>("", "Count(/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/Size)", 0);
                    bool sizeFound = false;
                    for (int j = 0; j < Count2; j++)
                    {
                        if (GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/Size[" + j + "]/ProductKey") == ProductSizeKey)
                        {
                            sizeFound = true;
                            break;
                        }
                    }
                    if (sizeFound == false)
                        continue;
                }

                // The user code is read only for the first matching part, and the loop stops
                // there.
                userCode = GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/UserCode");
                break;
            }
            return userCode;
        }

        /// <summary>
        /// Returns the zero-based index of the first size with VariantKey in the first matching
        /// family. It also returns 0 when nothing matches, so a 0 result can't tell "not found"
        /// apart from the first size.
        /// </summary>
        public uint FindVariantSizeIndexFromFamily(string ClassName, string FamilyKey, string VariantKey)
        {
            int Count = GetPartAttribute<int>("", "Count(/Project/QPDClass[" + ClassName + "]/Part)", 0);
            for (int i = 0; i < Count; i++)
            {
                if (GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/ProductKey") != FamilyKey)
                    continue;

                // Family parts that have no matching size make the loop go on to later parts with
                // the same FamilyKey.
                int Count2 = GetPartAttribute<int>("", "Count(/Project/QpdClass[" + ClassName + "]/Part[" + i + "]/Size)", 0);
                for (int j = 0; j < Count2; j++)
                {
                    if (GetPartAttribute<string>("", "/Project/QPDClass[" + ClassName + "]/Part[" + i + "]/Size[" + j + "]/ProductKey") != VariantKey)
                        continue;

                    return (uint)j;
                }
            }
            return 0;
        }

        /// <summary>
        /// Writes the class, series and product key onto the stub and combines the three result
        /// codes with bitwise OR. The result is 0 only when all three writes return 0.
        /// </summary>
        public int LinkStubToProduct(string stubHandle, string familyID, string variantID, string qpdClass)
        {
            int RetValue = 0;
            RetValue |= SetPartAttribute<string>(stubHandle, "/Part/CustomClass/ID", qpdClass);

            RetValue |= SetPartAttribute<string>(stubHandle, "/Part/Serie/ID", familyID);
            RetValue |= SetPartAttribute<string>(stubHandle, "/Part/ProductKey", variantID);
            return RetValue;
        }
    }
}

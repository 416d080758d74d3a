/*
 * Holds one connection point: its shape size, its position, direction and normal in a main-part
 * coordinate system, text that classifies its system, and numeric data kept in the inherited
 * Properties list. Two private dimension fields are read through Diameter, Width and Height, whose
 * meaning depends on IsCircular, and through invariant-culture string properties for XML. Numeric
 * extras are ModelProperty entries under fixed ids, and the setters create each entry with a
 * description and unit on first write. The classification methods lower-case SystemType and test
 * for substrings in a fixed order. Compare matches two connections by type, shape, rounded
 * geometry and exact sizes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using static MagiDefines;
using static System.Math;
using static BelviLix.Plugins.Utils;

namespace BelviLix.Plugins.Models.AHU
{
    [DataContract]
    public class AhuConnection : BaseModel
    {
        #region Fields

        /// <summary>
        /// Holds the diameter of a round connection or the width of a rectangular one. Callers
        /// reach it only through Diameter, Width and Dimension1StringForXmlSerialization. Both
        /// fields are DataMember, so DataContract serialization writes them alongside the string
        /// properties.
        /// </summary>
        [DataMember] [XmlIgnore] private double dimension1;

        /// <summary>
        /// Holds the height. A magnitude under 0.001 makes the connection circular (see
        /// IsCircular), so a zero here also means "round".
        /// </summary>
        [DataMember] [XmlIgnore] private double dimension2;

        #endregion

        #region Constructor

        /// <summary>
        /// base() has already reset ID, ProductCode and Properties. Both dimensions are left at 0,
        /// which IsCircular reads as a round connection of diameter 0.
        /// </summary>
        public AhuConnection()
        {
            InitializeProperties();
        }

        public AhuConnection(string id) : base(id)
        {
            InitializeProperties();
        }

        /// <summary>
        /// Sets geometry and system identity in one step, while SystemTypeID and SystemDescription
        /// keep their defaults. Passing dim2 = 0 gives a round connection with diameter dim1.
        /// </summary>
        public AhuConnection(string id, string system_type, string systemID, double dim1, double dim2,
                             Point3D pos_mp, Vector3D dir_mp, Vector3D nor_mp, string connection_type) : base(id)
        {
            InitializeProperties();
            dimension1 = dim1;
            dimension2 = dim2;
            SystemType = system_type;
            PositionInMainPartCS = pos_mp;
            DirectionInMainPartCS = dir_mp;
            NormalInMainPartCS = nor_mp;
            SystemID = systemID;
            // A null or empty connection_type keeps the "duct" default set by
            // InitializeProperties.
            if (!string.IsNullOrEmpty(connection_type))
            {
                ConnectionType = connection_type;
            }
        }

        #endregion

        #region Data model

        [DataMember]
        public string SystemID { get; set; }

        [DataMember]
        public string SystemTypeID { get; set; }

        [DataMember]
        public string SystemType { get; set; }

        [DataMember]
        public string SystemDescription { get; set; }

        [DataMember]
        public string ConnectionType { get; set; }

        [DataMember]
        public bool ConnectionStatus { get; set; }

        [DataMember]
        public Point3D PositionInMainPartCS { get; set; }

        [DataMember]
        public Vector3D DirectionInMainPartCS { get; set; }

        [DataMember]
        public Vector3D NormalInMainPartCS { get; set; }

        /// <summary>
        /// XML form of dimension1, written as element "dimension1". The "r" format with invariant
        /// culture writes round-trip text, e.g. 0.315 becomes "0.315" even when the current culture
        /// uses a decimal comma.
        /// </summary>
        [DataMember]
        [XmlElement("dimension1")]
        public string Dimension1StringForXmlSerialization
        {
            get
            {
                return dimension1.ToString("r", CultureInfo.InvariantCulture);
            }
            // If neither parse accepts the text, dimension1 keeps its previous value and no error
            // is raised.
            set
            {
                // Parses culture-invariant text as the getter writes it, falling back to the
                // current culture for values saved in that culture.
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double new_dimension) ||
                    double.TryParse(value, out new_dimension))
                {
                    dimension1 = new_dimension;
                }
            }
        }

        [DataMember]
        [XmlElement("dimension2")]
        public string Dimension2StringForXmlSerialization
        {
            get
            {
                return dimension2.ToString("r", CultureInfo.InvariantCulture);
            }
            set
            {
                // Uses the same parse order as dimension1. Text neither parse accepts, such as
                // "abc" or null, leaves dimension2 unchanged.
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double new_dimension) ||
                    double.TryParse(value, out new_dimension))
                {
                    dimension2 = new_dimension;
                }
            }
        }

        /// <summary>
        /// Example: dimensions (0.5, 0) give Diameter 0.5, while (0.4, 0.3) give Diameter 0 because
        /// the shape is rectangular.
        /// </summary>
        [XmlIgnore]
        public double Diameter
        {
            get {
                    return IsCircular() ? dimension1 : 0;
            }

            // Setting a diameter also zeroes dimension2, so IsCircular turns true and Width then
            // reads 0.
            private set
            {
                    dimension1 = value;
                    dimension2 = 0;
            }
        }

        [XmlIgnore]
        public double Width
        {
            get
            {
                return IsCircular() ? 0 : dimension1;
            }

            // Leaves dimension2 untouched, so the shape follows whatever Height holds.
            // SetRectangularDimensions sets both.
            private set
            {
                dimension1 = value;
            }
        }

        /// <summary>
        /// Returned as stored for either shape, so a round connection reads 0 or a value below
        /// 0.001.
        /// </summary>
        [XmlIgnore]
        public double Height
        {
            get
            {
                return dimension2;
            }

            private set
            {
                dimension2 = value;
            }
        }
        /// <summary>
        /// The getter gives 0.0 when no "Qv_ls" entry exists. The setter adds the entry first so it
        /// carries description "Flow", unit "l/s" and visibility "false"; SetPropertyValue alone
        /// would create it with an empty description and unit.
        /// </summary>
        public double Qv_ls
        {
            get
            {
                return Properties.GetPropertyValue("Qv_ls", 0.0);
            }
            set
            {
                if (!Properties.HasProperty("Qv_ls"))
                {
                    Properties.Add(new ModelProperty("Qv_ls", "Flow", string.Empty, "l/s", "false"));
                }

                Properties.SetPropertyValue("Qv_ls", value);
            }
        }
        /// <summary>
        /// Same create-then-set pattern as Qv_ls, under id "Dp_Pa" with unit "Pa".
        /// </summary>
        [XmlIgnore]
        public double Dp_Pa
        {
            get
            {
                return Properties.GetPropertyValue("Dp_Pa", 0.0);
            }
            set
            {
                if (!Properties.HasProperty("Dp_Pa"))
                {
                    Properties.Add(new ModelProperty("Dp_Pa", "Pressure drop", string.Empty, "Pa", "false"));
                }

                Properties.SetPropertyValue("Dp_Pa", value);
            }
        }

        [XmlIgnore]
        public double P_heating_W
        {
            get
            {
                return Properties.GetPropertyValue("P_heating_W", 0.0);
            }

            set
            {
                if (!Properties.HasProperty("P_heating_W"))
                {
                    Properties.Add(new ModelProperty("P_heating_W", "Heating power", string.Empty, "W", "false"));
                }

                Properties.SetPropertyValue("P_heating_W", value);
            }
        }
        /// <summary>
        /// Stored in Properties as a single string from TypeConversion.GetSpaceDelimeteredString
        /// and parsed again on each read. Editing the returned list does not write back; assign the
        /// property to store a change. With no prior entry, the setter creates one with an empty
        /// description and unit.
        /// </summary>
        [XmlIgnore]
        public List<double> SoundAttenuation_dB
        {
            get
            {
                return TypeConversion.GetListFromSpaceDelimeteredString<double>(Properties.GetPropertyValue("SoundAttenuation_dB", string.Empty));
            }

            set
            {
                Properties.SetPropertyValue("SoundAttenuation_dB", TypeConversion.GetSpaceDelimeteredString(value));
            }
        }
        [XmlIgnore]
        public List<double> SoundGeneration_dB
        {
            get
            {
                return TypeConversion.GetListFromSpaceDelimeteredString<double>(Properties.GetPropertyValue("SoundGeneration_dB", string.Empty));
            }
            set
            {
                Properties.SetPropertyValue("SoundGeneration_dB", TypeConversion.GetSpaceDelimeteredString(value));
            }
        }
        /// <summary>
        /// Read-only. The value comes only from a "DpCurve_Qv_ls" entry placed in Properties
        /// elsewhere, otherwise it is 0.0.
        /// </summary>
        [XmlIgnore]
        public double DpCurve_Qv_ls
        {
            get
            {
                return Properties.GetPropertyValue("DpCurve_Qv_ls", 0.0);
            }
        }
        [XmlIgnore]
        public double DpCurve_dp_Pa
        {
            get
            {
                return Properties.GetPropertyValue("DpCurve_dp_Pa", 0.0);
            }
        }
        /// <summary>
        /// Backed by id "AirFlowOperationPointMin_ls", not "Qv_MinLimit_ls", so stored data must
        /// use that id. Qv_MaxLimit_ls follows the same rule with "AirFlowOperationPointMax_ls".
        /// </summary>
        [XmlIgnore]
        public double Qv_MinLimit_ls
        {
            get
            {
                return Properties.GetPropertyValue("AirFlowOperationPointMin_ls", 0.0);
            }
            set
            {
                if (!Properties.HasProperty("AirFlowOperationPointMin_ls"))
                {
                    Properties.Add(new ModelProperty("AirFlowOperationPointMin_ls", "Minimum air flow", string.Empty, "l/s", "false"));
                }

                Properties.SetPropertyValue("AirFlowOperationPointMin_ls", value);
            }
        }
        [XmlIgnore]
        public double Qv_MaxLimit_ls
        {
            get
            {
                return Properties.GetPropertyValue("AirFlowOperationPointMax_ls", 0.0);
            }
            set
            {
                if (!Properties.HasProperty("AirFlowOperationPointMax_ls"))
                {
                    Properties.Add(new ModelProperty("AirFlowOperationPointMax_ls", "Maximum air flow", string.Empty, "l/s", "false"));
                }

                Properties.SetPropertyValue("AirFlowOperationPointMax_ls", value);
            }
        }
        /// <summary>
        /// Example: a minimum of 10 and a maximum of 250.46 give "Air flow is out of limits
        /// 10.0...250.5". "F1" uses the current culture, so the decimal separator may be a comma.
        /// </summary>
        [XmlIgnore]
        public string Qv_LimitErrorMsg
        {
            get
            {
                return "Air flow is out of limits " + Qv_MinLimit_ls.ToString("F1") + "..." + Qv_MaxLimit_ls.ToString("F1");
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Case-insensitive substring test, so any type containing "inlet", such as
        /// "heating_inlet", also returns true. SystemType must not be null; the empty default
        /// returns false.
        /// </summary>
        public bool IsFlowInsideUnit()
        {
            string s_type = SystemType.ToLowerInvariant();

            return (s_type.Contains("extract") || s_type.Contains("outdoor") || s_type.Contains("inlet"));
        }

        public void SetRoundDimensions(double diameter)
        {
            Diameter = diameter;
        }

        /// <summary>
        /// A height below 0.001 makes the result circular, after which Width reads 0 and Diameter
        /// reads the width.
        /// </summary>
        public void SetRectangularDimensions(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The 0.001 tolerance applies to dimension2 only; dimension1 plays no part.
        /// </summary>
        public bool IsCircular()
        {
            return (Abs(dimension2) < 0.001);
        }

        /// <summary>
        /// Compares case-insensitively against "duct", which is also the default ConnectionType.
        /// </summary>
        public bool IsDuctConnection()
        {
            if (ConnectionType.ToLower() == "duct")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks run top to bottom and the first substring hit wins, e.g. "supply_exhaust" gives
        /// SUPPLY. Text that matches none gives EWA_SUBSYSTEMTYPE_NONE.
        /// </summary>
        public EWA_SystemType GetSystemTypeEWA()
        {
            string s_type = SystemType.ToLowerInvariant();

            //AirDuct.
            if (s_type.Contains("supply"))
            {
                return EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY;
            }
            if (s_type.Contains("exhaust"))
            {
                return EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST;
            }
            if (s_type.Contains("extract"))
            {
                return EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT;
            }
            if (s_type.Contains("outdoor"))
            {
                return EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR;
            }

            //Pipes.
            if (s_type.Contains("heating_inlet"))
            {
                return EWA_SystemType.EWA_SYSTEMTYPE_HEAT;
            }
            if (s_type.Contains("heating_outlet"))
            {
                return EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN;
            }
            if (s_type.Contains("cooling_inlet"))
            {
                return EWA_SystemType.EWA_SYSTEMTYPE_HEAT;
            }
            if (s_type.Contains("cooling_outlet"))
            {
                return EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN;
            }
            if (s_type.Contains("sewer"))
            {
                return EWA_SystemType.EWA_SYSTEMTYPE_SEWER;
            }

            return EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE;
        }

        /// <summary>
        /// Inlet and outlet of the same medium map to the same family. Any other text, including
        /// air system types, gives NONE.
        /// </summary>
        public PipeSystemType GetPipeSystemType()
        {
            string s_type = SystemType.ToLowerInvariant();

            if (s_type.Contains("heating_inlet"))
            {
                return PipeSystemType.HEATING;
            }
            if (s_type.Contains("heating_outlet"))
            {
                return PipeSystemType.HEATING;
            }
            if (s_type.Contains("cooling_inlet"))
            {
                return PipeSystemType.COOLING;
            }
            if (s_type.Contains("cooling_outlet"))
            {
                return PipeSystemType.COOLING;
            }

            return PipeSystemType.NONE;
        }

        /// <summary>
        /// First matches ConnectionType (exact and case-sensitive), shape, and geometry rounded to
        /// three decimals. Then Width, Height and Diameter must be exactly equal, so 0.3 and
        /// 0.30000000000000004 differ. SystemID, SystemType, flows and Properties are not compared,
        /// and connection must not be null.
        /// </summary>
        public bool Compare(AhuConnection connection)
        {
            if (ConnectionType == connection.ConnectionType &&
                IsCircular() == connection.IsCircular() &&
                ComparePositionInMainPartCS(connection.PositionInMainPartCS) &&
                CompareDirectionInMainPartCS(connection.DirectionInMainPartCS) &&
                CompareNormalInMainPartCS(connection.NormalInMainPartCS))
            {
                if (Width.CompareTo(connection.Width) == 0)
                {
                    if (Height.CompareTo(connection.Height) == 0)
                    {
                        if (Diameter.CompareTo(connection.Diameter) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only for the four listed SystemTypeID strings, matched exactly, so " 229" or
        /// "229.0" do not count.
        /// </summary>
        public bool IsPlug()
        {
            if (SystemTypeID == "229" || SystemTypeID == "239" || SystemTypeID == "249" || SystemTypeID == "259")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each axis is rounded to three decimals using Math.Round's default half-to-even rule.
        /// Values 1.0001 and 1.0004 match, but 1.0004 and 1.0006 (1.0 against 1.001) do not,
        /// although they are only 0.0002 apart.
        /// </summary>
        public bool ComparePositionInMainPartCS(Point3D point)
        {
            if (Round(PositionInMainPartCS.X, 3) != Round(point.X, 3))
            {
                return false;
            }

            if (Round(PositionInMainPartCS.Y, 3) != Round(point.Y, 3))
            {
                return false;
            }

            if (Round(PositionInMainPartCS.Z, 3) != Round(point.Z, 3))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// DataContract deserialization skips constructors, so this callback sets the defaults
        /// before members are read. Members absent from the data keep these defaults.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }

        /// <summary>
        /// Covers only these members; the dimension fields default to 0, and Properties is set by
        /// BaseModel.
        /// </summary>
        private void InitializeProperties()
        {
            SystemID = string.Empty;
            SystemTypeID = string.Empty;
            SystemType = string.Empty;
            ConnectionType = "duct";
            PositionInMainPartCS = new Point3D(0, 0, 0);
            DirectionInMainPartCS = new Vector3D(1, 0, 0);
            NormalInMainPartCS = new Vector3D(0, 0, 1);
            ConnectionStatus = true;
        }

        /// <summary>
        /// Applies the same three-decimal per-axis rounding as ComparePositionInMainPartCS, with no
        /// normalization, so (2,0,0) differs from (1,0,0).
        /// </summary>
        private bool CompareDirectionInMainPartCS(Vector3D point)
        {
            if (Round(DirectionInMainPartCS.X, 3) != Round(point.X, 3))
            {
                return false;
            }

            if (Round(DirectionInMainPartCS.Y, 3) != Round(point.Y, 3))
            {
                return false;
            }

            if (Round(DirectionInMainPartCS.Z, 3) != Round(point.Z, 3))
            {
                return false;
            }

            return true;
        }

        private bool CompareNormalInMainPartCS(Vector3D point)
        {
            if (Round(NormalInMainPartCS.X, 3) != Round(point.X, 3))
            {
                return false;
            }

            if (Round(NormalInMainPartCS.Y, 3) != Round(point.Y, 3))
            {
                return false;
            }

            if (Round(NormalInMainPartCS.Z, 3) != Round(point.Z, 3))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}

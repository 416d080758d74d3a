/*
 * Root model of one shunt station as read from and written to XML. It holds product identity and
 * descriptions, a model id with a semicolon-separated key=value parameter string, and the
 * calculation status. It also holds the primary and secondary circuits, the control and balancing
 * valves, and product info rows. Equality rests on ProductDataComparison, which parses both
 * parameter strings into dictionaries, plus Facility and UserCode. Helpers derive a balancing
 * valve Kv, shorten or adjust product ids and codes, and generate GUID-based user codes. Others
 * classify the shunt from manufacturer, valve type and calculation-tool text, and most assume the
 * objects and strings they read are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    [XmlRoot("shunt")]
    [XmlType("shunt")]
    public class Shunt : IEquatable<Shunt>
    {
        [XmlIgnore] public const double QvTolPrs = 5; // q & v = ± 5%
        [XmlIgnore] public const double DpTolPrs = 5; // dp = ± 5%
        string qmodelId;

        [XmlIgnore] public const double PremaPr2MinDrivingPressure = 0; // Pa

        /// <summary>
        /// XmlSerializer runs this constructor before reading, so ProductInfo always starts as a
        /// list rows can be added to, and the XmlIgnore PartClassName keeps this value after
        /// loading.
        /// </summary>
        public Shunt()
        {
            ProductInfo = new List<ProductInfoItem>();
            PartClassName = "pcpShuntStation";
        }

        [XmlElement("plugin_ver")] public string PluginVersion { get; set; }

        [XmlElement("facility")] public string Facility { get; set; }

        [XmlElement("project_number")] public string ProjectNumber { get; set; }

        string productId;
        [XmlElement("p_id")]
        public string ProductID
        {
            get { return productId; }
            set { productId = value; }
        }

        string productCode;
        [XmlElement("p_code")]
        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }

        string userCode;
        [XmlElement("user_code")]
        public string UserCode
        {
            get { return userCode; }
            set
            {
                // A null or empty value is replaced by a generated code such as Shunt plus five
                // hex digits (10 characters), so an empty user_code element read from XML also
                // gets a fresh code.
                if (string.IsNullOrEmpty(value))
                {
                    userCode = CreateRandomUserCode("Shunt");
                }
                else if (value.Length > 10)
                {
                    // Keeps the first 10 characters: "ABCDEFGHIJKL" becomes "ABCDEFGHIJ".
                    userCode = value.Substring(0,10);
                }
                else
                {
                    userCode = value;
                }   
            }
        }

        [XmlElement("desc_GBR")] public string DescriptionGBR { get; set; }
        [XmlElement("desc_SWE")] public string DescriptionSWE { get; set; }
        [XmlElement("web_link")] public string ProductURL { get; set; }
        [XmlElement("market_area")] public string MarketArea { get; set; }
        [XmlElement("geometry_key")] public string GeometryKey { get; set; }

        [XmlElement("qmodel_id")]
        public string QModelID
        {
            get
            {
                return qmodelId;
            }
            set
            {
                // ToUpper is called on the value, so assigning null throws; the stored id is upper
                // case, which ProductDataComparison then compares directly.
                qmodelId = value.ToUpper();
                if (qmodelId.Length > 29)
                {
                    // the model name can be longer, but the QModelFamily can be 29 char at most.
                    qmodelId = qmodelId.Substring(0, 29);
                }
            }
        }
        [XmlElement("qmodel_params")] public string QModelParams { get; set; }

        /// <summary>
        /// CalcStatus holds one of these values as a short.
        /// </summary>
        public enum CalcStatusValue
        {
            Success =0,
            Error = 1,
            Warning = 2
        }

        [XmlElement("calc_status")] public short CalcStatus { get; set; }
        [XmlElement("calc_tool_data")] public string CalcToolData { get; set; }
        [XmlElement("prim_circuit")] public PrimaryCircuit PrimCircuit { get; set; }
        [XmlElement("sec_circuit")] public SecondaryCircuit SecCircuit { get; set; }
        [XmlElement("c_valve")] public ControlValve CValve { get; set; }
        [XmlElement("prim_b_valve")] public BalancingValve BValve { get; set; }
        [XmlArray("product_info")]
        [XmlArrayItem(ElementName = "row")]
        public List<ProductInfoItem> ProductInfo { get; set; }

        /// <summary>
        /// These XmlIgnore members exist only in memory: after loading, PartClassName has its
        /// constructor value and the others are null or 0 until the caller sets them.
        /// </summary>
        [XmlIgnore] public string Handle { get; set; }
        [XmlIgnore] public string PartClassName { get; set; }
        [XmlElement("manufacturer")] public string Manufacturer { get; set; }
        [XmlIgnore] public short SizingMode { get; set; }
        [XmlIgnore] public string QpdFileName { get; set; }
        [XmlIgnore] public MemoryStream QpdMemoryStream { get; set; }

        public enum DeltaTMode
        {
            BySystem = 0,
            UserGiven = 1,
            PrimSupplySecReturn = 2,
        }

        /// <summary>
        /// Example: "SID=L; DN = 25" gives SID→L and DN→25. A segment without exactly one '='
        /// throws FormatException, which includes an empty QModelParams or a trailing ';'. A
        /// repeated key throws from Dictionary.Add, and a null QModelParams throws too.
        /// </summary>
        public Dictionary<string, string> CreateQModelParamsDictionary()
        {
            string[] configParams = QModelParams.Split(';');
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            // create a new dictionary from config string
            foreach (string pair in configParams)
            {
                string[] values = pair.Split('=');
                if (values.Length != 2)
                {
                    throw new FormatException("QModelParams key value pair " + pair + " is malformed.");
                }
                paramsDict.Add(values[0].Trim(), values[1].Trim());
            }
            return paramsDict;
        }

        /// <summary>
        /// Unlike PipeCircuitData.DeltaT, pairs the primary supply with the secondary return:
        /// primary supply 70 and secondary return 40 give 30. Both circuits must be set, and
        /// unparsable text counts as 0.
        /// </summary>
        public double DeltaT()
        {
            double.TryParse(PrimCircuit.TempSupply, out double tempSupply);
            double.TryParse(SecCircuit.TempReturn, out double tempReturn);
            return Math.Abs(tempSupply - tempReturn);
        }

        /// <summary>
        /// Matches the stored model ids exactly, then the parsed parameter sets regardless of order
        /// or spacing, so "A=1;B=2" equals "B=2; A = 1". Equal counts plus every key present in the
        /// other with the same value means a match. A malformed parameter string on either side
        /// throws instead of returning false.
        /// </summary>
        public bool ProductDataComparison(Shunt other)
        {
            if (qmodelId != other.qmodelId)
            {
                return false;
            }

            Dictionary<string, string> paramsDict = CreateQModelParamsDictionary();
            Dictionary<string, string> otherParamsDict = other.CreateQModelParamsDictionary();
            
            if (paramsDict.Count != otherParamsDict.Count)
            {
                return false;
            }

            // compare the dictionaries
            foreach (string key in paramsDict.Keys)
            {
                try
                {
                    if (otherParamsDict.ContainsKey(key))
                    {
                        string value = string.Empty;
                        string otherValue = string.Empty;
                        if (paramsDict.TryGetValue(key, out value) &&
                            otherParamsDict.TryGetValue(key, out otherValue))
                        {
                            if (value != otherValue)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (KeyNotFoundException)
                {
                    return false;
                }
            }
            return true;
        }

        public bool Equals(Shunt other)
        {
            // List<Shunt>.Contains and IndexOf reach this method through IEquatable, so two shunts
            // with matching product data, Facility and UserCode count as the same entry.
            if (ProductDataComparison(other) && Facility == other.Facility && UserCode == other.UserCode)
                return true;
            return false;
        }

        public void CalculateBValveKV(Shunt customerShunt)
        {
            // Reads and writes the passed shunt, not this one, and only when its control valve
            // sits on the primary side.
            if (customerShunt.CValve.Position == (short)ControlValve.ValvePosition.Primary)
            {
                double bvalve = customerShunt.PrimCircuit.DrivingPressure_kPa -
                                customerShunt.CValve.PressureDrop_kPa;

                // The balancing valve gets what the control valve leaves of the driving pressure,
                // and Kv inverts BalancingValve's formula. Example: 1 l/s, 30 kPa driving pressure
                // and 21 kPa valve drop leave 9 kPa, so Kv = 36/3 = 12, and
                // CalcMinPressureDropWithKv(1) returns 9 again. A remainder of 0 gives infinity,
                // and a negative one gives NaN.
                customerShunt.BValve.KV = 36.0 * customerShunt.PrimCircuit.Flow_ls / Math.Sqrt(bvalve);
            }
        }

        public string LengthLimitedProductID(int length = 0)
        {
            string value = productId;
            // Cuts the id only when length is positive and shorter than it; the default 0 keeps
            // the whole id.
            if (length > 0 && length < productId.Length)
            {
                value = productId.Substring(0, length);
            }

            StringBuilder productIdString = new StringBuilder(value);
            // For Siemens, an SID=L or SID=R substring in QModelParams overwrites the last
            // character of the possibly cut id, with L checked first. Example: id ABC123X, length
            // 5 and SID=R give ABC1R. An empty id here throws.
            if (Manufacturer == "Siemens")
            {
                if (QModelParams.Contains("SID=L"))
                {
                    productIdString[value.Length - 1] = 'L';
                    return productIdString.ToString();
                }
                if (QModelParams.Contains("SID=R"))
                {
                    productIdString[value.Length - 1] = 'R';
                    return productIdString.ToString();
                }
            }
            return productIdString.ToString();
        }

        /// <summary>
        /// Same rules as LengthLimitedProductID, applied to the product code.
        /// </summary>
        public string LengthLimitedProductCode(int length = 0)
        {
            string value = productCode;
            if (length > 0 && length < productCode.Length)
            {
                value = productCode.Substring(0, length);
            }

            StringBuilder productCodeString = new StringBuilder(value);
            if (Manufacturer == "Siemens")
            {
                if (QModelParams.Contains("SID=L"))
                {
                    productCodeString[value.Length - 1] = 'L';
                    return productCodeString.ToString();
                }
                if (QModelParams.Contains("SID=R"))
                {
                    productCodeString[value.Length - 1] = 'R';
                    return productCodeString.ToString();
                }
            }
            return productCodeString.ToString();
        }

        /// <summary>
        /// Keeps at most five characters of the base and appends the first five lowercase hex
        /// digits of a new GUID, so the default gives 10 characters, within UserCode's limit.
        /// </summary>
        public string CreateRandomUserCode(string baseValue="Shunt")
        {
            if (baseValue.Length > 5)
            {
                baseValue = baseValue.Substring(0, 5);
            }
            string result = string.Empty;
            Guid guid = Guid.NewGuid();
            string g = guid.ToString("N");
            result = baseValue + g.Substring(0,5);
            return result;
        }

        public string CreateShuntUserCode()
        {
            string result = string.Empty;

            // Keeps the existing code only for manufacturer Prema in any letter case; every other
            // manufacturer gets a new random code even when one is set. Manufacturer must not be
            // null.
            if (Manufacturer.ToLower() == "prema" && !string.IsNullOrEmpty(UserCode))
            {
                result = UserCode;
            }
            else
            {
                result = CreateRandomUserCode();
            }
            return result;
        }

        // Randomize the product id and code
        public void RandomizeProductIdAndCode()
        {
            // Acts only when both values are longer than 15 characters, swapping each
            // last-15-character tail for hex digits from two separate GUIDs; Replace acts on every
            // occurrence of that tail text.
            if (productId.Length > 15 && productCode.Length > 15)
            {
                string oldProductIdString = productId.Substring(productId.Length - 15, 15);
                string oldproductCodeString = this.ProductCode.Substring(productCode.Length - 15, 15);

                productId = productId.Replace(oldProductIdString, (Guid.NewGuid().ToString("N")).Substring(0, 15));
                productCode = productCode.Replace(oldproductCodeString, (Guid.NewGuid().ToString("N")).Substring(0, 15));
            }
        }

        public bool IsControlAndBalancingValveShunt()
        {
            // True for either of the two combined control-and-balancing valve types; CValve must
            // be set.
            return CValve.Type == (short)ControlValve.ValveType.ControlAndBalancing ||
                CValve.Type == (short)ControlValve.ValveType.ControlAndBalancingXml;
        }

        public bool IsTtmShuntWithPressureReq()
        {
            // Needs the exact case-sensitive manufacturer TTM, a variable-flow primary circuit and
            // a combined control-and-balancing valve.
            if (Manufacturer == "TTM" &&
                PrimCircuit.FlowFunction == (short)PrimaryCircuit.FlowType.Variable &&
                IsControlAndBalancingValveShunt()
            )
            {
                return true;
            }
            return false;
        }

        public bool IsPremaShuntWithoutMainPump()
        {
            // Any shunt whose CalcToolData mentions main_pump is checked here, whatever its
            // manufacturer.
            if (CalcToolData.Contains("main_pump") || IsPr2TypeShunt())
            {
                // When "main_pump" is missing, only a pr2 shunt gets here, and it counts as having
                // no main pump.
                int startIndex = CalcToolData.IndexOf("main_pump", StringComparison.InvariantCulture);
                if (startIndex < 0)
                {
                    return true;
                }
                // Scans text rather than parsing it: after main_pump it finds the next ':' and
                // then the next double quote. The character after that quote decides, so
                // "main_pump":"0" means no main pump, and any other character means one is
                // present.
                int startValue = CalcToolData.IndexOf(":", startIndex + "main_pump".Length, StringComparison.InvariantCulture);
                int endValue = CalcToolData.IndexOf("\"", startValue + 1, StringComparison.InvariantCulture);

                return CalcToolData.Substring(endValue + 1, 1) == "0";
            }
            return false;
        }

        bool IsPr2TypeShunt()
        {
           // Manufacturer must be exactly Prema, case-sensitive unlike CreateShuntUserCode, and
           // the product code must contain one of the three -2 series markers.
           return ( Manufacturer == "Prema" && (productCode.Contains("PRU-2") || productCode.Contains("PRL-2") || productCode.Contains("PRH-2")));
        }
    }
}

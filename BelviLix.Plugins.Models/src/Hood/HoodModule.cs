using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Hood
{
    /// <summary>
    /// Represents a hood module.
    /// </summary>
    public class HoodModule
    {
        private string qmodelParameters;

        public HoodModule()
        {
            this.Width = 0;
            this.Depth = 0;
            this.Height = 0;
            this.ExtractConnSize = 0;
            this.ExtractConnections = 0;
            this.SupplyConnSize = 0;
            this.SupplyConnections = 0;
            this.LeftExtension = 0;
            this.RightExtension = 0;
            this.ExtractDeviceId = string.Empty;
            this.SupplyDeviceId = string.Empty;
            this.DbIdExtension = string.Empty;
            this.DbIdExtract = string.Empty;
            this.DbIdSupply = string.Empty;
            this.HasSupplyDevice = false;
            this.Position = 0;
        }

        [XmlElementAttribute("product_code")]
        public string ProductCode { get; set; }

        [XmlElementAttribute("product_id")]
        public string ProductId { get; set; }

        /// <summary>
        /// Setting this string re-parses all derived dimensions, so deserializing a module also
        /// fills Width, Depth, Height and the connection data.
        /// </summary>
        [XmlElementAttribute("qmodel_params")]
        public string QModelParameters
        {
            get { return this.qmodelParameters; }
            set
            {
                this.qmodelParameters = value;
                
                // Parameters
                this.Width = this.ParseValueFromQmodelParams("WDT");
                this.Depth = this.ParseValueFromQmodelParams("DPT");
                this.Height = this.ParseValueFromQmodelParams("HGT");
                this.ExtractConnections = this.ParseValueFromQmodelParams("ENR");
                this.ExtractConnSize = this.ParseValueFromQmodelParams("ESZ");
                // Example: WDT=1200, DPT=900, HGT=400, ENR=2, ESZ=250 gives
                // "-1200x900x400-(2x250)".
                this.DbIdExtract = "-" + this.Width + "x" + this.Depth + "x" + this.Height + "-(" + this.ExtractConnections + "x" + this.ExtractConnSize + ")";

                this.SupplyConnections = this.ParseValueFromQmodelParams("SNR");
                // Supply size and id are set only when SNR is at least 1; otherwise they keep the
                // constructor defaults, and HasSupplyDevice is only ever set to true here, never
                // cleared.
                if (this.SupplyConnections >= 1)
                {
                    this.HasSupplyDevice = true;
                    this.SupplyConnSize = this.ParseValueFromQmodelParams("SSZ");
                    this.DbIdSupply = "-" + this.Width + "x" + this.Depth + "x" + this.Height + "-(" + this.SupplyConnections + "x" + this.SupplyConnSize + ")";
                }

                // Extensions are taken only when at least 1, so -1 for a missing key never
                // overwrites them.
                int value2 = this.ParseValueFromQmodelParams("PL");
                if (value2 >= 1)
                    this.LeftExtension = value2;
                value2 = this.ParseValueFromQmodelParams("PR");
                if (value2 >= 1)
                    this.RightExtension = value2;
            }
        }
        
        [XmlArray("separators"), XmlArrayItem(typeof(HoodSeparator), ElementName = "separator")]
        public List<HoodSeparator> HoodSeparators { get; set; }

        /// <summary>
        /// Gets or sets the airflow provided from the surroundings space to the kitchen to replace
        /// the airflow carried away by the exhaust system. The airflow direction from user point of view.
        /// </summary>
        /// <value>Airflow from surroundings to kitchen</value>
        [XmlElementAttribute("supply_air_flow")]
        public double SupplyAirFlow { get; set; }

        /// <summary>
        /// Gets or sets the airflow provided to remove the vapours and steam to the outside.
        /// The airflow direction from user point of view.
        /// </summary>
        /// <value>Airflow from kitchen to outside</value>
        [XmlElementAttribute("exhaust_air_flow")]
        public double ExtractAirFlow { get; set; }

        [XmlIgnore]
        public int Width { get; private set; }

        [XmlIgnore]
        public int Depth { get; private set; }

        [XmlIgnore]
        public int Height { get; private set; }

        /// <summary>
        /// Gets or sets the extract connection size.
        /// </summary>
        /// <value>Extract connection size.</value>
        [XmlIgnore]
        public int ExtractConnSize { get; set; }

        /// <summary>
        /// Gets or sets the number (total) of extract connections.
        /// </summary>
        /// <value>Number of extract connections.</value>
        [XmlIgnore]
        public int ExtractConnections { get; set; }

        /// <summary>
        /// Gets or sets the supply connection size.
        /// </summary>
        /// <value>Supply connection size.</value>
        [XmlIgnore]
        public int SupplyConnSize { get; set; }

        /// <summary>
        /// Gets or sets the number (total) of supply connections.
        /// </summary>
        /// <value>Number of supply connections.</value>
        [XmlIgnore]
        public int SupplyConnections { get; set; }

        /// <summary>
        /// Gets or sets the 'extract' device's key.
        /// </summary>
        /// <value>The extract key.</value>
        [XmlIgnore]
        public string ExtractDeviceId { get; set; }

        /// <summary>
        /// Gets or sets the 'supply' device's unique ID.
        /// </summary>
        /// <value>The supply device key.</value>
        [XmlIgnore]
        public string SupplyDeviceId { get; set; }

        [XmlIgnore]
        public int LeftExtension { get; set; }

        [XmlIgnore]
        public int RightExtension { get; set; }

        [XmlIgnore]
        public string DbIdExtension { get; set; }

        [XmlIgnore]
        public string DbIdExtract { get; set; }

        [XmlIgnore]
        public string DbIdSupply { get; set; }

        [XmlIgnore]
        public short ExtractDeviceSizingMode { get; set; }

        [XmlIgnore]
        public short SupplyDeviceSizingMode { get; set; }

        [XmlIgnore]
        public bool HasSupplyDevice { get; set; }

        [XmlIgnore]
        public int Position { get; set; }
         
        /// <summary>
        /// Reads the integer after "KEY=" up to the next ';' or the end of the string, e.g.
        /// "WDT=1200;DPT=900" gives 1200 for "WDT". Returns -1 if the key is absent or the value is
        /// not an integer. Throws if qmodelParameters is null.
        /// </summary>
        private int ParseValueFromQmodelParams(string param)
        {
            if (!param.EndsWith("="))
            {
                param += "=";
            }

            // Contains is case sensitive while IndexOf ignores case, so a key must match case
            // exactly to be found. A key that is a suffix of another, such as "SZ=" in "ESZ=", can
            // match the wrong entry.
            if (!this.qmodelParameters.Contains(param))
            {
                return -1;
            }

            int paramValueStartIndex = this.qmodelParameters.IndexOf(param, StringComparison.InvariantCultureIgnoreCase) + param.Length;
            int paramValueEndIndex = this.qmodelParameters.IndexOf(';', paramValueStartIndex);
            if (paramValueEndIndex == -1)
            {
                paramValueEndIndex = this.qmodelParameters.Length;
            }

            int value;
            if (!int.TryParse(this.qmodelParameters.Substring(paramValueStartIndex, paramValueEndIndex - paramValueStartIndex), out value))
            {
                return -1;
            }

            return value;
        }
    }
}
